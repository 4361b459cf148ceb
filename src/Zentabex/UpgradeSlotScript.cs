/*
 * One slot in the upgrade panel. Init stores the item, fills in its stats and sprite from the
 * managers, and shows either the level of an item the player has found or a black silhouette with
 * a lock. It then routes clicks to the panel, which calls SetSlotFocus to swap the background
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	public class UpgradeSlotScript : MonoBehaviour {
		public ItemModel itemData;
		public Button button;
		public Image slotImage;
		public Image itemImage;
		public Text itemLevel;
		public Image lockedImage;
		public Transform itemLevelPanel;

		public Color normalColor;
		public Color focusedColor;
		
		public void Init(UpgradePanelScript upgradePanel, ItemModel itemData) 
		{
			this.itemData = itemData;
			// This writes into the ItemModel that was passed in, so the caller's object gets these
			// stats too.
			this.itemData.stats = RepositoryManager.Instance.GetItemStats(itemData.itemId);
			itemImage.sprite = SpriteManager.Instance.GetSprite(itemData.itemImage);
			
			// Found items keep the sprite's own colours, while unknown ones are tinted black so
			// that only their shape shows.
			if(RepositoryManager.Instance.GetPlayerItemFound(itemData.itemId)) {
				itemImage.color = Color.white;
				itemLevelPanel.gameObject.SetActive(true);
				itemLevel.text = RepositoryManager.Instance.GetPlayerItemLevel(itemData.itemId).ToString();
			}
			else {
				itemImage.color = Color.black;
				lockedImage.gameObject.SetActive(true);
			}
			
			button.onClick.AddListener(()=> {
				upgradePanel.SelectUpgradeSlot(this);
			});
		}
		
		public void SetSlotFocus(bool value) 
		{
			if(value) {
				slotImage.color = focusedColor;
			}
			else {
				slotImage.color = normalColor;
			}
		}
	}
}
