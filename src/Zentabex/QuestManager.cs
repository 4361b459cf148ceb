/*
 * Runs one quest at a time. AssignNewQuest picks a target name at random from questList and zeroes
 * the count, and other code reports each hit through AddQuestValue. Init must run first, because
 * questList and questGoal start empty and AddQuestValue reads questGoal[questId], which throws for
 * an id that is not a key. Each counted hit refreshes the quest panel on the object tagged
 * PlayUIManager. The hit that reaches the goal adds questScore to ScoreManager and marks the quest
 * complete in that UI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
    public class QuestManager : MonoBehaviour
    {
        private static QuestManager _instance;

        /// <summary>
        /// A QuestManager must already be in the scene when this is first read with no instance
        /// set.
        /// </summary>
        public static QuestManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<QuestManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// The first instance survives scene loads, and any later copy's whole GameObject is
        /// destroyed, so only one manager remains.
        /// </summary>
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

        // a quest id is the target it counts ("quest_" + id is its text, {0} the goal)
        public string questId;
        public int questValue;
        public int questScore = 100;
        public Dictionary<string, int> questGoal = new Dictionary<string, int>();
        public List<string> questList = new List<string>();

        public void Init()
        {
            Debug.Log("Quest Manager Init");
            questList = new List<string> { "enemy", "coin", "tree", "rock", "box", "craft", "stage", "shrine", "boss" };
            questGoal = new Dictionary<string, int> { { "enemy", 10 }, { "coin", 10 }, { "tree", 5 }, { "rock", 5 }, { "box", 3 }, { "craft", 1 }, { "stage", 2 }, { "shrine", 2 }, { "boss", 1 } };
        }

        public void AssignNewQuest()
        {
            questId = questList[Random.Range(0, questList.Count)];
            questValue = 0;
        }

        public void AddQuestValue(string target)
        {
            // Only the current target counts, and this method stops counting at the goal, so it
            // never pushes questValue past the goal and the completion branch below runs once per
            // quest.
            if (target != questId || questValue >= questGoal[questId])
            {
                return;
            }
            questValue++;

            GameObject pumObject = GameObject.FindGameObjectWithTag("PlayUIManager");
            if (pumObject == null)
            {
                return;
            }
            PlayUIManager pum = pumObject.GetComponent<PlayUIManager>();
            pum.UpdateQuestPanel(questValue, questGoal[questId]);

            // Example: a box quest has a goal of 3, so the third box hit adds questScore (100
            // unless changed) as ScoreType.quest.
            if (questValue == questGoal[questId])
            {
                ScoreManager.Instance.AddScore(questScore, ScoreType.quest);
                pum.UpdateScoreUI(ScoreManager.Instance.GetScore());
                pum.QuestComplete();
            }
        }
    }
}
