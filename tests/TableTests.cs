/*
 * Plays rounds by clicks and judges them by the printed screen and the coins left: bet limits, the
 * deal, busting, ace scoring, the dealer's play after a stand, doubling, leaving mid-round,
 * rematches and the ad offered after a loss. Deal launches, fixes the random seed, may replace the
 * deck with one repeated card, and bets 100 before the deal. PlayerHand reads the game scene's
 * private hand transform by reflection to check where cards are placed.
 */
using System;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using _Scripts;

namespace Tests
{
    /// <summary>
    /// Rounds at the table, dealt from a deck of one repeated card (rank, the same hands whatever
    /// the shuffle) or from the whole deck shuffled after Random.InitState(seed).
    /// </summary>
    public class TableTests : Fresh
    {
        /// <summary>
        /// The seed is fixed after Launch and before the clicks that start the round; rank counts
        /// from 1, so rank 8 fills all 52 places with Cards[7].
        /// </summary>
        private void Deal(int seed = 0, int rank = 0)
        {
            Program.Launch();
            UnityEngine.Random.InitState(seed);
            if (rank > 0)
            {
                Program.Deck.Cards = Enumerable.Repeat(Program.Deck.Cards[rank - 1], 52).ToList();
            }
            Click("Play", "AddBet 100", "SetBet");
        }

        /// <summary>
        /// Valid only while the current scene is the game scene, since the field is read from
        /// Program.Scene.
        /// </summary>
        private Transform PlayerHand => (Transform)typeof(GameManager)
            .GetField("_playerHandTransform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Program.Scene);

        [Fact]
        public void BetsStayWithinTheCoinsAndNoBetOrNoCoinsDealsNothing()
        {
            Program.Launch();
            // The bet stays at 500, so -1000 and 20000, which would leave the 0 to 10000 range of
            // the coins held, are not applied.
            Click("Play", "AddBet 500", "AddBet -1000", "AddBet 20000");
            Assert.Equal("betText: 500", Line("betText"));
            // AddBet 1 shows the whole 10000, and AddBet -1 afterwards shows 0.
            Click("AddBet 1");
            Assert.Equal("betText: 10000", Line("betText"));
            Click("AddBet -1", "SetBet");
            Assert.Equal("betText: 0", Line("betText"));
            // With a bet of 0, SetBet deals no cards and betting stays open.
            Assert.Equal("playerHandTransform: 0", Line("playerHandTransform"));
            Assert.NotNull(Line("bettingInterface"));

            // With no coins, a rematch shows the not-enough-coins screen instead of betting.
            MoneyManager.SetCoins(0);
            Click("Rematch");
            Assert.NotNull(Line("notEnoughCoinsInterface"));
            Assert.Null(Line("bettingInterface"));
        }

        [Fact]
        public void TheDealGivesTwoCardsEachTheDealersFirstFaceDownAndANaturalWinsAtOnce()
        {
            // Seed 35 gives the player A♥ Q♥, 21 on two cards, so the round is won at once: 10000
            // + 100. Four cards dealt leave 48, and the dealer's first card shows as "back".
            Deal(seed: 35);
            Assert.Equal("playerHandTransform: 2 A♥ Q♥", Line("playerHandTransform"));
            Assert.Equal("dealerHandTransform: 2 back 2♥", Line("dealerHandTransform"));
            Assert.Equal("deckTransform: 48", Line("deckTransform"));
            Assert.NotNull(Line("winInterface"));
            Assert.Equal(10100, MoneyManager.GetCoins());
            var second = PlayerHand.GetChild(1).position;
            Assert.Equal((1 / 3f, 0f, -1f), (second.x, second.y, second.z));
        }

        [Fact]
        public void AHitThatBustsLosesTheBet()
        {
            // Eights give 16, and a third eight makes 24, a bust that costs the 100 bet and offers
            // an ad.
            Deal(rank: 8);
            Click("Hit");
            Assert.Equal("pointsText: 24", Line("pointsText"));
            Assert.NotNull(Line("loseInterface"));
            Assert.NotNull(Line("watchAdButton"));
            Assert.Equal(9900, MoneyManager.GetCoins());
        }

        [Fact]
        public void AcesCountElevenOnlyWhileTheWholeHandStaysAtTwentyOneOrUnder()
        {
            Deal(seed: 1049);
            Assert.Equal("playerHandTransform: 2 A♣ A♥", Line("playerHandTransform"));
            // The hand stays in play at 12, so the aces are counted low enough to keep it at 21 or
            // under.
            Click("Hit");
            Assert.Equal("pointsText: 12", Line("pointsText"));
            Assert.NotNull(Line("playingInterface"));
        }

        /// <summary>
        /// Rank 5: dealer draws 5s to 20, above 10 (lose). Rank 8: dealer draws past 17 to 24
        /// (win). Rank 9: dealer stops at 18, equal to the player (draw, coins unchanged).
        /// </summary>
        [Theory]
        [InlineData(10, 0, "winInterface", "dealerHandTransform: 2 K♦ 8♦", 10100)]
        [InlineData(0, 5, "loseInterface", "dealerHandTransform: 4 5♥ 5♥ 5♥ 5♥", 9900)]
        [InlineData(0, 8, "winInterface", "dealerHandTransform: 3 8♥ 8♥ 8♥", 10100)]
        [InlineData(0, 9, "drawInterface", "dealerHandTransform: 2 9♥ 9♥", 10000)]
        public void OnAStandTheDealerShowsTheFirstCardDrawsToSeventeenAndTheTotalsSettle(int seed, int rank, string result, string dealerHand, int coins)
        {
            Deal(seed, rank);
            Click("Stand");
            Assert.Equal(dealerHand, Line("dealerHandTransform"));
            Assert.NotNull(Line(result));
            Assert.Equal(coins, MoneyManager.GetCoins());
        }

        [Fact]
        public void ADoubleTakesOneSidewaysCardAndSettlesTheDoubledBetUnlessCoinsFallShort()
        {
            // Fives: doubling raises the bet to 200 and adds one card (15); the dealer reaches 20,
            // so 200 is lost, leaving 9800.
            Deal(rank: 5);
            Click("Double");
            Assert.Equal("betText: 200", Line("betText"));
            Assert.Equal("playerHandTransform: 3 5♥ 5♥ 5♥", Line("playerHandTransform"));
            var card = PlayerHand.GetChild(2);
            // For a rotation about z, twice atan2(z, w) gives its angle, here 90 degrees for the
            // sideways card.
            Assert.Equal(90, 2 * Math.Atan2(card.rotation.z, card.rotation.w) * 180 / Math.PI, 3);
            Assert.Equal((2 / 3f, -2f), (card.position.x, card.position.z));
            Assert.Equal("dealerHandTransform: 4 5♥ 5♥ 5♥ 5♥", Line("dealerHandTransform"));
            Assert.Equal(9800, MoneyManager.GetCoins());

            // After the rematch the whole 9800 is bet, so doubling would need 19600; no card is
            // added and the round stays in play.
            Click("Rematch", "AddBet 1", "SetBet", "Double");
            Assert.Equal("betText: 9800", Line("betText"));
            Assert.Equal("playerHandTransform: 2 5♥ 5♥", Line("playerHandTransform"));
            Assert.NotNull(Line("playingInterface"));
        }

        [Fact]
        public void QuittingMidRoundCostsTheBetButNotWhileBettingAndARematchStartsAnEmptyBettingRound()
        {
            // Leaving for the menu mid-round loses the 100 bet, while quitting during betting
            // costs nothing.
            Deal(rank: 9);
            Click("Menu");
            Assert.IsType<MenuManager>(Program.Scene);
            Assert.Equal(9900, MoneyManager.GetCoins());
            Click("Play", "AddBet 100", "Quit");
            Assert.Equal(9900, MoneyManager.GetCoins());

            // Nines draw 18 against 18, so the coins stay at 9900, and a rematch clears both hands
            // and the bet.
            Click("Play", "AddBet 100", "SetBet", "Stand", "Rematch");
            Assert.Equal("playerHandTransform: 0", Line("playerHandTransform"));
            Assert.Equal("dealerHandTransform: 0", Line("dealerHandTransform"));
            Assert.Equal("betText: 0", Line("betText"));
            Assert.NotNull(Line("bettingInterface"));

            // Leaving after a settled draw costs nothing.
            Click("AddBet 100", "SetBet", "Stand", "Menu");
            Assert.Equal(9900, MoneyManager.GetCoins());
        }

        [Theory]
        [InlineData("finished", 10400)]
        [InlineData("skipped", 9900)]
        public void AfterALossAFinishedAdGivesFiveHundredCoinsAndEveryAdANewRound(string result, int coins)
        {
            Deal(rank: 8);
            Click("Hit");
            // The ad reads its outcome from the console, so it is typed before ShowAd; only
            // "finished" adds 500 to the 9900 left after the loss.
            Type(result + "\n");
            Click("ShowAd");
            Assert.Equal(coins, MoneyManager.GetCoins());
            Assert.Equal("coinText: " + coins, Line("coinText"));
            Assert.NotNull(Line("bettingInterface"));
            Assert.Equal("playerHandTransform: 0", Line("playerHandTransform"));
        }
    }
}
