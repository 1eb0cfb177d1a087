/*
 * Static wrappers over PlayerPrefsElite keeping the bet under "uB", coins under "uC" and stars
 * under "uS". Every read checks VerifyInt first and returns 0 when the value is missing or fails
 * verification, so callers cannot tell an empty balance from a failed check. The Add methods write
 * only when the key already verifies, so SetCoins or SetStars must have stored a value before
 * additions take effect.
 */
using UnityEngine;

namespace _Scripts
{
    public class MoneyManager : MonoBehaviour
    {
        /// <summary>
        /// Writes the bet, then reads it back through verification, returning the stored value or
        /// 0.
        /// </summary>
        public static int SetBet(int amount)
        {
            PlayerPrefsElite.SetInt("uB", amount);
            if (PlayerPrefsElite.VerifyInt("uB"))
            {
                return PlayerPrefsElite.GetInt("uB");
            }
            return 0;
        }
        
        /// <summary>
        /// Example: a stored bet of 50 becomes 100 and 100 is returned; an unverified bet stays as
        /// it is and 0 is returned.
        /// </summary>
        public static int DoubleBet()
        {
            if (PlayerPrefsElite.VerifyInt("uB"))
            {
                var tempBet = PlayerPrefsElite.GetInt("uB");
                PlayerPrefsElite.SetInt("uB", tempBet * 2);
                return PlayerPrefsElite.GetInt("uB");
            }
            return 0;
        }

        public static int GetBet()
        {
            if (PlayerPrefsElite.VerifyInt("uB"))
            {
                return PlayerPrefsElite.GetInt("uB");
            }
            return 0;
        }
        
        public static int GetCoins()
        {
            if (PlayerPrefsElite.VerifyInt("uC"))
            {
                return PlayerPrefsElite.GetInt("uC");
            }
            return 0;
        }
        
        public static void SetCoins(int amount)
        {
            PlayerPrefsElite.SetInt("uC", amount);
        }
        
        public static void AddCoins(int amount)
        {
            if (PlayerPrefsElite.VerifyInt("uC"))
            {
                var tempCoins = PlayerPrefsElite.GetInt("uC");
                PlayerPrefsElite.SetInt("uC", tempCoins + amount);
            }
        }
        
        public static int GetStars()
        {
            if (PlayerPrefsElite.VerifyInt("uS"))
            {
                return PlayerPrefsElite.GetInt("uS");
            }
            return 0;
        }
        
        public static void SetStars(int amount)
        {
            PlayerPrefsElite.SetInt("uS", amount);
        }
        
        public static void AddStars(int amount)
        {
            if (PlayerPrefsElite.VerifyInt("uS"))
            {
                var tempStars = PlayerPrefsElite.GetInt("uS");
                PlayerPrefsElite.SetInt("uS", tempStars + amount);
            }
        }
    }
}
