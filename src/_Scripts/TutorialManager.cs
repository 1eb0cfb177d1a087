/*
 * Tutorial scene handler whose back button plays the tap sound and returns to scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Scripts
{
    public class TutorialManager : MonoBehaviour
    {
        private int _currentPage;

        public void OnClick_Back()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(0);
        }
    }
}
