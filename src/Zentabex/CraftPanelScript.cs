/*
 * Builds the crafting screen and crafts from it. Each category container gets one slot per item
 * that has a material list. One selected slot drives the info text, the material rows and whether
 * the craft button can be clicked. Opening the panel clears the selection and rebuilds every list,
 * so the first slot created gets focus, and Refresh re-runs the selection to redraw. Crafting
 * spends the selected item's materials, records the piece currently equipped in that item's slot,
 * gives the new item, drops the recorded piece on the player's map node, then refreshes. Slots
 * call SelectCraftSlot when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Linq;
using System.Collections.Generic;

using SYNONEX;

namespace Zentabex
{
	public class CraftPanelScript : MonoBehaviour {
		/// <summary>
		/// Set in Awake. Its prm member is used for materials and equipment, pum for panel flags
		/// and om for spawning.
		/// </summary>
		PlayManager	pm;
		
		public Transform weaponItemContainer;
		public Transform toolItemContainer;
		public Transform armorItemContainer;
		public Transform shieldItemContainer;
		public Transform helmetItemContainer;
		public Transform potionItemContainer;
		public Transform craftSlotPrefab;
		/// <summary>
		/// The slot with focus. It is null until MakeItemList creates the first slot, and Open and
		/// Close reset it to null. CraftItem and Refresh read through it without a null check.
		/// </summary>
		CraftSlotScript selectedCraftSlot=null;
		
		public Button craftPanelCloseButton;
		
		public Button craftButton;
		
		public Animator animator;
		public CanvasGroup craftPanelCanvasGroup;
		
		[Header("InfoPanel")]
		public Image infoImage;
		public Text infoTitle;
		public Text infoType;
		public Text infoDesc;
		public Transform infoLevelPanel;
		public Text infoLevelText;
		
		[Header("Material")]
		public Transform materialContainer;
		public Transform materialPrefab;
		
		
		void Awake() {
			// Resolved in Awake so it is set before Start builds the lists. If no object carries
			// the tag, GetComponent is called on null and this throws.
			pm = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
		}
		
		// Use this for initialization
		void Start () {
			Init();
			MakeItemLists();
		}
		
		void Init() 
		{
			craftPanelCloseButton.onClick.AddListener(()=>{
				CloseCraftPanel();
			});
			
			craftButton.onClick.AddListener(()=> {
				CraftItem();
			});
		}
		
		public void MakeItemLists()
		{
			// Each category list is cast to the ItemModel base type so one MakeItemList handles
			// them all. Each of these calls clears its container first.
			MakeItemList(RepositoryManager.Instance.weaponList.Cast<ItemModel>().ToList(), weaponItemContainer, true);
			MakeItemList(RepositoryManager.Instance.toolList.Cast<ItemModel>().ToList(), toolItemContainer, true);
			MakeItemList(RepositoryManager.Instance.armorList.Cast<ItemModel>().ToList(), armorItemContainer, true);
			MakeItemList(RepositoryManager.Instance.shieldList.Cast<ItemModel>().ToList(), shieldItemContainer, true);
			MakeItemList(RepositoryManager.Instance.helmetList.Cast<ItemModel>().ToList(), helmetItemContainer, true);
			MakeItemList(RepositoryManager.Instance.potionList.Cast<ItemModel>().ToList(), potionItemContainer, true);
			// Bombs share the potion container and pass false, so the potions just added stay.
			// This call must therefore come after the potion call.
			MakeItemList(RepositoryManager.Instance.bombList.Cast<ItemModel>().ToList(), potionItemContainer, false);

		}
		
		public void CraftItem() 
		{
			// The craft button is made interactable only in SelectCraftSlot, and only when
			// HasEnoughMaterial is true for this item.
			ItemModel itemData = selectedCraftSlot.itemData;

			// use material
			pm.prm.UseMaterial(itemData.material);

			// spawn
			List<ObjectProperty> exObjs = new List<ObjectProperty>();

			// if player have other item, put that item in the ground
			if(itemData.itemType == ItemType.weapon && pm.prm.player.weapon.weaponType != WeaponType.fist) {
				// The equipped piece is read before GiveItemToPlayer runs, so the id and
				// durability captured belong to what the player wears now. Fist, hand and the ids
				// body, lefthand and head are skipped, so an empty slot drops nothing.
				ObjectProperty op = new ObjectProperty();
				op.objectId = pm.prm.player.weapon.itemId;
				op.durability = pm.prm.weaponSlot.durability;
				exObjs.Add(op);
			}
			else if(itemData.itemType == ItemType.tool && pm.prm.player.tool.toolType != ToolType.hand) {
				ObjectProperty op = new ObjectProperty();
				op.objectId = pm.prm.player.tool.itemId;
				op.durability = pm.prm.toolSlot.durability;
				exObjs.Add(op);
			}
			else if(itemData.itemType == ItemType.armor && !pm.prm.player.armor.itemId.Equals("body")) {
				ObjectProperty op = new ObjectProperty();
				op.objectId = pm.prm.player.armor.itemId;
				op.durability = pm.prm.armorSlot.durability;
				exObjs.Add(op);
			}
			else if(itemData.itemType == ItemType.shield && !pm.prm.player.shield.itemId.Equals("lefthand")) {
				ObjectProperty op = new ObjectProperty();
				op.objectId = pm.prm.player.shield.itemId;
				op.durability = pm.prm.shieldSlot.durability;
				exObjs.Add(op);
			}
			else if(itemData.itemType == ItemType.helmet && !pm.prm.player.helmet.itemId.Equals("head")) {
				ObjectProperty op = new ObjectProperty();
				op.objectId = pm.prm.player.helmet.itemId;
				op.durability = pm.prm.helmetSlot.durability;
				exObjs.Add(op);
			}
		
			// add to player
			if(pm.prm.GiveItemToPlayer(itemData, (itemData.stats != null) ? itemData.stats.durability : 1, 1)) {

				////// ⭐️ SoundEffect : fix
				SoundManager.Instance.Play("fix");

				// GiveItemToPlayer receives the item's durability, or 1 when stats is null;
				// CraftSlotScript.Init loads stats only for types other than potion and bomb. The
				// sound, score, quest and achievement calls run only when GiveItemToPlayer returns
				// true.
				ScoreManager.Instance.AddScore(10, ScoreType.craft);
				QuestManager.Instance.AddQuestValue("craft");
				GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f);
			}

			// spawn extra obj
			if(exObjs.Count > 0) {
				for(int i = 0; i < exObjs.Count; i++) {
					// Each recorded piece spawns as an item on the player's current map node and
					// keeps the durability it had while equipped.
					pm.om.SpawnObject(pm.prm.player.mapNode, MapObjectType.item, exObjs[i], exObjs[i].durability, 1, false);
				}
			}
			
			// refresh
			Refresh();
			
		}
		
		public void Refresh() 
		{
			// Re-selecting the same slot redraws the material counts and re-checks the craft
			// button after materials were spent.
			SelectCraftSlot(this.selectedCraftSlot);
		}
		
		public void OpenCraftPanel() 
		{
			// Clearing the selection lets MakeItemLists focus the first slot it creates, which is
			// the lowest-order weapon that has materials. Refresh then shows that item, or returns
			// without drawing if the item is not found yet, leaving the craft button off.
			this.selectedCraftSlot = null;
			pm.pum.isCraftPanelOpend = true;
			animator.SetTrigger("fadein");
			MakeItemLists();
			craftButton.interactable = false;
			Refresh();
			if(pm.pum.isInfoPanelActive) {
				pm.pum.SetInfoPanelActive(false);
			}
		}
		
		public void CloseCraftPanel() 
		{
			pm.pum.SetInfoPanelActive(false);
			pm.pum.isCraftPanelOpend = false;
			animator.SetTrigger("fadeout");
			// Cleared because the slots are destroyed and rebuilt on the next open.
			selectedCraftSlot = null;
		}
		
		/// <summary>
		/// When emptyContainer is true, old slots are destroyed first. One slot is then added per
		/// item in ascending order, skipping items whose material list is null or empty. For
		/// example, orders 3, 1 and 2 give slots in the order 1, 2, 3.
		/// </summary>
		void MakeItemList(List<ItemModel> itemList, Transform container, bool emptyContainer) 
		{
			if(emptyContainer) {
				// remove child objects
				DestroyChildGameObject(container);
			}
			
			// sort by order
			ItemModel[] orderedList = (from a in itemList orderby a.order select a).ToArray();
			
			// fill 
			for(int i = 0; i < orderedList.Length; i++) {
				if (orderedList[i].material != null && orderedList[i].material.Count > 0) {
					// instantiate
					Transform _itemObject = Instantiate(craftSlotPrefab, Vector3.zero, Quaternion.identity);
					_itemObject.SetParent(container);
					
					_itemObject.localPosition = Vector2.zero;
					_itemObject.localScale = Vector2.one;
					
					CraftSlotScript craftSlot = _itemObject.GetComponent<CraftSlotScript>();
					
					// Only the first slot created while the selection is null gets focus. Later
					// calls, including the bomb call, keep that focus.
					if(selectedCraftSlot == null) {
						this.selectedCraftSlot = craftSlot;
						this.selectedCraftSlot.SetSlotFocus(true);
					}

					craftSlot.Init(this, orderedList[i]);
				}
			}
		}
		
		public void SelectCraftSlot(CraftSlotScript craftSlot) 
		{
			// check locked
			if(!RepositoryManager.Instance.GetPlayerItemFound(craftSlot.itemData.itemId)) {
				// An item that is not found cannot be selected. The early return leaves the
				// previous focus, panels and craft button as they were.
				return;
			}
			
			// The old slot loses its focus colour before the new one gains it, so only one slot is
			// highlighted.
			if(this.selectedCraftSlot != null) {
				this.selectedCraftSlot.SetSlotFocus(false);
			}
			
			this.selectedCraftSlot = craftSlot;
			this.selectedCraftSlot.SetSlotFocus(true);
			
			// info panel
			UpdateInfoPanel(selectedCraftSlot.itemData);
			// material panel
			UpdateMaterialPanel(selectedCraftSlot.itemData);
			
			// craft button
			if(pm.prm.HasEnoughMaterial(selectedCraftSlot.itemData.material)) {
				craftButton.interactable = true;
			}
			else {
				craftButton.interactable = false;
			}
		}
		
		/// <summary>
		/// Fills the info panel by quality colour, translated type, sprite and a rich-text
		/// description. A weapon with attack 5 adds the translated attack label with a red 5, then
		/// its speed label, then a knockback line if set. Equipment types also add the level and
		/// durability lines. The level panel is hidden first and shown only for the five equipment
		/// types.
		/// </summary>
		public void UpdateInfoPanel(ItemModel itemData) 
		{
			infoLevelPanel.gameObject.SetActive(false);
			
			infoTitle.text = LanguageManager.Instance.GetTranslate(itemData.itemId);
			
			if(itemData.itemQuality == ItemQuality.normal) {
				infoTitle.color = Color.white;
			}
			else if(itemData.itemQuality == ItemQuality.rare) {
				infoTitle.color = Color.yellow;
			}
			else if(itemData.itemQuality == ItemQuality.unique) {
				infoTitle.color = RepositoryManager.Instance.GetColor("unique");
			}
			
			infoType.text = LanguageManager.Instance.GetTranslate("ui_" + itemData.itemType.ToString().ToLower());
			
			infoImage.sprite = SpriteManager.Instance.GetSprite(itemData.itemImage);
			
			string desc = string.Empty;
			if(itemData.itemDesc != null && !itemData.itemDesc.Equals(string.Empty)) {
				desc += itemData.itemDesc + "\n";
			}
			
			if(itemData.itemType == ItemType.weapon) {
				// Each cast relies on itemType matching the object's runtime subclass; if they
				// differ, the cast throws InvalidCastException.
				WeaponModel model = (WeaponModel)itemData;
				desc += LanguageManager.Instance.GetTranslate("ui_attack") + " <color=#CE3E3E>" + model.stats.attack.ToString() + "</color>";
				desc += ", " + LanguageManager.Instance.GetTranslate("ui_" + model.stats.attackSpeed.ToString().ToLower()) + "\n";
				if(model.isKnockBack) {
					desc += LanguageManager.Instance.GetTranslate("ui_knockback") + "\n";
				}
			}
			else if(itemData.itemType == ItemType.tool) {
				ToolModel model = (ToolModel)itemData;
				desc += LanguageManager.Instance.GetTranslate("ui_efficiency") + " <color=#CE3E3E>" + model.stats.efficiency.ToString() + "</color>\n";
			}
			else if(itemData.itemType == ItemType.armor) {
				ArmorModel model = (ArmorModel)itemData;
				desc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + model.stats.defense.ToString() + "</color>\n";
				if(model.stats.hp > 0) {
					desc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + model.stats.hp.ToString() + "</color>\n";
				}
			}
			else if(itemData.itemType == ItemType.shield) {
				ShieldModel model = (ShieldModel)itemData;
				desc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + model.stats.defense.ToString() + "</color>\n";
				if(model.stats.hp > 0) {
					desc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + model.stats.hp.ToString() + "</color>\n";
				}
				if(model.stats.attack > 0) {
					desc += LanguageManager.Instance.GetTranslate("ui_attack") + " <color=#fff>" + model.stats.attack.ToString() + "</color>\n";
				}
			}
			else if(itemData.itemType == ItemType.helmet) {
				HelmetModel model = (HelmetModel)itemData;
				desc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + model.stats.defense.ToString() + "</color>\n";
				if(model.stats.hp > 0) {
					desc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + model.stats.hp.ToString() + "</color>\n";
				}
			}

			if(itemData.itemType == ItemType.weapon || itemData.itemType == ItemType.tool || itemData.itemType == ItemType.armor || itemData.itemType == ItemType.shield || itemData.itemType == ItemType.helmet) {
				// Shows the player's level of the item over maxLevel, for example level 2 of 5 as
				// 2/5. The durability line below reads itemData.stats, which CraftSlotScript.Init
				// loaded for these types.
				infoLevelText.text = string.Format("等级 {0}/{1}", RepositoryManager.Instance.GetPlayerItemLevel(itemData.itemId), itemData.maxLevel);

				infoLevelPanel.gameObject.SetActive(true);
				desc += LanguageManager.Instance.GetTranslate("ui_durability") + " " + itemData.stats.durability.ToString() + "\n";
			}
			infoDesc.text = desc;
		}

		public void UpdateMaterialPanel(ItemModel itemData) 
		{
			// Old rows are removed so the list reflects only the newly selected item.
			DestroyChildGameObject(materialContainer);
			
			for (int i = 0; i < itemData.material.Count; i++) {
				string materialId = itemData.material[i].materialId;
				
				Transform _itemObject = Instantiate(materialPrefab);
				_itemObject.SetParent(materialContainer);
				
				_itemObject.localPosition = Vector2.zero;
				_itemObject.localScale = Vector2.one;
				
				// The dictionary indexer throws KeyNotFoundException for an unknown materialId.
				// Each row gets the player's owned count and the required quantity.
				MaterialModel material = RepositoryManager.Instance.materialDictionary[materialId];
				_itemObject.GetComponent<MaterialRequireScript>().Init(material, pm.prm.GetMaterialQuantity(materialId), itemData.material[i].quantity);
			}
		}
		
		public void DestroyChildGameObject(Transform parent) 
		{
			List<GameObject> childs = new List<GameObject>();
			foreach(Transform t in parent) {
				childs.Add(t.gameObject);
			}
			// Children are gathered first. Unity's Destroy takes effect at the end of the frame,
			// so the old children stay under the parent until then.
			childs.ForEach(child => Destroy(child));
		}
		
	}

}
