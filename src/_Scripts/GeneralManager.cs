/*
 * Bootstraps the game at startup. It keeps this object alive across scene loads, initializes the
 * Facebook and OneSignal SDKs and restores the saved music and effect volumes. On the first launch
 * it grants starting coins and stars and may show a rate-the-app prompt. That prompt's callback
 * matches the tapped button's label against both the English and Turkish titles, and on a match
 * opens the store page and awards coins.
 */
using UnityEngine;

using System;

namespace _Scripts
{
    public class GeneralManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so it stays null until this component's Start has run.
        /// </summary>
        public static GeneralManager Instance;
        private static OneSignal.NotificationOpened _notificationOpened;


        void Start()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Facebook.Unity.FB.Init();
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").HandleNotificationOpened(HandleNotificationOpened).EndInit();
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            // Reads zero when the key has never been written, which marks a first launch.
            int hasPlayedCheck = PlayerPrefs.GetInt("HasPlayed");

            // Volumes are stored as integer steps out of 15, so the default 8 gives 8/15, about
            // 0.53.
            SoundManager.Instance.MusicSource.volume = PlayerPrefs.GetInt("mV", 8) / 15f;
            SoundManager.Instance.SfxSource.volume = PlayerPrefs.GetInt("sV", 8) / 15f;

            if (hasPlayedCheck == 0)
            {
                // Setting the flag here makes later launches skip the starting grant and the
                // prompt.
                PlayerPrefs.SetInt("HasPlayed", 1);
                    MoneyManager.SetCoins(10000);
                    MoneyManager.SetStars(10);
                    
                
                    // The prompt only appears when the current UTC time in seconds exceeds this
                    // fixed threshold.
                    if (Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow) > 1513355223)
                    {
                        ShowAlertDialogWithMultipleButtons();

                    }
                }

            
        }

        private void ShowAlertDialogWithMultipleButtons()
        {
           
            if(I2.Loc.LocalizationManager.CurrentLanguage == "Turkish")
            {
                var buttonTitles = new string[] { "Hemen Puanla!", "Şimdi değil" };
                NPBinding.UI.ShowAlertDialogWithMultipleButtons("Puanla ve Kazan!", "Bizi Puanlayıp 10.000 Kredi Kazanabilirsin!", buttonTitles, MultipleButtonsAlertClosed);
            }
            else
            {
                var buttonTitles = new string[] { "Rate Now & Earn!", "Not Now" };
                NPBinding.UI.ShowAlertDialogWithMultipleButtons("Rate Us & Earn!", "Rate Now and Get 10.000 Coins!", buttonTitles, MultipleButtonsAlertClosed);
            }

        }

        /// <summary>
        /// Receives the tapped button's label. Any label other than the two rate titles, such as a
        /// decline button, changes nothing.
        /// </summary>
        private void MultipleButtonsAlertClosed(string pressedButton)
        {
            
            if(I2.Loc.LocalizationManager.CurrentLanguage == "Turkish")
            {
                if (pressedButton == "Rate Now & Earn!" || pressedButton == "Hemen Puanla!")
                {
                    Application.OpenURL("http://play.google.com/store/apps/details?id=problackjack.problackjack");
                    MoneyManager.AddCoins(10000);
                }
            }
            else
            {
                 if (pressedButton == "Rate Now & Earn!" || pressedButton == "Hemen Puanla!")
                {
                    Application.OpenURL("http://play.google.com/store/apps/details?id=problackjack.problackjack");
                    MoneyManager.AddCoins(10000);
                }
            }
        }

        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }
    }
}
