/*
 * Main-menu button handlers: each plays the tap sound through the SoundManager singleton, then
 * loads a scene by build index, Play 1, Market 2, Settings 3, Tutorial 4.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Scripts
{
    public class MenuManager : MonoBehaviour
    {
        public void OnClick_Play()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            // Indices follow the build settings order, so reordering scenes there changes where
            // these buttons lead.
            SceneManager.LoadScene(1);
        }
        
        public void OnClick_Settings()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(3);
        }
        
        public void OnClick_Market()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(2);
        }
        
        public void OnClick_Tutorial()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(4);
        }
    }
}
