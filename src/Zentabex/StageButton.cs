/*
 * One entry in a stage list. Init shows the stage number, the tint and the boss and completed
 * markers, then wires a click back to the owning StagePanel with this button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class StageButton : MonoBehaviour
    {
        public GameDifficulty gameDifficulty;
        public int stageNumber;
        public Button button;
        public Text stageNumberText;
        public Image buttonImage;
        public Image bossImage;
        public Image completeImage;

        public void Init(StagePanel stagePanel, GameDifficulty gameDifficulty, int stageNumber, bool isBoss, bool isComplete, Color color)
        {
            this.gameDifficulty = gameDifficulty;
            this.stageNumber = stageNumber;
            stageNumberText.text = stageNumber.ToString();
            buttonImage.color = color;
            bossImage.enabled = isBoss;
            completeImage.enabled = isComplete;

            // Init should run once per button, because each call adds one more click handler.
            button.onClick.AddListener(() =>
            {
                stagePanel.SelectStageButton(this);
            });
        }
    }
}
