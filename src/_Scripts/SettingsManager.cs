/*
 * Shows music and effect volume as rows of indicator objects, where each grid's child count is the
 * volume step from 0 to 15. Start rebuilds both rows from PlayerPrefs keys "mV" and "sV",
 * defaulting to 8, and the up and down handlers add or remove one indicator, set the matching
 * SoundManager source volume to steps/15 and save the new step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Scripts
{
    public class SettingsManager : MonoBehaviour
    {
        [SerializeField] private Transform _musicGrid;
        [SerializeField] private Transform _soundGrid;
        [SerializeField] private GameObject _volumeIndicator;

        private void Start()
        {
            var storedMusicVolume = PlayerPrefs.GetInt("mV", 8);
            for (var i = 0; i < storedMusicVolume; i++)
            {
                Instantiate(_volumeIndicator, _musicGrid);    
            }
            var storedSoundVolume = PlayerPrefs.GetInt("sV", 8);
            for (var i = 0; i < storedSoundVolume; i++)
            {
                Instantiate(_volumeIndicator, _soundGrid);    
            }
        }

        public void OnClick_Back()
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
            SceneManager.LoadScene(0);
        }
        
        public void OnClick_Music_Down()
        {
            if (_musicGrid.childCount > 0)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                // Destroy waits until the end of the frame, so childCount still counts the removed
                // indicator, hence the minus one. From 8 steps this gives 7, volume 7/15 ≈ 0.47.
                Destroy(_musicGrid.GetChild(_musicGrid.childCount - 1).gameObject);
                SoundManager.Instance.MusicSource.volume = (_musicGrid.childCount - 1) / 15f;
                PlayerPrefs.SetInt("mV", _musicGrid.childCount -1);
            }
        }
        
        public void OnClick_Music_Up()
        {
            if (_musicGrid.childCount < 15)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                // Instantiate attaches the child at once, so childCount already includes it; at 15
                // steps the volume is 1 and the guard stops further increases.
                Instantiate(_volumeIndicator, _musicGrid);
                SoundManager.Instance.MusicSource.volume = _musicGrid.childCount / 15f;
                PlayerPrefs.SetInt("mV", _musicGrid.childCount);
            }
        }
        
        public void OnClick_Sound_Down()
        {
            if (_soundGrid.childCount > 0)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                // Same deferred Destroy rule as the music handler.
                Destroy(_soundGrid.GetChild(_soundGrid.childCount - 1).gameObject);
                SoundManager.Instance.SfxSource.volume = (_soundGrid.childCount - 1) / 15f;
                PlayerPrefs.SetInt("sV", _soundGrid.childCount -1);
            }
        }
        
        public void OnClick_Sound_Up()
        {
            if (_soundGrid.childCount < 15)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.HitSound);
                Instantiate(_volumeIndicator, _soundGrid);    
                SoundManager.Instance.SfxSource.volume = _soundGrid.childCount / 15f;
                PlayerPrefs.SetInt("sV", _soundGrid.childCount);    
            }
        }
    }
}
