/*
 * Drives one entry in an enemy list. Init sets the sprite, the name and a star rating from the
 * enemy's history state, and wires the click to the owning EnemyPanel. An undiscovered enemy shows
 * as a black silhouette with a question mark, a hidden name, hidden stars and a disabled button.
 * SetEnemyButtonActive only recolours the background, so the panel decides which button is
 * highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class EnemyButton : MonoBehaviour
    {
        public EnemyModel enemyData;
        public Button button;
        public Text enemyNameText;
        public Image enemyImage;
        public Image questionImage;
        public Image[] stars;
        public Sprite filledStar;
        public Sprite emptyStar;
        public Image buttonImage;

        public Color activeColor;
        public Color normalColor;

        public void Init(EnemyPanel enemyPanel, EnemyModel enemyData, int enemyHistoryState)
        {
            this.enemyData = enemyData;
            enemyImage.sprite = SpriteManager.Instance.GetSprite("enemy_" + enemyData.enemyId);

            // Any positive state counts as seen. With three stars and state 2, the first two turn
            // yellow and the third black.
            if (enemyHistoryState > 0)
            {
                enemyImage.color = Color.white;
                questionImage.enabled = false;
                button.interactable = true;

                enemyNameText.text = enemyData.enemyName;
                for (int i = 0; i < stars.Length; i++)
                {
                    if (i < enemyHistoryState)
                    {
                        stars[i].color = Color.yellow;
                    }
                    else
                    {
                        stars[i].color = Color.black;
                    }
                }
            }
            else
            {
                enemyImage.color = Color.black;
                // Resets the silhouette's x position to 0 and keeps its y.
                enemyImage.GetComponent<RectTransform>().localPosition = new Vector2(0.0f, enemyImage.GetComponent<RectTransform>().localPosition.y);

                questionImage.enabled = true;
                button.interactable = false;

                enemyNameText.text = "???";
                for (int i = 0; i < stars.Length; i++)
                {
                    stars[i].enabled = false;
                }
            }
            
            // Each call to Init adds another listener, so a button initialised twice calls
            // SelectEnemyButton twice per click.
            button.onClick.AddListener(() => 
            {
            	enemyPanel.SelectEnemyButton(this);
            });
        }

        public void SetEnemyButtonActive(bool value)
        {
            if(value)
            {
                buttonImage.color = activeColor;
            }
            else
            {
                buttonImage.color = normalColor;
            }
        }
        
    }
}
