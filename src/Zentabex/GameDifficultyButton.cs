/*
 * Selects a game difficulty. A click sends this button's preset gameDifficulty to GameManager, and
 * other code toggles the border to mark the current choice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class GameDifficultyButton : MonoBehaviour
    {
        public Image borderImage;
        public Button button;
        public GameDifficulty gameDifficulty;
        
        private void Awake()
        {
            // Registered once in Awake, so re-enabling the object does not add duplicate
            // listeners.
            button.onClick.AddListener(() =>{
                GameManager.Instance.SetGameDifficulty(gameDifficulty);
            });
        }

        public void SetGameDifficultyButtonBorder(bool value)
        {
            if(value)
            {
                borderImage.enabled = true;
            }
            else
            {
                borderImage.enabled = false;
            }
        }
    }
}
