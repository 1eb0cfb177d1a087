/*
 * Singleton holding the music and effect AudioSources and the clips other scripts play through
 * Instance.
 */
using UnityEngine;

namespace _Scripts
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance = null;
        
        public AudioSource MusicSource;
        public AudioSource SfxSource;
        public AudioClip StartGameSound, CardMoveSound, ChipSound, HitSound, WinSound, LoseSound, DrawSound;

        private void Awake()
        {
            // The first instance to wake is kept; later copies destroy their GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void PlaySound(AudioClip clip)
        {
            // Replacing the clip on the one effect source cuts off any effect still playing.
            SfxSource.clip = clip;
            SfxSource.Play();
        }
    }
}
