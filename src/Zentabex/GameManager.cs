/*
 * One persistent object is kept across scene loads. It carries run state between scenes, such as
 * stage numbers, seed, health, slot histories, start rewards and save data. It also wraps
 * PlayerPrefs keys for quality, control type, tutorial progress and difficulty. Init runs as a
 * coroutine: it applies the stored quality, seeds the random generator, waits for PatchManager's
 * coroutine, then initializes the other managers in a fixed order before setting isInit.
 * InitRandomGenerator builds a new System.Random from the seed string plus a stage number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zentabex
{
    public class GameManager : MonoBehaviour
    {
        // helper
        public System.Random prng;
        private static GameManager _instance;

        // Singleton pattern
        public static GameManager Instance
        {
            // On first access with nothing registered, the getter searches the scene and marks the
            // result persistent. A GameManager must therefore already exist in the scene, because
            // _instance.gameObject is read right after the search.
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<GameManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        // init
        void Awake()
        {
            // The first GameManager to wake survives scene loads. Any later copy, such as one in a
            // scene that is loaded again, destroys its own object.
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

        void Start() { }

        // pass to play
        public int currentStageNumber = 1;
        public int nextBattleStageNumber = -99;
        public string currentSeed;
        public string selectedCharacterId = "zentabex";

        [Header("History")]
        public int playerStartingHealth;
        public int playerHealth;

        public List<Slot> equipmentSlotsHistory;
        public List<Slot> materialSlotsHistory;
        public List<Slot> instantSlotsHistory;

        public bool isRandomSeed;
        public bool isPlayerRevived;
        public bool isTownStage;
        public bool isStartWithAd;

        // for ad rewarded, start reward
        public string startWeaponId;
        public string startToolId;
        public int startPotionQuantity;
        public int startBombQuantity;

        // init
        public bool isInit;

        public IEnumerator Init()
        {
            Debug.Log("Game Manager Init");
            SetQuality(GetQualityFromPref());
            InitRandomGenerator(this.currentSeed, 0);
            // PatchManager's init coroutine is awaited before the repository and the other
            // managers start, so they run only after it completes.
            yield return StartCoroutine(PatchManager.Instance.InitCo());
            RepositoryManager.Instance.Init();
            SpriteManager.Instance.Init();
            CraftManager.Instance.Init();
            MusicManager.Instance.Init();
            SoundManager.Instance.Init();
            LanguageManager.Instance.Init();
            AdsManager.Instance.Init();
            GPGSManager.Instance.Init();
            QuestManager.Instance.Init();
            // isInit is set only after every manager call has returned, so other code can poll it.
            isInit = true;
        }

        public bool isStartStage;
        public SaveData saveData;

        public bool isContinueGame;

        public void InitRandomGenerator(string seed, int stageNumber)
        {
            // The seed and stage number are concatenated as strings and hashed; for example, "abc"
            // with stage 3 hashes "abc3". Because of this, "abc" with 13 and "abc1" with 3 both
            // produce "abc13" and the same generator. seed must not be null.
            this.prng = new System.Random((seed.ToString() + stageNumber.ToString()).GetHashCode());
        }

        public void LoadMainScene()
        {
            SceneManager.LoadScene("main");
        }

        public void LoadPlayScene()
        {
            SceneManager.LoadScene("play");
        }

        public void LoadLobbyScene()
        {
            SceneManager.LoadScene("lobby");
        }

        public void SetQuality(int value)
        {
            QualitySettings.SetQualityLevel(value);
            // Setting the quality also stores it, so the call in Init rewrites the stored level.
            SetQualityToPref(value);
        }

        public int GetQualityFromPref()
        {
            // default highest quality
            return PlayerPrefs.GetInt("quality", 5);
        }

        public void SetQualityToPref(int value)
        {
            PlayerPrefs.SetInt("quality", value);
            // Saving right after each set writes the value immediately instead of waiting for the
            // application to quit. The other setters do the same.
            PlayerPrefs.Save();
        }

        public ControlType GetControlTypeFromPref()
        {
            // The control type is stored as the enum member's name and defaults to "swipe".
            // Enum.Parse throws ArgumentException if the stored text names no ControlType member.
            return (ControlType)Enum.Parse(typeof(ControlType), PlayerPrefs.GetString("control", "swipe"));
        }

        public void SetControlTypeToPref(ControlType controlType)
        {
            PlayerPrefs.SetString("control", controlType.ToString());
            PlayerPrefs.Save();
        }

        // tutorial
        public int GetTutorialStatus()
        {
            return PlayerPrefs.GetInt("tutorial", 0);
        }

        public void SetTutorialStatus(int value)
        {
            PlayerPrefs.SetInt("tutorial", value);
            PlayerPrefs.Save();
        }

        public GameDifficulty GetGameDifficulty()
        {
            // Difficulty is stored as the enum's int value and defaults to 1 when missing.
            // SetGameDifficulty writes the same key.
            return (GameDifficulty)PlayerPrefs.GetInt("gamedifficulty", 1);
        }

        public void SetGameDifficulty(GameDifficulty gameDifficulty)
        {
            PlayerPrefs.SetInt("gamedifficulty", (int)gameDifficulty);
            PlayerPrefs.Save();
        }
    }
}
