/*
 * Lets the player choose a difficulty and a starting stage. The chosen difficulty lives in
 * tempDifficulty and reaches GameManager only when a stage button is picked. At that point the
 * stage number is stored in PlayerPrefs per difficulty and handed to mam. Each difficulty change
 * rebuilds the stage buttons for that difficulty and moves the border highlight. Nightmare and
 * hell are unlocked from stage 1's history, and the panel slides the main UI's tap-to-play element
 * out and in as it opens and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class StagePanel : MonoBehaviour
    {
        private MainManager mam;
        public Transform stageButtonWrapper;
        public StageButton stageButtonPrefab;
        public Button closeStagePanelButton;
        public Animator animator;
        public Button normalButton;
        public Button nightmareButton;
        public Button hellButton;
        public GameDifficulty tempDifficulty;
        public Text difficultyMessage;
        public Image nightmareLockImage;
        public Image hellLockImage;
        public string startStagePref = "startstage";

        private void Awake()
        {
        }

        public void Start()
        {
            // Setup runs in Start rather than Awake, after other objects' Awake methods have run.
            Init();
        }

        private void Init()
        {
            // mam must be set before the difficulty selection below, because
            // ProcessGameDifficultyButton reads mam.mum.
            mam = GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>();

            GameDifficulty gameDifficulty = GameManager.Instance.GetGameDifficulty();
            // Highlights the saved difficulty; a value other than these three selects nothing and
            // builds no list.
            if (gameDifficulty == GameDifficulty.normal)
            {
                ProcessGameDifficultyButton(GameDifficulty.normal);
            }
            else if (gameDifficulty == GameDifficulty.nightmare)
            {
                ProcessGameDifficultyButton(GameDifficulty.nightmare);
            }
            else if (gameDifficulty == GameDifficulty.hell)
            {
                ProcessGameDifficultyButton(GameDifficulty.hell);
            }

            normalButton.onClick.AddListener(() =>
            {
                ProcessGameDifficultyButton(GameDifficulty.normal);
            });

            nightmareButton.onClick.AddListener(() =>
            {
                ProcessGameDifficultyButton(GameDifficulty.nightmare);
            });

            hellButton.onClick.AddListener(() =>
            {
                ProcessGameDifficultyButton(GameDifficulty.hell);
            });

            // Nightmare unlocks once stage 1's history is above the normal value, and hell once it
            // is above the nightmare value. The lock images are only hidden here and are never
            // shown again.
            if (RepositoryManager.Instance.GetStageHistory(1) > (int)GameDifficulty.normal)
            {
                nightmareButton.interactable = true;
                nightmareLockImage.enabled = false;
            }
            else
            {
                nightmareButton.interactable = false;
            }

            if (RepositoryManager.Instance.GetStageHistory(1) > (int)GameDifficulty.nightmare)
            {
                hellButton.interactable = true;
                hellLockImage.enabled = false;
            }
            else
            {
                hellButton.interactable = false;
            }

            closeStagePanelButton.onClick.AddListener(() =>
            {
                CloseStagePanel();
            });
        }

        private void ProcessGameDifficultyButton(GameDifficulty gameDifficulty)
        {
            // The selection is only previewed here; GameManager keeps its difficulty until
            // SelectStageButton runs.
            tempDifficulty = gameDifficulty;

            // All three borders are cleared before one is set, so only the chosen button is
            // outlined.
            normalButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(false);
            nightmareButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(false);
            hellButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(false);

            if (gameDifficulty == GameDifficulty.normal)
            {
                normalButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(true);
                difficultyMessage.text = LanguageManager.Instance.GetTranslate("ui_msg_normal");
            }
            else if (gameDifficulty == GameDifficulty.nightmare)
            {
                nightmareButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(true);
                difficultyMessage.text = LanguageManager.Instance.GetTranslate("ui_msg_nightmare");
            }
            else if (gameDifficulty == GameDifficulty.hell)
            {
                hellButton.GetComponent<GameDifficultyButton>().SetGameDifficultyButtonBorder(true);
                difficultyMessage.text = LanguageManager.Instance.GetTranslate("ui_msg_hell");
            }

            // The main UI's stage button is refreshed from GameManager's committed difficulty,
            // while the list below is built for the selected one.
            mam.mum.UpdateStageButton(GameManager.Instance.GetGameDifficulty());
            MakeStageList(gameDifficulty);
        }

        public void MakeStageList(GameDifficulty gameDifficulty)
        {
            DestroyChildGameObject(stageButtonWrapper);

            List<StageModel> stageList = RepositoryManager.Instance.stageList;
            for (int i = 0; i < stageList.Count; i++)
            {
                // Town and tutorial stages get no button.
                if (stageList[i].stageType == StageType.town || stageList[i].stageType == StageType.tutorial)
                {
                    continue;
                }

                StageButton stageButton = Instantiate(stageButtonPrefab, Vector3.zero, Quaternion.identity);
                stageButton.transform.SetParent(stageButtonWrapper);
                stageButton.transform.localPosition = Vector2.zero;
                stageButton.transform.localScale = Vector2.one;

                // A stage counts as complete for this difficulty when its stored history is at
                // least the difficulty's integer value, so a higher recorded history also marks it
                // complete at lower difficulties.
                bool isCompleteStage = RepositoryManager.Instance.GetStageHistory(stageList[i].stageNumber) >= (int)gameDifficulty;
                // The button colour is looked up by the theme's enum name.
                stageButton.Init(this, gameDifficulty, stageList[i].stageNumber, stageList[i].stageType == StageType.boss, isCompleteStage, RepositoryManager.Instance.GetColor(stageList[i].theme.ToString()));
            }
        }

        public void OpenStagePanel()
        {
            mam.mum.tapToPlayAnimator.SetTrigger("slideout");

            tempDifficulty = GameManager.Instance.GetGameDifficulty();
            // Reopening discards any difficulty that was picked but not confirmed, and rebuilds
            // the list for the committed one.
            ProcessGameDifficultyButton(GameManager.Instance.GetGameDifficulty());
            animator.SetTrigger("fadein");
        }

        public void CloseStagePanel()
        {
            Debug.Log("StagePanel.CloseStagePanel()");

            mam.mum.tapToPlayAnimator.SetTrigger("slidein");
            animator.SetTrigger("fadeout");
        }

        public void SelectStageButton(StageButton stageButton)
        {
            // The previewed difficulty is committed first, so the PlayerPrefs key below uses it.
            GameManager.Instance.SetGameDifficulty(tempDifficulty);

            int gameDifficulty = (int)GameManager.Instance.GetGameDifficulty();
            // The key is startStagePref plus the difficulty's integer value. With the default
            // prefix and a value of 2 it is "startstage2", so each difficulty keeps its own start
            // stage.
            PlayerPrefs.SetInt(startStagePref + gameDifficulty.ToString(), stageButton.stageNumber);
            // Save writes the preferences to disk now instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();

            // mam also receives the stage number directly.
            mam.startStageNumber = stageButton.stageNumber;

            CloseStagePanel();
        }

        public void DestroyChildGameObject(Transform parent)
        {
            // Children are gathered first and then destroyed. Destroy is deferred to the end of
            // the frame, so old buttons remain beside the new ones until then.
            List<GameObject> childrenList = new List<GameObject>();
            foreach (Transform child in parent)
            {
                childrenList.Add(child.gameObject);
            }
            childrenList.ForEach(child => Destroy(child));
        }
    }

}
