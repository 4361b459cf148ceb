/*
 * Shows one craftable item as a clickable slot. Init stores the item, loads repository stats for
 * everything except potions and bombs, and draws the sprite. For found items it shows the player's
 * level; for others it blacks out the image and shows the lock. A click passes this slot to the
 * panel's SelectCraftSlot, and SetSlotFocus switches the background between the two inspector
 * colours.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	public class CraftSlotScript : MonoBehaviour {
		public ItemModel itemData;
		public Button button;
		public Image slotImage;
		public Image itemImage;
		public Text itemLevel;
		public Image lockedImage;
		public Transform itemLevelPanel;

		public Color normalColor;
		public Color focusedColor;
		
		public void Init(CraftPanelScript craftPanel, ItemModel itemData) 
		{
			this.itemData = itemData;

			if(itemData.itemType != ItemType.potion && itemData.itemType != ItemType.bomb) {
				// Assigns onto the ItemModel object passed in, which is the repository list's own
				// item, so that item keeps these stats afterwards.
				this.itemData.stats = RepositoryManager.Instance.GetItemStats(itemData.itemId);
			}
			
			SetItemImage(itemData.itemId);
			
			if(RepositoryManager.Instance.GetPlayerItemFound(itemData.itemId)) {
				itemImage.color = Color.white;

				if(itemData.itemType != ItemType.potion && itemData.itemType != ItemType.bomb) {			
					itemLevelPanel.gameObject.SetActive(true);
					itemLevel.text = RepositoryManager.Instance.GetPlayerItemLevel(itemData.itemId).ToString();
				}
			}
			else {
				itemImage.color = Color.black;
				lockedImage.gameObject.SetActive(true);
			}
			
			
			button.onClick.AddListener(()=> {
				craftPanel.SelectCraftSlot(this);
			});
		}

		public void SetItemImage(string itemId) 
		{
			if(itemId != null && !itemId.Equals(string.Empty)) {
				// The dictionary indexer throws for an unknown id. A null or empty id hides the
				// image instead.
				ItemModel itemModel = RepositoryManager.Instance.itemDictionary[itemId];
				itemImage.sprite = SpriteManager.Instance.GetSprite(itemModel.itemImage);
				itemImage.enabled = true;
			}
			else {
				itemImage.enabled = false;
			}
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
