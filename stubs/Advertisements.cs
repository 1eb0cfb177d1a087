// Stand-in for Unity's ads (UnityEngine.Advertisements), not an ad network: an ad is always ready, and
// Show prints the placement and passes on the result that the user types (finished, skipped or
// failed; anything else, or the end of input, is failed).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Ad " + placementId + ": finished, skipped or failed?");
            Enum.TryParse<ShowResult>(Console.ReadLine(), true, out var result);
            showOptions.resultCallback(result);
        }
    }
}
