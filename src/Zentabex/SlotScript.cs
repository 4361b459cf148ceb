/*
 * Drives one inventory slot button. A click reports its slotType and slotIndex to the play
 * manager's slot selection, and the setters show the item's sprite, durability bar, level or stack
 * count. Durability and level are read from pm.prm.equipmentSlots at slotIndex, so those paths
 * need slotIndex to be valid in that list. PlayManager is found by tag on first use and then
 * cached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	public class SlotScript : MonoBehaviour
	{
		private PlayManager _pm;
		public Button _button;
		public int slotIndex;
		public Image slotImage;
		public Image itemImage;
		public Color normalColor;
		public Color activeColor;
		public Color normalTextColor;
		public Color activeTextColor;
		public Slider durabilitySlider;
		public Text quantityText;
		public Transform levelPanel;
		public Text levelText;
		public Image maskImage;
		public SlotType slotType;
		public Animator animator;

		public PlayManager pm {
			get {
				// Looked up once by the "PlayManager" tag and then reused from the cache.
				if (_pm == null) {
					_pm = GameObject.FindGameObjectWithTag ("PlayManager").GetComponent<PlayManager> ();
				}

				return _pm;
			}
		}

		void Awake ()
		{
			// All three slot kinds make the same SelectSlotUI call with false; for any other
			// slotType a click does nothing.
			_button.onClick.AddListener (() => {
				if (slotType == SlotType.EquipmentSlot) {
					pm.prm.SelectSlotUI (slotType, slotIndex, false);
				} else if (slotType == SlotType.MaterialSlot) {
					pm.prm.SelectSlotUI (slotType, slotIndex, false);
				} else if (slotType == SlotType.InstantSlot) {
					pm.prm.SelectSlotUI (slotType, slotIndex, false);
				}
			});
		}

		public void SetButtonEnable (bool value)
		{
			_button.interactable = value;
		}

		public void SetItemImage (string itemId)
		{
			// A null or empty id clears the slot's look, with the mask on and the item image off.
			// Any other id must exist in itemDictionary or the lookup throws. The "update" trigger
			// fires in both cases.
			if (itemId != null && itemId.Equals (string.Empty) == false) {
				ItemModel itemData = RepositoryManager.Instance.itemDictionary [itemId];
				itemImage.sprite = SpriteManager.Instance.GetSprite (itemData.itemImage);

				itemImage.enabled = true;
				maskImage.enabled = false;
			} else {
				itemImage.enabled = false;
				maskImage.enabled = true;
			}

			animator.SetTrigger ("update");
		}

		public void SetSlotComponent (ItemType itemType, int durability, int quantity)
		{
			// Equipment types show a durability bar whose max is the item's stats.durability, so
			// 40 of 80 fills it halfway, and they show the player's level for that item id.
			if (itemType == ItemType.weapon ||
			    itemType == ItemType.tool ||
			    itemType == ItemType.armor ||
			    itemType == ItemType.shield ||
			    itemType == ItemType.helmet) {

				durabilitySlider.gameObject.SetActive (true);
				durabilitySlider.maxValue = pm.prm.equipmentSlots [slotIndex].itemData.stats.durability;
				durabilitySlider.value = durability;

				levelPanel.gameObject.SetActive (true);
				levelText.text = RepositoryManager.Instance.GetPlayerItemLevel (pm.prm.equipmentSlots [slotIndex].itemData.itemId).ToString ();
			} else if (itemType == ItemType.potion || itemType == ItemType.scroll || itemType == ItemType.material) {
				quantityText.enabled = true;
				quantityText.text = quantity.ToString ();
			} else if (itemType == ItemType.none) {
				durabilitySlider.gameObject.SetActive (false);
				quantityText.enabled = false;
				levelPanel.gameObject.SetActive (false);
			}
		}

		public void UpdateDurabilitySlider ()
		{
			// Both values come from equipmentSlots, so this only fits slots whose index is valid
			// there.
			durabilitySlider.maxValue = pm.prm.equipmentSlots [slotIndex].itemData.stats.durability;
			durabilitySlider.value = pm.prm.equipmentSlots [slotIndex].durability;
		}

		public void UpdateQuantityText (Slot slot)
		{
			quantityText.text = slot.quantity.ToString ();
		}

		public void DisableItemComponents ()
		{
			itemImage.sprite = null;
			itemImage.enabled = false;
			maskImage.enabled = true;
			quantityText.enabled = false;
			durabilitySlider.gameObject.SetActive (false);
			levelPanel.gameObject.SetActive (false);
		}
	}
}
