/*
 * Singleton music player that survives scene loads. Init makes sure there is a looping
 * AudioSource. SetTrack only records a track number, and Play loads "music/track" plus that number
 * from Resources, but only while music is switched on in PlayerPrefs. SetMusicState stores the
 * switch and starts or stops playback to match.
 */
using UnityEngine;

namespace Zentabex
{
    public class MusicManager : MonoBehaviour
    {
        private static MusicManager _instance;

        public static MusicManager Instance
        {
            get
            {
                // Covers access before Awake has run by searching the scene. This fails if no
                // MusicManager exists.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<MusicManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        void Awake()
        {
            // The first instance is kept. Copies from reloaded scenes destroy their own object.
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
        private int track;

        public void Init()
        {
            Debug.Log("Music Manager Init");
            // An AudioSource assigned beforehand is reused. Otherwise one is added to this object.
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.loop = true;
        }

        // 0 menu, act number in play
        public void SetTrack(int value)
        {
            // The number takes effect only at the next Play.
            track = value;
        }

        public void Play()
        {
            if (GetMusicState())
            {
                // The clip is loaded again on every Play. For example, track 0 gives
                // "music/track0".
                audioSource.clip = Resources.Load<AudioClip>("music/track" + track);
                audioSource.Play();
            }
        }

        public bool GetMusicState()
        {
            // Music is on unless it was switched off, because the default of 1 means on.
            return PlayerPrefs.GetInt("music", 1) == 1;
        }

        public void SetMusicState(bool value)
        {
            PlayerPrefs.SetInt("music", value ? 1 : 0);
            PlayerPrefs.Save();
            // Turning music on restarts the current track through Play, which now passes its
            // check.
            if (value)
            {
                Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }
}
