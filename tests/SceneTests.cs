/*
 * Drives the menu and its scenes by clicks and checks the results: navigation back to the menu,
 * both volume bars and their saved levels, market buys with and without payment, a coin value
 * written past MoneyManager, and the deck shuffle.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using _Scripts;

namespace Tests
{
    public class SceneTests : Fresh
    {
        [Fact]
        public void TheMenuOpensEachSceneAndEachLeadsBack()
        {
            Program.Launch();
            // Only the game scene returns through "Menu"; every other scene uses "Back".
            foreach (var (click, scene) in new[] { ("Play", typeof(GameManager)), ("Market", typeof(MarketManager)), ("Settings", typeof(SettingsManager)), ("Tutorial", typeof(TutorialManager)) })
            {
                Click(click);
                Assert.IsType(scene, Program.Scene);
                Click(scene == typeof(GameManager) ? "Menu" : "Back");
                Assert.IsType<MenuManager>(Program.Scene);
            }
        }

        [Fact]
        public void VolumeBarsMoveWithinZeroToFifteenAndAreAppliedAndSaved()
        {
            Program.Launch();
            Click("Settings");
            Assert.Equal("musicGrid: 8", Line("musicGrid"));
            // Nine steps would carry music from 8 to 17, so the bar stops at 15 and the final
            // Music_Down gives 14; sound ends at 1 after one Sound_Up, so it was held at 0.
            for (var i = 0; i < 9; i++)
            {
                Click("Music_Up", "Sound_Down");
            }
            Click("Music_Down", "Sound_Up");
            Assert.Equal("musicGrid: 14", Line("musicGrid"));
            Assert.Equal("soundGrid: 1", Line("soundGrid"));
            // Each source's volume is its bar level over 15.
            Assert.Equal(14 / 15f, SoundManager.Instance.MusicSource.volume);
            Assert.Equal(1 / 15f, SoundManager.Instance.SfxSource.volume);

            // The levels must survive a restart through the prefs file.
            Restart();
            Program.Launch();
            Assert.Equal(14 / 15f, SoundManager.Instance.MusicSource.volume);
            Click("Settings");
            Assert.Equal("soundGrid: 1", Line("soundGrid"));
        }

        [Fact]
        public void AnUnpaidBuyKeepsTheCoinsAndEnablesTheButtonsOnEveryVisit()
        {
            Program.Launch();
            // Two visits check that the buttons are enabled again on each opening of the market,
            // not only the first.
            for (var visit = 0; visit < 2; visit++)
            {
                Click("Market", "BuyMini");
                Assert.Equal("menuButton (enabled)", Line("menuButton"));
                Assert.Equal("miniButton (enabled)", Line("miniButton"));
                Assert.Equal(10000, MoneyManager.GetCoins());
                Click("Back");
            }
        }

        [Theory]
        [InlineData("BuyMini", 5000)]
        [InlineData("BuyMidi", 10000)]
        [InlineData("BuyMaxi", 50000)]
        [InlineData("BuyGiant", 100000)]
        [InlineData("BuySerious", 1000000)]
        public void APaidBuyCreditsItsPack(string buy, int coins)
        {
            Program.Launch();
            // Payment is switched on after Launch, so only the buy sees it; each pack adds its
            // coins to the 10000 held here.
            UnityPurchasing.Paid = true;
            Click("Market", buy);
            Assert.Equal(10000 + coins, MoneyManager.GetCoins());
            Assert.Equal("coinText: " + (10000 + coins), Line("coinText"));
        }

        [Fact]
        public void ACoinValueWrittenAroundTheWalletReadsZeroAndIsLeftAlone()
        {
            Program.Launch();
            // The raw key is written directly, not through MoneyManager, so GetCoins reports 0 and
            // AddCoins leaves the stored 50000 untouched.
            PlayerPrefs.SetInt("uC", 50000);
            Assert.Equal(0, MoneyManager.GetCoins());
            MoneyManager.AddCoins(100);
            Assert.Equal(50000, PlayerPrefs.GetInt("uC"));
        }

        [Fact]
        public void AShuffleReturnsTheSameCardsInANewOrder()
        {
            Program.Launch();
            // The cards are copied before shuffling so the old order can be compared with the
            // result.
            var before = Program.Deck.Cards.ToList();
            var shuffled = Program.Deck.Shuffle();
            Assert.Equal(before.OrderBy(c => c.Sprite.name), shuffled.OrderBy(c => c.Sprite.name));
            Assert.Equal(52, shuffled.Distinct().Count());
            Assert.NotEqual(before, shuffled);
        }
    }
}
