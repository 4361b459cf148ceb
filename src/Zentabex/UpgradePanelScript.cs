/*
 * Builds the equipment upgrade screen. At start it registers the upgrade button handler and fills
 * five category containers with slot prefabs, counting items, unlocks and upgrade steps as it
 * goes. Selecting a slot for a found item records its id in lastSelectItemId, moves the focus
 * highlight and redraws the info and material panels. The upgrade button charges coins, raises the
 * stored level and rebuilds every list so the counters and focus are current, then redraws the
 * info panel from the fresh stats. Opening and closing fire animator triggers on mam.mum, and
 * opening also shows the coin advert button when an advert is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	
	public class UpgradePanelScript : MonoBehaviour {

		/// <summary>
		/// Found by tag in Awake; its mum member supplies the coin display, animators and advert
		/// button used below.
		/// </summary>
		private MainManager mam;
		public Transform weaponItemContainer;
		public Transform toolItemContainer;
		public Transform armorItemContainer;
		public Transform shieldItemContainer;
		public Transform helmetItemContainer;
		public Transform upgradeSlotPrefab;
		/// <summary>
		/// Slot that currently carries the focus highlight; the first slot built takes it when
		/// nothing has been selected yet.
		/// </summary>
		private UpgradeSlotScript selectedUpgradeSlot;
		/// <summary>
		/// Id of the last slot chosen in SelectUpgradeSlot; it stays null until then, and
		/// MakeItemList uses it to restore focus after a rebuild.
		/// </summary>
		private string lastSelectItemId;
		public CanvasGroup upgradePanelCanvasGroup;

		[Header("InfoPanel")]
		public Image infoImage; 
		public Text infoTitle;
		public Text infoType;
		public Text infoDesc;
		public Button closeInfoButton;
		public Button upgradeButton;
		public Text upgradeButtonText1;
		public GameObject costWrapper;
		public Text upgradeButtonText2;
		public Text upgradeButtonText3;
		public Transform infoLevelPanel;
		public Text infoLevelText;

		public Text itemUnlockStatus;
		public Text itemUpgradeStatus;

		[Header("Material")]
		public Transform materialContainer;
		public Transform materialPrefab;

		/// <summary>
		/// Running totals, reset and refilled on every MakeItemLists call, then shown by
		/// UpdateItemStatistics.
		/// </summary>
		private int itemCount = 0;
		private int unlockedItemCount = 0;
		private int itemUpgradeCount = 0;
		private int doneUpgradeCount = 0;

		void Awake(){
			// Awake runs before Start, so mam is set before any list or button code needs it.
			mam = GameObject.FindGameObjectWithTag ("MainManager").GetComponent<MainManager> ();
		}

		// Use this for initialization
		void Start () {
			// The listener is registered before the lists are built, and only here, so each click
			// runs UpgradeItem once.
			Init ();
			MakeItemLists ();
		}

		void Init(){
			upgradeButton.onClick.AddListener(() => 
				{
					UpgradeItem();
				}
			);

		


		}


		/// <summary>
		/// Level and stats are read before the level is raised, so the coins deducted are the
		/// upgradeCost of the current level, not the next one. The method does not compare that
		/// cost with the balance itself; UpdateInfoPanel disables the button when the balance is
		/// lower or the item is at its maximum level.
		/// </summary>
		void UpgradeItem(){
			int playerItemLevel = RepositoryManager.Instance.GetPlayerItemLevel (lastSelectItemId);
			ItemStats itemStats = RepositoryManager.Instance.GetItemStats (lastSelectItemId);
			SoundManager.Instance.Play ("success");
			ScoreManager.Instance.RemoveCoinFromBalance (itemStats.upgradeCost);
			mam.mum.UpdateCoinUI (ScoreManager.Instance.GetCoinBalance ());
			RepositoryManager.Instance.SetPlayerItemLevel (lastSelectItemId, playerItemLevel + 1);


		
			// The rebuild refreshes the counters and recreates the slots, and the slot matching
			// lastSelectItemId gets the focus again.
			MakeItemLists ();

			// The base entry only supplies the item type; the per-type dictionary supplies the
			// model that UpdateInfoPanel casts to WeaponModel, ToolModel and so on.
			ItemModel itemBaseData = RepositoryManager.Instance.itemDictionary[lastSelectItemId];
			ItemModel itemData = null; 
			if (itemBaseData.itemType == ItemType.weapon) {
				itemData = RepositoryManager.Instance.weaponDictionary[lastSelectItemId];

			} else if (itemBaseData.itemType == ItemType.tool) {
				itemData = RepositoryManager.Instance.toolDictionary [lastSelectItemId];

			} else if (itemBaseData.itemType == ItemType.armor) {
				itemData = RepositoryManager.Instance.armorDictionary [lastSelectItemId];
			} else if (itemBaseData.itemType == ItemType.shield) {
				itemData = RepositoryManager.Instance.shieldDictionary [lastSelectItemId];
			} else if (itemBaseData.itemType == ItemType.helmet) {
				itemData = RepositoryManager.Instance.helmetDictionary [lastSelectItemId];
			}

			// Stats cached on the model are replaced with those for the new level, because
			// UpdateInfoPanel reads several values from modelData.stats and itemData.stats.
			itemData.stats = RepositoryManager.Instance.GetItemStats (lastSelectItemId);
			UpdateInfoPanel (itemData);



			// Passes the GameManager start weapon, tool, potion and bomb values to
			// mam.mum.UpdateStartItem so that display is redrawn after the level change.
			mam.mum.UpdateStartItem (GameManager.Instance.startWeaponId, GameManager.Instance.startToolId, GameManager.Instance.startPotionQuantity, GameManager.Instance.startBombQuantity);

		}

		public void MakeItemLists(){
			itemCount 			= 0;
			unlockedItemCount	= 0;
			itemUpgradeCount 	= 0;
			doneUpgradeCount 	= 0;
			// Categories are built in a fixed order: weapons, tools, armor, shields, helmets. With
			// no earlier selection, the first weapon by order gets the focus.
			MakeItemList (RepositoryManager.Instance.weaponList.Cast<ItemModel>().ToList(), weaponItemContainer, true);
			MakeItemList (RepositoryManager.Instance.toolList.Cast<ItemModel>().ToList(), toolItemContainer, true);
			MakeItemList (RepositoryManager.Instance.armorList.Cast<ItemModel>().ToList(), armorItemContainer, true);
			MakeItemList (RepositoryManager.Instance.shieldList.Cast<ItemModel>().ToList(), shieldItemContainer, true);
			MakeItemList (RepositoryManager.Instance.helmetList.Cast<ItemModel>().ToList(), helmetItemContainer, true);
			UpdateItemStatistics (itemCount, unlockedItemCount, itemUpgradeCount, doneUpgradeCount);
		}

		void MakeItemList(List<ItemModel> itemList, Transform container, bool emptyContainer){
			if (emptyContainer) {
				DestroyChildGameObject (container);
			}

			// Slots appear in ascending order value, and items with equal order keep their list
			// order because OrderBy is stable.
			ItemModel[] orderedList = itemList.OrderBy(a => a.order).ToArray();
			for (var i = 0; i < orderedList.Length; i++) {
				// Items with no material list or with a negative order get no slot and are left
				// out of every count.
				if (orderedList [i].material != null && orderedList [i].order >= 0) {

					Transform upgradeSlot = Instantiate (upgradeSlotPrefab, Vector3.zero, Quaternion.identity);
					upgradeSlot.SetParent (container);
					upgradeSlot.localPosition = Vector2.zero;
					upgradeSlot.localScale = Vector2.one;

					UpgradeSlotScript upgradeSlotScript = upgradeSlot.GetComponent<UpgradeSlotScript> ();

					// The SetSlotFocus calls come before upgradeSlotScript.Init, so the focus is
					// set on a slot that is not yet initialised with its item.
					if (lastSelectItemId != null && ! lastSelectItemId.Equals (string.Empty) && orderedList [i].itemId.Equals (lastSelectItemId)) {
						selectedUpgradeSlot = upgradeSlotScript;
						selectedUpgradeSlot.SetSlotFocus (true);
					} else if (selectedUpgradeSlot == null) {
						selectedUpgradeSlot = upgradeSlotScript;
						selectedUpgradeSlot.SetSlotFocus (true);
					}
					upgradeSlotScript.Init (this, orderedList [i]);

					itemCount++;
					if (RepositoryManager.Instance.GetPlayerItemFound (orderedList [i].itemId)) {
						unlockedItemCount++;
					}
					// Each item adds maxLevel - 1 possible upgrades and level - 1 done ones. An
					// item with maxLevel 5 at level 3 adds 4 and 2.
					itemUpgradeCount += orderedList [i].maxLevel - 1;
					doneUpgradeCount += RepositoryManager.Instance.GetPlayerItemLevel (orderedList [i].itemId) - 1;
				}
			}
		}

		public void UpdateItemStatistics(int itemCount, int unlockedItemCount, int itemUpgradeCount, int doneUpgradeCount){
			// The percentages truncate toward zero: 3 unlocked of 8 gives (int)37.5 = 37.
			itemUnlockStatus.text = string.Format ("已解锁物品 {0}/{1} ({2}%)", unlockedItemCount,  itemCount, (int)(100f * unlockedItemCount / itemCount));
			itemUpgradeStatus.text = string.Format ( "已升级物品 {0}/{1} ({2}%)" , doneUpgradeCount,  itemUpgradeCount, (int)(100f * doneUpgradeCount / itemUpgradeCount));

			// The achievement is reported with a progress of 100 on every statistics update where
			// all counted items are unlocked, not only the first time.
			if (itemCount == unlockedItemCount ) {
				GPGSManager.Instance.Achievement ("ACHIEVEMENT_ID_PLACEHOLDER", 100f);
			}

		}

		public void SelectUpgradeSlot(UpgradeSlotScript upgradeSlot){
			// Slots for items the player has not found ignore the selection, so the focus,
			// lastSelectItemId and both panels stay as they were.
			if ( ! RepositoryManager.Instance.GetPlayerItemFound (upgradeSlot.itemData.itemId)) {
				return;
			}
			if (selectedUpgradeSlot != null) {
				selectedUpgradeSlot.SetSlotFocus (false);
			}
			selectedUpgradeSlot = upgradeSlot;
			lastSelectItemId = upgradeSlot.itemData.itemId;
			selectedUpgradeSlot.SetSlotFocus (true);


			UpdateInfoPanel (selectedUpgradeSlot.itemData);
			UpdateMaterialPanel ( selectedUpgradeSlot.itemData);
		}

		/// <summary>
		/// Re-runs the selection on the current slot to redraw both panels, for example after the
		/// coin balance changed.
		/// </summary>
		public void Refresh(){
			SelectUpgradeSlot (selectedUpgradeSlot);
		}

		public void OpenUpgradePanel(){


			Refresh ();

			mam.mum.tapToPlayAnimator.SetTrigger ("slideout");
			mam.mum.upgradePanelAnimator.SetTrigger("fadein");

		
			// The advert button is only switched on here and is never hidden by this script.
			if (AdsManager.Instance.IsAdvertisementReady ("coinWithAd")) {
				mam.mum.coinWithAdButton.gameObject.SetActive (true);
			}
		}
		public void CloseUpgradePanel(){

			mam.mum.tapToPlayAnimator.SetTrigger ("slidein");
			mam.mum.upgradePanelAnimator.SetTrigger("fadeout");
		}

		public void UpdateInfoPanel( ItemModel itemData) {
			infoLevelPanel.gameObject.SetActive (true);
			infoTitle.text = LanguageManager.Instance.GetTranslate (itemData.itemId);
			int playerItemLevel=RepositoryManager.Instance.GetPlayerItemLevel (itemData.itemId);
			bool isNextLevel;
			// Example: level 2 with maxLevel 5 gives isNextLevel, so the button reads level 3 and
			// each stat line shows its current value, an arrow and the level 3 value in purple.
			if (RepositoryManager.Instance.GetPlayerItemLevel (itemData.itemId) < itemData.maxLevel) {
				isNextLevel = true;
			} else {
				isNextLevel = false;
			}

			ItemStats currentItemStats = RepositoryManager.Instance.GetItemStats (itemData.itemId);
			ItemStats nextItemStats = null;
			if (isNextLevel) {
				nextItemStats = RepositoryManager.Instance.GetItemStats (itemData.itemId, playerItemLevel + 1);
			}

			if (isNextLevel) {
				upgradeButtonText1.gameObject.SetActive (true);
				costWrapper.gameObject.SetActive (true);
				upgradeButtonText3.gameObject.SetActive (false);
				// The cost shown and checked is the current level's upgradeCost, the same amount
				// UpgradeItem deducts. The button is disabled when the balance is lower but still
				// shows the next level and the cost.
				if (ScoreManager.Instance.GetCoinBalance () >= RepositoryManager.Instance.GetItemStats (itemData.itemId).upgradeCost) {
					upgradeButton.interactable = true;
					upgradeButtonText1.text = "提升等级" + (playerItemLevel + 1).ToString ();
					upgradeButtonText2.text = RepositoryManager.Instance.GetItemStats (itemData.itemId).upgradeCost.ToString ();
				} else {
					upgradeButton.interactable = false;
					upgradeButtonText1.text = "提升等级" + (playerItemLevel + 1).ToString ();
					upgradeButtonText2.text = RepositoryManager.Instance.GetItemStats (itemData.itemId).upgradeCost.ToString ();
				}
			} else {
				upgradeButton.interactable = false;
				upgradeButtonText1.gameObject.SetActive (false);
				costWrapper.gameObject.SetActive (false);
				upgradeButtonText3.gameObject.SetActive (true);
				upgradeButtonText3.text = LanguageManager.Instance.GetTranslate ("ui_highestlevel");
			}

			if (itemData.itemQuality == ItemQuality.normal) {
				infoTitle.color = Color.white;
			} else if (itemData.itemQuality == ItemQuality.rare) {
				infoTitle.color = Color.yellow;
			} else if (itemData.itemQuality == ItemQuality.unique) {
				// Other quality values leave the title colour as it was for the previous item.
				infoTitle.color = RepositoryManager.Instance.GetColor ("unique");
			}

			infoType.text = LanguageManager.Instance.GetTranslate ("ui_" + itemData.itemType.ToString ().ToLower ());

			infoImage.sprite = SpriteManager.Instance.GetSprite (itemData.itemImage);

			string desc = string.Empty;
		
			if (itemData.itemDesc != null && !itemData.itemDesc.Equals(string.Empty)) {
				desc += itemData.itemDesc + "\n";
			}

			if (itemData.itemType == ItemType.weapon) {
				WeaponModel modelData = (WeaponModel)itemData;
				desc += LanguageManager.Instance.GetTranslate ("ui_attack") +" <color=#fff>" + modelData.stats.attack.ToString () + "</color>";
				if (isNextLevel) {
					desc += " -> <color=#B200FF>" + nextItemStats.attack.ToString () + "</color>";
				}
				desc += "\n";
				// Attack speed is shown as a translated word built from its lowercased enum name,
				// and the arrow only appears when the next level changes it.
				desc += LanguageManager.Instance.GetTranslate ("ui_" + modelData.stats.attackSpeed.ToString().ToLower ());
				if (isNextLevel && currentItemStats.attackSpeed != nextItemStats.attackSpeed) {
					desc += " -> <color=#B200FF>" + LanguageManager.Instance.GetTranslate ("ui_" + nextItemStats.attackSpeed.ToString().ToLower ()) + "</color>";
				}
				desc += "\n";

				if (modelData.isKnockBack) {
					desc += LanguageManager.Instance.GetTranslate ("ui_knockback") + "\n";
				}
			} else if (itemData.itemType == ItemType.tool) {
				ToolModel modelData = (ToolModel)itemData;
				desc += LanguageManager.Instance.GetTranslate ("ui_efficiency") +" <color=#fff>" + modelData.stats.efficiency.ToString () + "</color>";
				if (isNextLevel) {
					desc += " -> <color=#B200FF>" + nextItemStats.efficiency.ToString () + "</color>";
				}
				desc += "\n";

			} else if (itemData.itemType == ItemType.armor) {
				ArmorModel modelData = (ArmorModel)itemData;
				desc += LanguageManager.Instance.GetTranslate ("ui_defense") +" <color=#fff>" + modelData.stats.defense.ToString () + "</color>";
				if (isNextLevel) {
					desc += " -> <color=#B200FF>" + nextItemStats.defense.ToString () + "</color>";
				}
				desc += "\n";
				// The HP line appears if the item already has HP or the next level changes it. For
				// an item with no next level, nextItemStats is null and only the first test
				// applies.
				if (modelData.stats.hp > 0 || (nextItemStats != null && currentItemStats.hp != nextItemStats.hp)) {
					desc += LanguageManager.Instance.GetTranslate ("ui_hp") +" <color=#fff>" + currentItemStats.hp.ToString () + "</color>";
					if (isNextLevel && currentItemStats.hp != nextItemStats.hp) {
						desc += " -> <color=#B200FF>" + nextItemStats.hp.ToString () + "</color>";
					}
					desc += "\n";
				}

			} else if (itemData.itemType == ItemType.shield) {
				ShieldModel modelData = (ShieldModel)itemData;
				desc += LanguageManager.Instance.GetTranslate ("ui_defense") +" <color=#fff>" + modelData.stats.defense.ToString () + "</color>";
				if (isNextLevel) {
					desc += " -> <color=#B200FF>" + nextItemStats.defense.ToString () + "</color>";
				}
				desc += "\n";
				if (modelData.stats.hp > 0 || (nextItemStats != null && currentItemStats.hp != nextItemStats.hp)) {
					desc += LanguageManager.Instance.GetTranslate ("ui_hp") +" <color=#fff>" + currentItemStats.hp.ToString () + "</color>";
					if (isNextLevel && currentItemStats.hp != nextItemStats.hp) {
						desc += " -> <color=#B200FF>" + nextItemStats.hp.ToString () + "</color>";
					}
					desc += "\n";
				}
				// Shield attack is shown only when above zero and never with a next-level value.
				if (modelData.stats.attack > 0) {
					desc += LanguageManager.Instance.GetTranslate ("ui_attack") +" <color=#fff>" + modelData.stats.attack.ToString () + "</color>" + "\n"; 
				}

			} else if (itemData.itemType == ItemType.helmet) {
				HelmetModel modelData = (HelmetModel)itemData;
				desc += LanguageManager.Instance.GetTranslate ("ui_defense") +" <color=#fff>" + modelData.stats.defense.ToString () + "</color>";
				if (isNextLevel) {
					desc += " -> <color=#B200FF>" + nextItemStats.defense.ToString () + "</color>";
				}
				desc += "\n";
				if (modelData.stats.hp > 0 || (nextItemStats != null && currentItemStats.hp != nextItemStats.hp)) {
					desc += LanguageManager.Instance.GetTranslate ("ui_hp") +" <color=#fff>" + currentItemStats.hp.ToString () + "</color>";
					if (isNextLevel && currentItemStats.hp != nextItemStats.hp) {
						desc += " -> <color=#B200FF>" + nextItemStats.hp.ToString () + "</color>";
					}
					desc += "\n";
				}
		
			}

			// Only the five equipment types get the level text and the durability line. Durability
			// comes from the stats cached on the model rather than from currentItemStats.
			if (itemData.itemType == ItemType.weapon || itemData.itemType == ItemType.tool || itemData.itemType == ItemType.armor || itemData.itemType == ItemType.shield || itemData.itemType == ItemType.helmet) {
				infoLevelText.text = string.Format ("等级 {0}/{1}", RepositoryManager.Instance.GetPlayerItemLevel (itemData.itemId), itemData.maxLevel);
				desc += LanguageManager.Instance.GetTranslate ("ui_durability")+" " + itemData.stats.durability.ToString ();
				if (isNextLevel) {
					desc += " -> <color=#B200FF>"  + nextItemStats.durability.ToString ()+ "</color>";
				}
				desc += "\n";
			}
			infoDesc.text = desc;
		}

		public void UpdateMaterialPanel(ItemModel itemData) {
			// Clears the earlier item's entries, then adds one entry per material requirement in
			// list order.
			DestroyChildGameObject (materialContainer);
			for (var i = 0; i < itemData.material.Count; i++) {
				string materialId = itemData.material [i].materialId;
				Transform material = Instantiate (materialPrefab);
				material.SetParent (materialContainer);
				material.localPosition = Vector3.zero;
				material.localScale = Vector2.one;
				// Dictionary indexing throws KeyNotFoundException if a material id has no entry in
				// materialDictionary.
				MaterialModel materialData = RepositoryManager.Instance.materialDictionary [materialId];
				material.GetComponent<MaterialRequireScript> ().Init (materialData, -1 ,itemData.material [i].quantity);
			}
		}


		public void DestroyChildGameObject(Transform parent){
			// Children are copied into a list first and then destroyed. Unity's Destroy takes
			// effect at the end of the frame, so the old objects still exist while the new slots
			// are being added in the same call.
			List<GameObject> childList = new List<GameObject>();
			foreach ( Transform child in parent ) {
				childList.Add ( child.gameObject );
			}
			childList.ForEach ( child => {
				Destroy ( child );
			});
		}
	}
}
