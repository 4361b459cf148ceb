/*
 * Plays one-shot sound effects, loaded by name from the sound folder under Resources, through a
 * single AudioSource. Whether effects are on is stored under the PlayerPrefs key sfx and defaults
 * to on. When no AudioSource is assigned, Init must run before Play, because Init is what adds one
 * to the manager's GameObject. The singleton works like the other managers.
 */
using UnityEngine;

namespace Zentabex
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _instance;

        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SoundManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }

        public AudioSource audioSource;

        public void Init()
        {
            Debug.Log("Sound Manager Init");
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        public void Play(string soundName)
        {
            if (GetSFXState())
            {
                // The clip is loaded again by path on each call. A name with no clip under that
                // path loads null.
                audioSource.PlayOneShot(Resources.Load<AudioClip>("sound/" + soundName));
            }
        }

        public bool GetSFXState()
        {
            // Any stored value other than 1 reads as off.
            return PlayerPrefs.GetInt("sfx", 1) == 1;
        }

        public void SetSFXState(bool value)
        {
            PlayerPrefs.SetInt("sfx", value ? 1 : 0);
            PlayerPrefs.Save();
        }

        // stops what is still playing (stage change)
        public void ResetParam()
        {
            audioSource.Stop();
        }
    }
}
