/*
 * Shows a panel that lists every enemy from RepositoryManager as a button, with found and star
 * totals and a preview area under enemyWrapper. OpenEnemyPanel rebuilds the button list, puts the
 * question prefab in the preview and hides the stats text. Picking a button through
 * SelectEnemyButton highlights only that button, fills in its stats and replaces the preview with
 * a disabled copy of that enemy's prefab. Opening and closing also slide the main UI's tap-to-play
 * element out and in through mam.mum, so mam must be found in Awake before either is called.
 */
using Zentabex;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class EnemyPanel : MonoBehaviour
    {
        private MainManager mam;
        public Transform enemyButtonWrapper;
        public EnemyButton enemyButtonPrefab;
        /// <summary>
        /// Holds the buttons built by the last MakeEnemyList; SelectEnemyButton clears the
        /// highlight on each of them.
        /// </summary>
        public List<EnemyButton> enemyButtonList = new List<EnemyButton>();
        public Button closeEnemyPanelButton;
        public Animator animator;
        public Text enemyInfoText;
        public GameObject infoPlaceHolder;
        public Transform enemyWrapper;
        public GameObject questionPrefab;
        public Text enemyFoundStatus;
        public Text enemyStarStatus;

        private void Awake()
        {
            Init();
            // Needs an object tagged MainManager that carries a MainManager component in the
            // scene; mam is read only when the panel opens or closes.
            mam = GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>();
        }

        private void Init()
        {
            closeEnemyPanelButton.onClick.AddListener(() =>
            {
                CloseEnemyPanel();
            });
        }

        public void OpenEnemyPanel()
        {
            mam.mum.tapToPlayAnimator.SetTrigger("slideout");

            MakeEnemyList();
            SpawnQuestion();

            // Until a button is chosen, the stats text is emptied and hidden and the placeholder
            // is shown, so text from an earlier visit doesn't linger.
            enemyInfoText.text = string.Empty;
            animator.SetTrigger("fadein");
            enemyInfoText.gameObject.SetActive(false);
            infoPlaceHolder.SetActive(true);
        }

        public void CloseEnemyPanel()
        {
            mam.mum.tapToPlayAnimator.SetTrigger("slidein");
            animator.SetTrigger("fadeout");
        }

        public void SelectEnemyButton(EnemyButton enemyButton)
        {
            // Every highlight is turned off first so that only the chosen button stays
            // highlighted.
            for (int i = 0; i < enemyButtonList.Count; i++)
            {
                enemyButtonList[i].SetEnemyButtonActive(false);
            }

            enemyButton.SetEnemyButtonActive(true);
            UpdateEnemyInfo(enemyButton.enemyData);
        }

        public void MakeEnemyList()
        {
            enemyButtonList.Clear();
            // Unity's Destroy is deferred to the end of the frame, so the old buttons still sit
            // under the wrapper beside the new ones until then.
            DestroyChildGameObject(enemyButtonWrapper);

            // Buttons follow ascending order values, not the repository's list order.
            List<EnemyModel> enemyList = RepositoryManager.Instance.enemyList.OrderBy(item => item.order).ToList();

            int enemyCount = 0;
            int starCount = 0;
            for (int i = 0; i < enemyList.Count; i++)
            {
                EnemyButton enemyButton = Instantiate(enemyButtonPrefab, Vector3.zero, Quaternion.identity);
                enemyButton.transform.SetParent(enemyButtonWrapper);
                // SetParent keeps the world position by default, so local position and scale are
                // reset to seat the button in the wrapper's layout.
                enemyButton.transform.localPosition = Vector2.zero;
                enemyButton.transform.localScale = Vector2.one;
                enemyButton.Init(this, enemyList[i], RepositoryManager.Instance.GetEnemyHistory(enemyList[i].enemyId));

                // A history above zero means the enemy has been found, and the history value
                // itself counts as that enemy's stars; for example, histories 0, 2 and 3 give two
                // found and five stars.
                if (RepositoryManager.Instance.GetEnemyHistory(enemyList[i].enemyId) > 0)
                {
                    enemyCount++;
                    starCount += RepositoryManager.Instance.GetEnemyHistory(enemyList[i].enemyId);
                }

                enemyButtonList.Add(enemyButton);
            }

            // The star total assumes (int)GameDifficulty.hell stars per enemy.
            UpdateEnemyStatistics(enemyList.Count, enemyCount, enemyList.Count * (int)GameDifficulty.hell, starCount);
        }

        private void UpdateEnemyInfo(EnemyModel enemyData)
        {
            Debug.Log("UpdateEnemyInfo(" + enemyData.enemyId + ")");

            enemyInfoText.text = "攻击 - " + enemyData.attack + "\n";
            enemyInfoText.text += "防御 - " + enemyData.defense + "\n";
            enemyInfoText.text += "Hp - " + enemyData.hp + "\n";
            enemyInfoText.text += "视野 - " + enemyData.sight + "\n";
            enemyInfoText.text += "报酬 - " + enemyData.rewardRatio + "%\n";
            enemyInfoText.text += "移动 - " + enemyData.movementType.ToString() + "\n";
            enemyInfoText.text += "武器 - " + enemyData.weaponType.ToString() + "\n";
            enemyInfoText.text += "击退 - " + (enemyData.isKnockBackAttack ? "Yes" : "No") + "\n";
            enemyInfoText.text += "护盾 - " + (enemyData.hasShield ? "Yes" : "No");

            enemyInfoText.gameObject.SetActive(true);
            infoPlaceHolder.SetActive(false);
            SpawnEnemy(enemyData.enemyId);
        }

        private void SpawnEnemy(string enemyId)
        {
            DestroyChildGameObject(enemyWrapper);
            // The dictionary indexer throws KeyNotFoundException if no prefab is registered for
            // this enemyId.
            GameObject enemyPrefab = RepositoryManager.Instance.enemyPrefabDictionary[enemyId];

            GameObject instantiatedEnemyObject = Instantiate(enemyPrefab, Vector3.zero, Quaternion.identity);
            instantiatedEnemyObject.transform.SetParent(enemyWrapper);
            instantiatedEnemyObject.transform.localPosition = Vector3.zero;
            instantiatedEnemyObject.transform.localRotation = Quaternion.identity;
            // Disabling the Enemy behaviour stops its Update callbacks, so the preview stays a
            // static display.
            instantiatedEnemyObject.GetComponent<Enemy>().enabled = false;
        }

        private void SpawnQuestion()
        {
            DestroyChildGameObject(enemyWrapper);

            GameObject questionObject = Instantiate(questionPrefab, Vector3.zero, Quaternion.identity);
            questionObject.transform.SetParent(enemyWrapper);
            questionObject.transform.localPosition = Vector3.zero;
            questionObject.transform.localRotation = Quaternion.identity;
        }

        public void UpdateEnemyStatistics(int enemyCount, int foundEnemyCount, int totalEnemyStar, int earnedEnemyStar)
        {
            // 100f makes the division floating point before the cast truncates. For example, 4
            // found of 10 gives 40.0 and shows (40%), where integer math 4/10 would give 0.
            enemyFoundStatus.text = string.Format("发现怪物 {0}/{1} ({2}%)", foundEnemyCount, enemyCount, (int)(100f * foundEnemyCount / enemyCount));
            enemyStarStatus.text = string.Format("怪物星级 {0}/{1} ({2}%)", earnedEnemyStar, totalEnemyStar, (int)(100f * earnedEnemyStar / totalEnemyStar));

            // This runs on each MakeEnemyList, so the achievement is reported again every time the
            // panel opens with all enemies found.
            if (enemyCount == foundEnemyCount)
            {
                GPGSManager.Instance.Achievement("CggIou29-iwQAhAI", 100f);
            }
        }

        public void DestroyChildGameObject(Transform parent)
        {
            // Children are gathered into a list first and destroyed afterwards, rather than
            // destroyed while the transform is being enumerated.
            List<GameObject> childrenList = new List<GameObject>();
            foreach (Transform child in parent)
            {
                childrenList.Add(child.gameObject);
            }
            childrenList.ForEach(child => Destroy(child));
        }
    }

}
