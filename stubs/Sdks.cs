// Stand-ins for the SDKs that GeneralManager and MoneyManager call, none of them the real thing:
// - Facebook.Unity: FB.Init does nothing; Utilities.TotalSeconds gives the seconds since 1970-01-01 UTC.
// - OneSignal (push): keeps the notification handler; nothing is sent or received.
// - I2.Loc: the language is "Turkish" when the system's UI language is Turkish, else "English".
// - NPBinding: the native alert dialog, on the console; the choice is read from standard input.
// - PlayerPrefsElite: ints kept through PlayerPrefs beside a check value of the stand-in's own.
using System;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init()
        {
        }
    }

    public static class Utilities
    {
        public static double TotalSeconds(DateTime dateTime)
        {
            return (dateTime - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "tr" ? "Turkish" : "English";
    }
}

public class OSNotificationOpenedResult
{
}

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        Notification,
    }

    public static OSInFocusDisplayOption inFocusDisplayType;

    public static Builder StartInit(string appId)
    {
        return new Builder();
    }

    public class Builder
    {
        public NotificationOpened Handler;

        public Builder HandleNotificationOpened(NotificationOpened handler)
        {
            Handler = handler;
            return this;
        }

        public void EndInit()
        {
        }
    }
}

public static class NPBinding
{
    public static readonly AlertDialogs UI = new AlertDialogs();

    public class AlertDialogs
    {
        /// <summary>
        /// Prints the dialog and reads a button's number or title; at the end of input nothing is
        /// called back.
        /// </summary>
        public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, Action<string> onCompletion)
        {
            Console.WriteLine(title + ": " + message);
            for (var i = 0; i < buttons.Length; i++)
            {
                Console.WriteLine("  " + (i + 1) + ". " + buttons[i]);
            }
            var choice = Console.ReadLine()?.Trim();
            if (choice == null)
            {
                return;
            }
            onCompletion(int.TryParse(choice, out var number) && number >= 1 && number <= buttons.Length ? buttons[number - 1] : choice);
        }
    }
}

public static class PlayerPrefsElite
{
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetInt(key + ".check", Check(key, value));
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    /// <summary>
    /// True only while the stored value matches the check value written with it.
    /// </summary>
    public static bool VerifyInt(string key)
    {
        return PlayerPrefs.GetInt(key + ".check", -1) == Check(key, PlayerPrefs.GetInt(key));
    }

    private static int Check(string key, int value)
    {
        var hash = 17;
        foreach (var c in key + "=" + value)
        {
            hash = hash * 31 + c;
        }
        return hash & int.MaxValue;
    }
}
