/*
 * Checks a first launch, which grants coins and stars once and shows a rate prompt answered
 * through console input, and a later launch that only reads back saved values; it also checks the
 * prompt in Turkish.
 */
using System.Globalization;
using Example;
using UnityEngine;
using Xunit;
using _Scripts;

namespace Tests
{
    public class LaunchTests : Fresh
    {
        /// <summary>
        /// Printed when the prompt opens the store, so its absence shows the store stayed closed.
        /// </summary>
        private const string Store = "Opening http://play.google.com/store/apps/details?id=problackjack.problackjack";

        [Fact]
        public void FirstLaunchGrantsOnceAndTheRatePromptOpensTheStore()
        {
            // The prompt reads its answer from the console, so the answer is typed before Launch.
            Type("Rate Now & Earn!\n");
            Program.Launch();
            Assert.Equal(20000, MoneyManager.GetCoins());
            Assert.Equal(10, MoneyManager.GetStars());
            Assert.Contains("Rate Us & Earn!", Output.ToString());
            Assert.Contains(Store, Output.ToString());

            // After changing the saved values and restarting, the second launch must load them
            // rather than grant again; the saved 15 comes back as a music volume of 15/15 = 1.
            MoneyManager.SetCoins(5);
            PlayerPrefs.SetInt("mV", 15);
            Restart();
            Output.GetStringBuilder().Clear();
            Program.Launch();
            Assert.Equal(5, MoneyManager.GetCoins());
            Assert.Equal(1f, SoundManager.Instance.MusicSource.volume);
            Assert.DoesNotContain("Rate Us", Output.ToString());
        }

        [Fact]
        public void InTurkishThePromptIsTurkishAndNotNowOpensNothing()
        {
            // The UI culture is process-wide, so it is restored in finally.
            var culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("tr-TR");
            try
            {
                Type("Şimdi değil\n");
                Program.Launch();
                Assert.Contains("Puanla ve Kazan!", Output.ToString());
                Assert.DoesNotContain(Store, Output.ToString());
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
