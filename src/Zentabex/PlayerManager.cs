/*
 * Keeps the player's character, inventory and equipment visuals in step with each other and with
 * the slot UI reached through pm.pum. SpawnPlayer creates the character and calls InitSlots, which
 * rebuilds five equipment slots, eight material slots and two instant slots. GiveItemToPlayer then
 * routes each pickup through GetFirstAvailableSlotIndex and AddItemToSlot, and attaches the
 * matching model to the character. PutDownItemFromSlot, BreakItemInSlot and UseMaterial undo that
 * state. Every slot method indexes the lists by position, so InitSlots must run before any of
 * them, and each data list must line up index for index with its UI list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SYNONEX;

namespace Zentabex
{
	public class PlayerManager : MonoBehaviour
	{
		private PlayManager _pm;
		/// <summary>
		/// Looks up the PlayManager on the same GameObject on first use and caches it. Every later
		/// call reuses that reference.
		/// </summary>
		private PlayManager pm { get { if (_pm == null) { _pm = GetComponent<PlayManager>(); }return _pm; } }

		public Player player;

		public int playerLevel = 1;
		public int playerExp;

		public bool isPlayerDead;

		public Transform reviveEffect;

		/// <summary>
		/// Left at the int default of 0 unless set in the inspector, so the weapon takes equipment
		/// slot 0. The tool, armor, shield and helmet defaults below fill slots 1 to 4, matching
		/// the five slots InitSlots creates.
		/// </summary>
		public int weaponSlotIndex;
		/// <summary>
		/// Indexes instantSlots, not equipmentSlots. Its default of 0 matches the potion slot that
		/// InitSlots adds first.
		/// </summary>
		public int potionSlotIndex;

		[Header("Equipment Slot")]
		public List<Slot> equipmentSlots = new List<Slot>();
		public int toolSlotIndex = 1;
		public int armorSlotIndex = 2;
		public int shieldSlotIndex = 3;
		public int helmetSlotIndex = 4;
		public Slot weaponSlot { get { return equipmentSlots[weaponSlotIndex]; } }
		public Slot toolSlot { get { return equipmentSlots[toolSlotIndex]; } }

		public Slot armorSlot { get { return equipmentSlots[armorSlotIndex]; } }
		public Slot shieldSlot { get { return equipmentSlots[shieldSlotIndex]; } }
		public Slot helmetSlot { get { return equipmentSlots[helmetSlotIndex]; } }

		[Header("Material Slot")]
		public List<Slot> materialSlots = new List<Slot>();

		[Header("Instant Slot")]
		public List<Slot> instantSlots = new List<Slot>();
		/// <summary>
		/// Matches the bomb slot that InitSlots adds second, at position 1.
		/// </summary>
		public int bombSlotIndex = 1;
		public Slot potionSlot { get { return instantSlots[potionSlotIndex]; } }
		public Slot bombSlot { get { return instantSlots[bombSlotIndex]; } }

		[Header("Range UI")]
		public Transform attackGridWrapper;
		public GameObject attackGridPrefab;

		void Update()
		{
			// Because of the else-if, only one of the two keys is handled in a frame, with Q
			// checked first.
			if (Input.GetKeyDown(KeyCode.Q))
			{
				UseItemInSlot(SlotType.InstantSlot, potionSlotIndex, false);
			}
			else if (Input.GetKeyDown(KeyCode.W))
			{
				UseItemInSlot(SlotType.InstantSlot, bombSlotIndex, false);
			}
		}

		public void SpawnPlayer(MapNode grid, CharacterModel characterData)
		{
			Debug.Log("PM.SpawnPlayer(" + characterData.characterId + ")");
			// Spawning needs two checks on the map held by pm.mm: a terrain value below
			// TileType.land, and an object cell that is empty, standable or already marked as the
			// player.
			bool isMovable = pm.mm.map.terrain[grid.x, grid.y] < (int)TileType.land;
			bool isWalkableObj = pm.mm.map.objects[grid.x, grid.y] == (int)MapObjectType.empty || pm.mm.map.objects[grid.x, grid.y] == (int)MapObjectType.standable || pm.mm.map.objects[grid.x, grid.y] == (int)MapObjectType.player;

			if (isMovable && isWalkableObj)
			{
				Vector3 spawnPos = pm.mm.GetPositionFromMapNode(grid);
				GameObject playerPrefab = RepositoryManager.Instance.fieldCharacterDictionary[characterData.characterId];
				GameObject playerInstance = Instantiate(playerPrefab, spawnPos, Quaternion.identity);
				player = playerInstance.GetComponent<Player>();

				player.Init(grid, Direction.Up, characterData);

				// Marks the cell as occupied by the player, so the object check above still passes
				// if the player is spawned on the same cell again.
				pm.mm.map.SetObjectData(grid, MapObjectType.player);
				pm.cc.SetTarget(player.transform);
			}
			else
			{
				Debug.Log("it is not possible to spawn player here(" + grid.x + "," + grid.y + ")");
			}

			// Runs even when spawning failed, so the slot lists are rebuilt either way. In that
			// case player stays unassigned or keeps its previous value.
			InitSlots();
		}

		public void SetWeaponOrToolToPlayer(ItemModel _equipment)
		{
			// Reads the slots, which AddItemToSlot has already filled by the time GiveItemToPlayer
			// calls this. A non-empty weapon or tool slot sets the equipped animation before the
			// new model is chosen.
			if (weaponSlot.itemType != ItemType.none || toolSlot.itemType != ItemType.none)
			{
				player.animator.SetBool("isEquipped", true);
			}

			GameObject equipmentPrefab = null;

			if (_equipment.itemType == ItemType.weapon)
			{
				WeaponModel weaponData = (WeaponModel)_equipment;

				if (weaponData.weaponType == WeaponType.fist)
				{
					// A fist returns before anything is cleared, so the hands keep their current
					// model and the visual flags stay unchanged. An empty hand tool does the same.
					return;
				}
				equipmentPrefab = RepositoryManager.Instance.equipWeaponDictionary[_equipment.itemId];
			}
			else if (_equipment.itemType == ItemType.tool)
			{
				ToolModel toolData = (ToolModel)_equipment;

				if (toolData.toolType == ToolType.hand)
				{
					return;
				}
				equipmentPrefab = RepositoryManager.Instance.equipToolDictionary[_equipment.itemId];
			}

			// Removes the old hand models before the new ones are added. Because Unity's Destroy
			// takes effect at the end of the frame, the old and new children exist side by side
			// until then.
			ClearWeaponOrToolFromPlayer();
			if (equipmentPrefab != null)
			{
				
				// One copy of the prefab is placed on every hand transform of the character.
				for (int i = 0; i < player.hand.Length; i++)
				{
					Vector3 weaponPos = player.hand[i].position;
					Quaternion weaponRot = player.hand[i].rotation;
					GameObject equipment = Instantiate(equipmentPrefab, weaponPos, weaponRot);
					equipment.transform.SetParent(player.hand[i]);
				}
			}

			// The prefab is null only when the item is neither a weapon nor a tool.
			if (equipmentPrefab == null)
			{
				player.animator.SetBool("isEquipped", false);
			}
			// Only one of the two flags ends up true, recording whether the hands show the weapon
			// or the tool. PutDownItemFromSlot relies on these flags to decide what to show after
			// a drop.
			player.isEquipWeaponVisual = player.isEquipToolVisual = false;

			if (_equipment.itemType == ItemType.weapon)
			{
				player.isEquipWeaponVisual = true;
			}
			else if (_equipment.itemType == ItemType.tool)
			{
				player.isEquipToolVisual = true;
			}
		}

		/// <summary>
		/// Replaces whatever is attached to the body transforms with one copy of the armor prefab
		/// each. A missing id makes the dictionary indexer throw before anything is cleared.
		/// </summary>
		public void SetArmorToPlayer(ItemModel _armor)
		{
			GameObject equipmentPrefab = RepositoryManager.Instance.equipArmorDictionary[_armor.itemId];

			ClearArmorFromPlayer();
			if (equipmentPrefab != null)
			{

				for (int i = 0; i < player.bodies.Length; i++)
				{
					Vector3 weaponPos = player.bodies[i].position;
					Quaternion weaponRot = player.bodies[i].rotation;

					GameObject equipment = Instantiate(equipmentPrefab, weaponPos, weaponRot);
					equipment.transform.SetParent(player.bodies[i]);
					// SetParent keeps the world transform by default. Resetting the local scale
					// makes the model take the bone's scale. The weapon path above skips this
					// step.
					equipment.transform.localScale = Vector3.one;
				}
			}
		}

		public void SetShieldToPlayer(ItemModel _shield)
		{
			GameObject equipmentPrefab = RepositoryManager.Instance.equipShieldDictionary[_shield.itemId];

			ClearShieldFromPlayer();
			if (equipmentPrefab != null)
			{
				for (int i = 0; i < player.lefthand.Length; i++)
				{
					Vector3 weaponPos = player.lefthand[i].position;
					Quaternion weaponRot = player.lefthand[i].rotation;
					GameObject equipment = Instantiate(equipmentPrefab, weaponPos, weaponRot);
					equipment.transform.SetParent(player.lefthand[i]);
					equipment.transform.localScale = Vector3.one;
				}
			}
		}

		public void SetHelmetToPlayer(ItemModel _helmet)
		{
			GameObject equipmentPrefab = RepositoryManager.Instance.equipHelmetDictionary[_helmet.itemId];

			// Passing false stops the default helmet from being put back just before the new
			// helmet is attached.
			ClearHelmetFromPlayer(false);
			if (equipmentPrefab != null)
			{
				for (int i = 0; i < player.heads.Length; i++)
				{
					Vector3 weaponPos = player.heads[i].position;
					Quaternion weaponRot = player.heads[i].rotation;
					GameObject equipment = Instantiate(equipmentPrefab, weaponPos, weaponRot);
					equipment.transform.SetParent(player.heads[i]);
					equipment.transform.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Uses the character's own default helmet Transform instead of a repository prefab.
		/// Nothing is attached when the character has none.
		/// </summary>
		public void SetDefaultHelmetToPlayer()
		{
			Transform equipmentPrefab = player.defaultHelmet;
			if (equipmentPrefab != null)
			{
				for (int i = 0; i < player.heads.Length; i++)
				{
					Vector3 weaponPos = player.heads[i].position;
					Quaternion weaponRot = player.heads[i].rotation;
					Transform equipment = Instantiate(equipmentPrefab, weaponPos, weaponRot);
					equipment.SetParent(player.heads[i]);
					equipment.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Destroys every child of every hand transform, not only models added by
		/// SetWeaponOrToolToPlayer.
		/// </summary>
		public void ClearWeaponOrToolFromPlayer()
		{
			for (int j = 0; j < player.hand.Length; j++)
			{
				foreach (Transform child in player.hand[j])
				{
					GameObject.Destroy(child.gameObject);
				}
			}
		}

		public void ClearArmorFromPlayer()
		{
			for (int j = 0; j < player.bodies.Length; j++)
			{
				foreach (Transform child in player.bodies[j])
				{
					GameObject.Destroy(child.gameObject);
				}
			}			
		}

		public void ClearShieldFromPlayer()
		{
			for (int j = 0; j < player.lefthand.Length; j++)
			{
				foreach (Transform child in player.lefthand[j])
				{
					GameObject.Destroy(child.gameObject);
				}
			}						
		}

		/// <summary>
		/// With true, the character's default helmet is attached again after the heads are emptied.
		/// PutDownItemFromSlot uses this when the helmet is dropped.
		/// </summary>
		public void ClearHelmetFromPlayer(bool wearDefaultHelmet)
		{
			for (int j = 0; j < player.heads.Length; j++)
			{
				foreach (Transform child in player.heads[j])
				{
					GameObject.Destroy(child.gameObject);
				}
			}

			if (wearDefaultHelmet)
			{
				SetDefaultHelmetToPlayer();
			}
		}


		/// <summary>
		/// Discards all slot contents and builds fresh slots. The instant slots start with their
		/// potion and bomb data already attached and a quantity of 0, so the Q and W keys do
		/// nothing until AddItemToSlot raises the quantity.
		/// </summary>
		public void InitSlots()
		{
			equipmentSlots.Clear();
			for (int i = 0; i < 5; i++)
			{
				equipmentSlots.Add(new Slot(i, true, ItemType.none, "", "", "", 0, 0));
			}
			materialSlots.Clear();
			for (int i = 0; i < 8; i++)
			{
				materialSlots.Add(new Slot(i, true, ItemType.none, "", "", "", 0, 0));
			}

			instantSlots.Clear();

			Slot potionInstantSlot = new Slot(0, true, ItemType.potion, "potion_hp", "HP Potion", "", 0, 0);
			potionInstantSlot.itemData = RepositoryManager.Instance.potionDictionary["potion_hp"];
			instantSlots.Add(potionInstantSlot);

			Slot bombInstantSlot = new Slot(1, true, ItemType.bomb, "bomb", "Bomb", "", 0, 0);
			bombInstantSlot.itemData = RepositoryManager.Instance.bombDictionary["bomb"];
			instantSlots.Add(bombInstantSlot);

			// Enables the equipment and material slots in both the data and the UI. The instant
			// slots are left as constructed.
			OpenSlots();
		}

		public void OpenSlots()
		{
			for (int i = 0; i < equipmentSlots.Count; i++)
			{
				equipmentSlots[i].isEnabled = true;
				// Relies on pm.pum.equipSlots having at least as many entries as equipmentSlots,
				// since the same index is used for both.
				pm.pum.SetSlotEnable(pm.pum.equipSlots, i, true);
			}

			for (int i = 0; i < materialSlots.Count; i++)
			{
				materialSlots[i].isEnabled = true;
				pm.pum.SetSlotEnable(pm.pum.materialSlots, i, true);
			}
		}


		/// <summary>
		/// Equipment, potion and bomb types map to fixed indices whether or not those slots are
		/// filled, so a new item overwrites the old one or adds to its quantity. Materials first
		/// look for a slot that already holds the same id, so they stack, and then for the first
		/// empty slot. Scrolls and every other type get -1, as does a material when all eight slots
		/// hold other ids.
		/// </summary>
		public int GetFirstAvailableSlotIndex(ItemType itemType, string itemId)
		{
			if (itemType == ItemType.weapon)
			{
				return weaponSlotIndex;
			}
			else if (itemType == ItemType.tool)
			{
				return toolSlotIndex;
			}
			else if (itemType == ItemType.armor)
			{
				return armorSlotIndex;
			}
			else if (itemType == ItemType.shield)
			{
				return shieldSlotIndex;
			}
			else if (itemType == ItemType.helmet)
			{
				return helmetSlotIndex;
			}
			else if (itemType == ItemType.potion)
			{
				return potionSlotIndex;
			}
			else if (itemType == ItemType.bomb)
			{
				return bombSlotIndex;
			}
			else if (itemType == ItemType.material)
			{
				for (int i = 0; i < materialSlots.Count; i++)
				{
					if (materialSlots[i].itemId == itemId)
					{
						return i;
					}
				}
				for (int i = 0; i < materialSlots.Count; i++)
				{
					if (materialSlots[i].itemType == ItemType.none)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public void AddItemToSlot(int slotIndex, ItemType itemType, string itemId, int durability, int quantity)
		{
			// Equipment slots are overwritten outright. The previous item's fields and data are
			// replaced without being dropped.
			if (itemType == ItemType.weapon || itemType == ItemType.tool || itemType == ItemType.armor || itemType == ItemType.shield || itemType == ItemType.helmet)
			{
				equipmentSlots[slotIndex].itemType = itemType;
				equipmentSlots[slotIndex].itemId = itemId;
				equipmentSlots[slotIndex].durability = durability;
				equipmentSlots[slotIndex].quantity = quantity;

				if (itemType == ItemType.weapon)
				{
					equipmentSlots[slotIndex].itemData = RepositoryManager.Instance.weaponDictionary[itemId];
					WeaponModel weaponData = (WeaponModel)equipmentSlots[slotIndex].itemData;
					// Builds the weapon's attack range before UpdateAttackGrid below draws it.
					weaponData.InitRange();
					if (weaponData.isReloadingType)
					{
						// A reloading weapon starts with a full magazine and a HUD sized to its
						// capacity. Any reload already running is stopped, so it cannot finish
						// against the new weapon.
						player.remainProjectile = weaponData.capacity;
						player.capacityHUD.SetCapacityHUDActive(true);
						player.capacityHUD.Init(weaponData.capacity);
						if (player.reloadingCoroutine != null)
						{
							StopCoroutine(player.reloadingCoroutine);
							player.isProjectileReloading = false;
						}
					}
					else
					{
						player.capacityHUD.SetCapacityHUDActive(false);
						if (player.reloadingCoroutine != null)
						{
							StopCoroutine(player.reloadingCoroutine);
							player.isProjectileReloading = false;
						}
					}
					UpdateAttackGrid();
				}
				else if (itemType == ItemType.tool)
				{
					equipmentSlots[slotIndex].itemData = RepositoryManager.Instance.toolDictionary[itemId];
				}
				else if (itemType == ItemType.armor)
				{
					equipmentSlots[slotIndex].itemData = RepositoryManager.Instance.armorDictionary[itemId];
				}
				else if (itemType == ItemType.shield)
				{
					equipmentSlots[slotIndex].itemData = RepositoryManager.Instance.shieldDictionary[itemId];
				}
				else if (itemType == ItemType.helmet)
				{
					equipmentSlots[slotIndex].itemData = RepositoryManager.Instance.helmetDictionary[itemId];
				}

				// Stats are fetched separately by id and written onto the item data.
				// RepairEquipment later reads their durability as the full value.
				equipmentSlots[slotIndex].itemData.stats = RepositoryManager.Instance.GetItemStats(itemId);

				pm.pum.equipSlots[slotIndex].SetItemImage(itemId);
				pm.pum.equipSlots[slotIndex].SetSlotComponent(itemType, durability, quantity);
			}
			else if (itemType == ItemType.potion)
			{
				// Instant slots only add to the quantity. The type and id set in InitSlots are
				// kept, and the incoming id is ignored.
				instantSlots[slotIndex].quantity += quantity;
				pm.pum.instantSlots[slotIndex].UpdateQuantityText(instantSlots[slotIndex]);
				pm.pum.instantSlots[slotIndex].animator.SetTrigger("update");
			}
			else if (itemType == ItemType.bomb)
			{
				instantSlots[slotIndex].quantity += quantity;
				pm.pum.instantSlots[slotIndex].UpdateQuantityText(instantSlots[slotIndex]);
				pm.pum.instantSlots[slotIndex].animator.SetTrigger("update");
			}
			else if (itemType == ItemType.material || itemType == ItemType.scroll)
			{
				// An occupied material slot adds to its quantity without comparing ids. The caller
				// must pass an index from GetFirstAvailableSlotIndex, which returns an occupied
				// slot only when the id matches.
				if (materialSlots[slotIndex].itemType != ItemType.none)
				{
					materialSlots[slotIndex].quantity += quantity;
					pm.pum.materialSlots[slotIndex].UpdateQuantityText(materialSlots[slotIndex]);
					pm.pum.materialSlots[slotIndex].animator.SetTrigger("update");
				}
				else
				{
					materialSlots[slotIndex].itemType = itemType;
					materialSlots[slotIndex].itemId = itemId;
					materialSlots[slotIndex].durability = durability;
					materialSlots[slotIndex].quantity = quantity;

					// Only materials get repository data. A scroll keeps whatever itemData the
					// slot already held.
					if (itemType == ItemType.material)
					{
						materialSlots[slotIndex].itemData = RepositoryManager.Instance.materialDictionary[itemId];
					}
					pm.pum.materialSlots[slotIndex].SetItemImage(itemId);
					pm.pum.materialSlots[slotIndex].SetSlotComponent(itemType, durability, quantity);
				}
			}
		}

		/// <summary>
		/// Equipment and material slots only open the info panel and remember the selection, and
		/// they do so only when the slot holds something. Instant slots are used immediately.
		/// </summary>
		public void SelectSlotUI(SlotType slotType, int slotIndex, bool force)
		{
			if (slotType == SlotType.EquipmentSlot)
			{
				if (equipmentSlots[slotIndex].itemType != ItemType.none)
				{
					pm.pum.lastSelectSlotType = slotType;
					pm.pum.lastSelectSlotIndex = slotIndex;
					pm.pum.UpdateInfoPanel(equipmentSlots[slotIndex].itemData, slotIndex);
				}
			}
			else if (slotType == SlotType.MaterialSlot)
			{
				if (materialSlots[slotIndex].itemType != ItemType.none)
				{
					pm.pum.lastSelectSlotType = slotType;
					pm.pum.lastSelectSlotIndex = slotIndex;
					pm.pum.UpdateInfoPanel(materialSlots[slotIndex].itemData, slotIndex);
				}
			}
			else if (slotType == SlotType.InstantSlot)
			{
				UseItemInSlot(slotType, slotIndex, false);
			}
		}

		public void PutDownItemFromSlot(SlotType slotType, int slotIndex, bool force)
		{
			List<Slot> currentSlots;
			List<SlotScript> currentSlotScripts;

			// Any slot type other than equipment is treated as a material slot.
			if (slotType == SlotType.EquipmentSlot)
			{
				currentSlots = equipmentSlots;
				currentSlotScripts = pm.pum.equipSlots;
			}
			else
			{
				currentSlots = materialSlots;
				currentSlotScripts = pm.pum.materialSlots;
			}

			if (currentSlots[slotIndex].itemType != ItemType.none)
			{
				SoundManager.Instance.Play("throwaway");

				ObjectProperty newItem = new ObjectProperty();
				newItem.objectId = currentSlots[slotIndex].itemId;
				newItem.objectType = MapObjectType.item;
				// The dropped item appears on the player's current map node and carries the slot's
				// durability and quantity.
				pm.om.SpawnObject(player.mapNode, MapObjectType.item, newItem, currentSlots[slotIndex].durability, currentSlots[slotIndex].quantity, false);

				currentSlots[slotIndex].itemType = ItemType.none;
				currentSlots[slotIndex].itemId = "";
				currentSlots[slotIndex].durability = 0;
				currentSlots[slotIndex].quantity = 0;
				currentSlots[slotIndex].itemData = new ItemModel(ItemType.none, "", "", "", 0, 0);
				// Dropping also releases the lock that ToggleSlotLock may have set.
				currentSlots[slotIndex].isLocked = false;

				currentSlotScripts[slotIndex].DisableItemComponents();

				pm.pum.SetInfoPanelActive(false);

				if (slotType == SlotType.EquipmentSlot)
				{
					if (slotIndex == weaponSlotIndex)
					{
						player.capacityHUD.SetCapacityHUDActive(false);
						if (player.reloadingCoroutine != null)
						{
							StopCoroutine(player.reloadingCoroutine);
							player.isProjectileReloading = false;
						}
					}

					// The hands change only when they were showing the item being dropped.
					// Example: dropping the weapon while isEquipWeaponVisual is true shows the
					// tool if one is held, and otherwise clears the hands. Dropping the weapon
					// while the tool is shown changes nothing visible.
					if (slotIndex == weaponSlotIndex && player.isEquipWeaponVisual)
					{
						if (equipmentSlots[toolSlotIndex].itemType != ItemType.none)
						{
							SetWeaponOrToolToPlayer(equipmentSlots[toolSlotIndex].itemData);
						}
						else
						{
							ClearWeaponOrToolFromPlayer();
							player.animator.SetBool("isEquipped", false);
						}
					}
					else if (slotIndex == toolSlotIndex && player.isEquipToolVisual)
					{
						if (equipmentSlots[weaponSlotIndex].itemType != ItemType.none)
						{
							SetWeaponOrToolToPlayer(equipmentSlots[weaponSlotIndex].itemData);
						}
						else
						{
							ClearWeaponOrToolFromPlayer();
							player.animator.SetBool("isEquipped", false);
						}
					}
					else if (slotIndex == armorSlotIndex)
					{
						ClearArmorFromPlayer();
					}
					else if (slotIndex == shieldSlotIndex)
					{
						ClearShieldFromPlayer();
					}
					else if (slotIndex == helmetSlotIndex)
					{
						Debug.Log("here");
						ClearHelmetFromPlayer(true);
					}

					// Health is clamped to buffedHp after the equipment changes. Example: health 6
					// with buffedHp now 5 becomes 5.
					player.health = Mathf.Clamp(player.health, 0, player.buffedHp);
					pm.pum.UpdateHealthUI();
				}

				// The grid is redrawn after the weapon slot is emptied, using player.weapon.range.
				if (slotType == SlotType.EquipmentSlot && slotIndex == weaponSlotIndex)
				{
					UpdateAttackGrid();
				}
			}
			else
			{
				Debug.Log("no item to empty");
			}
		}

		/// <summary>
		/// Only equipment slots can be locked. The UI gets the new state without the slot index.
		/// </summary>
		public void ToggleSlotLock(SlotType slotType, int slotIndex)
		{
			if (slotType == SlotType.EquipmentSlot)
			{
				List<Slot> currentSlots = equipmentSlots;
				currentSlots[slotIndex].isLocked = !currentSlots[slotIndex].isLocked;
				pm.pum.SetSlotLockState(currentSlots[slotIndex].isLocked);
			}
		}

		public void UseItemInSlot(SlotType slotType, int slotIndex, bool force)
		{
			if (slotType == SlotType.EquipmentSlot)
			{

			}
			else if (slotType == SlotType.MaterialSlot)
			{
				
			}
			else if (slotType == SlotType.InstantSlot)
			{
				// Only instant slots do anything here. A quantity of 0 makes the call a no-op, so
				// the quantity never goes below zero.
				if (instantSlots[slotIndex].quantity > 0)
				{
					// consume potion
					if (instantSlots[slotIndex].itemType == ItemType.potion)
					{
						SoundManager.Instance.Play("eat_potion");
						PotionModel potionData = (PotionModel)instantSlots[slotIndex].itemData;

						player.health += potionData.value;
						// Healing cannot go past buffedHp. Example: health 3 plus a potion value
						// of 2 with buffedHp 4 gives 5, which is clamped to 4.
						player.health = Mathf.Clamp(player.health, 0, player.buffedHp);
						pm.pum.UpdateHealthUI();

						instantSlots[slotIndex].quantity -= 1;
						pm.pum.UpdateInstantSlotQuantity(instantSlots[slotIndex]);
					}
					else if (instantSlots[slotIndex].itemType == ItemType.bomb)
					{
						SoundManager.Instance.Play("bomb_down");
						SoundManager.Instance.Play("wick");
	
						player.InstallBomb();
						instantSlots[slotIndex].quantity -= 1;
						pm.pum.UpdateInstantSlotQuantity(instantSlots[slotIndex]);
					}
				}
			}
		}


		/// <summary>
		/// Empties an equipment slot in data and UI without spawning a drop. Unlike
		/// PutDownItemFromSlot, it leaves the attached models, the lock and the attack grid as they
		/// are.
		/// </summary>
		public void BreakItemInSlot(int slotIndex)
		{
			equipmentSlots[slotIndex].itemType = ItemType.none;
			equipmentSlots[slotIndex].itemId = "";
			equipmentSlots[slotIndex].durability = 0;
			equipmentSlots[slotIndex].quantity = 0;
			equipmentSlots[slotIndex].itemData = new ItemModel(ItemType.none, "", "", "", 0, 0);

			pm.pum.equipSlots[slotIndex].DisableItemComponents();

			player.health = Mathf.Clamp(player.health, 0, player.buffedHp);
			pm.pum.UpdateHealthUI();
		}

		public void AddExpToPlayer(int value)
		{
			playerExp += value;
			// The level is derived from total experience, ten points per level, starting at 1.
			// Example: 25 exp gives 25 / 10 + 1 = 3. The UI is refreshed even when the level is
			// unchanged.
			int newLevel = (playerExp / 10) + 1;
			if (newLevel != playerLevel)
			{
				playerLevel = newLevel;
			}
			pm.pum.UpdateExpUI(playerExp, playerLevel);
		}

		public void AddCoin(int value)
		{
			// The balance is held by ScoreManager. Only the total it returns is shown here.
			int total = ScoreManager.Instance.AddCoinToBalance(value);
			pm.pum.UpdateCoinUI(total);
		}

		public void SetAttackGridActive(bool value)
		{
			attackGridWrapper.gameObject.SetActive(value);
		}

		/// <summary>
		/// Moves the grid onto the node and turns it about Y in 90-degree steps, clockwise from Up:
		/// Right 90, Down 180, Left 270.
		/// </summary>
		public void SetAttackGridPosition(MapNode mapNode, Direction direction)
		{
			attackGridWrapper.position = pm.mm.GetPositionFromMapNode(mapNode);

			Quaternion newRot = Quaternion.identity;
			if (direction == Direction.Up)
				newRot = Quaternion.Euler(0, 0, 0);
			else if (direction == Direction.Right)
				newRot = Quaternion.Euler(0, 90, 0);
			else if (direction == Direction.Down)
				newRot = Quaternion.Euler(0, 180, 0);
			else if (direction == Direction.Left)
				newRot = Quaternion.Euler(0, 270, 0);

			attackGridWrapper.rotation = newRot;
		}

		public void UpdateAttackGrid()
		{
			// Faces the wrapper Up first so the tiles below are placed in an unrotated frame. The
			// final call then turns the wrapper, and its child tiles with it, to the player's
			// direction.
			SetAttackGridPosition(player.mapNode, Direction.Up);

			int childCount = attackGridWrapper.childCount;
			// Iterates backwards from the count taken beforehand. Unity's Destroy is deferred, so
			// the children stay in the hierarchy during the loop.
			for (int i = childCount - 1; i >= 0; i--)
				Destroy(attackGridWrapper.GetChild(i).gameObject);

			List<MapNode> range = player.weapon.range;
			for (int i = 0; i < range.Count; i++)
			{
				// Range y is negated onto z. Example: a range node (1, 2) puts a tile at offset
				// (1, 0, -2) from the wrapper before rotation.
				Vector3 tilePos = attackGridWrapper.position + new Vector3(range[i].x, 0.0f, -range[i].y);
				GameObject tile = Instantiate(attackGridPrefab, tilePos, Quaternion.identity);
				tile.transform.SetParent(attackGridWrapper);
			}

			SetAttackGridPosition(player.mapNode, player.direction);
		}

		/// <summary>
		/// Brings a dead player back with full buffedHp, clears the movement and attack states, and
		/// shows the revive effect parented to the character. The last steps supply missing gear
		/// and restore durability.
		/// </summary>
		public void ContinueGame()
		{
			SetAttackGridActive(true);

			Transform revive = Instantiate(reviveEffect, player.transform.position + new Vector3(0,0.5f, 0), Quaternion.identity);
			revive.SetParent(player.transform);

			player.health = player.buffedHp;
			player.dead = false;
			GameManager.Instance.isPlayerRevived = true;
			player.deathRing.gameObject.SetActive(true);

			player.isCharacterMoving = false;
			player.isPlayerAttacking = false;
			player.isCharacterRotating = false;
			isPlayerDead = false;
			pm.pum.UpdateHealthUI();

			player.animator.SetTrigger("revive");

			SoundManager.Instance.Play("revive");

			// Runs before RepairEquipment, so the repair pass also covers the items given here.
			GiveEquipmentToPlayerWithContinue();
			RepairEquipment();
		}

		public void GiveEquipmentToPlayerWithContinue()
		{
			// A tool is given first and a weapon second, each chosen by CraftManager for the stage
			// difficulty. When both are given, SetWeaponOrToolToPlayer runs for the weapon last,
			// so the hands show the weapon.
			if (equipmentSlots[toolSlotIndex].itemType == ItemType.none)
			{
				string craftId = CraftManager.Instance.GetCraftItemId(ItemType.tool, pm.currentStageData.difficulty);
				ItemModel craftItemData = RepositoryManager.Instance.toolDictionary[craftId];
				craftItemData.stats = RepositoryManager.Instance.GetItemStats(craftItemData.itemId);
				GiveItemToPlayer(craftItemData, craftItemData.stats.durability, 1);
			}
			if (equipmentSlots[weaponSlotIndex].itemType == ItemType.none)
			{
				string craftId = CraftManager.Instance.GetCraftItemId(ItemType.weapon, pm.currentStageData.difficulty);
				ItemModel craftItemData = RepositoryManager.Instance.weaponDictionary[craftId];
				craftItemData.stats = RepositoryManager.Instance.GetItemStats(craftItemData.itemId);
				GiveItemToPlayer(craftItemData, craftItemData.stats.durability, 1);
			}
		}


		/// <summary>
		/// Sets each filled equipment slot back to the durability in its item stats, which
		/// AddItemToSlot wrote. Empty slots are skipped.
		/// </summary>
		public void RepairEquipment()
		{
			for (int i = 0; i < equipmentSlots.Count; i++)
			{
				if (equipmentSlots[i].itemType != ItemType.none)
				{
					equipmentSlots[i].durability = equipmentSlots[i].itemData.stats.durability;
					pm.pum.UpdateSlotDurability(i);
				}
			}
		}

		/// <summary>
		/// Returns the quantity of the first slot holding the id, or 0 when none does. A second
		/// stack of the same id would not be counted.
		/// </summary>
		public int GetMaterialQuantity(string materialId)
		{
			for (int i = 0; i < materialSlots.Count; i++)
			{
				if (materialSlots[i].itemType != ItemType.none && materialSlots[i].itemId == materialId)
				{
					return materialSlots[i].quantity;
				}
			}
			return 0;
		}

		/// <summary>
		/// Each requirement must be met by a single slot. Quantities are not summed across slots,
		/// and repeated entries are checked on their own. An empty list returns true.
		/// </summary>
		public bool HasEnoughMaterial(List<MaterialSet> requireMaterial)
		{
			for (int i = 0; i < requireMaterial.Count; i++)
			{
				MaterialSet set = requireMaterial[i];
				bool isEnough = false;
				for (int j = 0; j < materialSlots.Count; j++)
				{
					if (materialSlots[j].itemType != ItemType.none && materialSlots[j].itemId == set.materialId && materialSlots[j].quantity >= set.quantity)
					{
						isEnough = true;
					}
				}

				if (!isEnough)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Finds slots by the same rule as HasEnoughMaterial, so call that first. A requirement
		/// with no matching slot is skipped silently instead of taking a partial amount.
		/// </summary>
		public void UseMaterial(List<MaterialSet> requireMaterial)
		{
			for (int i = 0; i < requireMaterial.Count; i++)
			{
				MaterialSet set = requireMaterial[i];
				int materialSlotIndex;
				for (materialSlotIndex = 0; materialSlotIndex < materialSlots.Count; materialSlotIndex++)
				{
					if (materialSlots[materialSlotIndex].itemType != ItemType.none && materialSlots[materialSlotIndex].itemId == set.materialId && materialSlots[materialSlotIndex].quantity >= set.quantity)
					{
						break;
					}
				}
				if (materialSlotIndex >= materialSlots.Count)
				{
					continue;
				}
				materialSlots[materialSlotIndex].quantity -= set.quantity;
				// A slot drained to exactly zero is emptied in both data and UI, which frees it
				// for GetFirstAvailableSlotIndex.
				if (materialSlots[materialSlotIndex].quantity == 0)
				{
					materialSlots[materialSlotIndex].itemType = ItemType.none;
					materialSlots[materialSlotIndex].itemId = "";
					materialSlots[materialSlotIndex].durability = 0;
					materialSlots[materialSlotIndex].quantity = 0;
					materialSlots[materialSlotIndex].itemData = new ItemModel(ItemType.none, "", "", "", 0, 0);
					pm.pum.materialSlots[materialSlotIndex].DisableItemComponents();
				}
				pm.pum.materialSlots[materialSlotIndex].UpdateQuantityText(materialSlots[materialSlotIndex]);
			}
		}


		/// <summary>
		/// Returns true when the item was taken, in a slot or as an instant effect. It returns
		/// false for unhandled types and when no slot index is available.
		/// </summary>
		public bool GiveItemToPlayer(ItemModel itemData, int durability, int quantity)
		{
			bool isGiving = false;

			if (itemData.itemType == ItemType.weapon || itemData.itemType == ItemType.tool || itemData.itemType == ItemType.armor || itemData.itemType == ItemType.shield || itemData.itemType == ItemType.helmet)
			{
				int slotIndex = GetFirstAvailableSlotIndex(itemData.itemType, itemData.itemId);
				// Equipment types always get a fixed index of 0 or more, so this branch places the
				// item whenever it is reached.
				if (slotIndex >= 0)
				{
					// The first pickup of an id records it as found in the repository and unlocks
					// it in the UI. Later pickups skip this.
					if (!RepositoryManager.Instance.GetPlayerItemFound(itemData.itemId))
					{
						RepositoryManager.Instance.SetPlayerItemFound(itemData.itemId, true);
						pm.pum.UnlockItem(itemData.itemId);
					}
						
					AddItemToSlot(slotIndex, itemData.itemType, itemData.itemId, durability, quantity);

					pm.pum.UpdateHealthUI();

					if (itemData.itemType == ItemType.weapon)
					{
						SetWeaponOrToolToPlayer(RepositoryManager.Instance.weaponDictionary[itemData.itemId]);
					}
					else if (itemData.itemType == ItemType.tool)
					{
						SetWeaponOrToolToPlayer(RepositoryManager.Instance.toolDictionary[itemData.itemId]);
					}
					else if (itemData.itemType == ItemType.armor)
					{
						SetArmorToPlayer(RepositoryManager.Instance.armorDictionary[itemData.itemId]);
					}
					else if (itemData.itemType == ItemType.shield)
					{
						SetShieldToPlayer(RepositoryManager.Instance.shieldDictionary[itemData.itemId]);
					}
					else if (itemData.itemType == ItemType.helmet)
					{
						SetHelmetToPlayer(RepositoryManager.Instance.helmetDictionary[itemData.itemId]);
					}

					isGiving = true;
				}
			}
			else
			{
				if (itemData.itemType == ItemType.heart)
				{
					// A heart raises both the starting and the current health by 2 with no clamp
					// to buffedHp.
					player.startingHealth += 2;
					player.health += 2;
					pm.pum.UpdateHealthUI();
					SoundManager.Instance.Play("heart");
					isGiving = true;
				}
				else if (itemData.itemType == ItemType.coin)
				{
					QuestManager.Instance.AddQuestValue("coin");
					AddCoin(itemData.value);
					pm.AddScore(itemData.value, ScoreType.coin);
					SoundManager.Instance.Play("coin");
					isGiving = true;
				}
				else if (itemData.itemType == ItemType.potion)
				{
					int slotIndex = GetFirstAvailableSlotIndex(itemData.itemType, itemData.itemId);
					if (slotIndex >= 0)
					{
						AddItemToSlot(slotIndex, itemData.itemType, itemData.itemId, durability, quantity);
						isGiving = true;
						SoundManager.Instance.Play("pickup");
					}
				}
				else if (itemData.itemType == ItemType.bomb)
				{
					int slotIndex = GetFirstAvailableSlotIndex(itemData.itemType, itemData.itemId);
					if (slotIndex >= 0)
					{
						AddItemToSlot(slotIndex, itemData.itemType, itemData.itemId, durability, quantity);
						isGiving = true;
						SoundManager.Instance.Play("pickup");
					}
				}
				else if (itemData.itemType == ItemType.material || itemData.itemType == ItemType.scroll)
				{
					// Scrolls get -1 from GetFirstAvailableSlotIndex, so in this method only
					// materials are ever added here.
					int slotIndex = GetFirstAvailableSlotIndex(itemData.itemType, itemData.itemId);

					if (slotIndex >= 0)
					{
						AddItemToSlot(slotIndex, itemData.itemType, itemData.itemId, durability, quantity);
						isGiving = true;
						SoundManager.Instance.Play("pickup");
					}
				}
			}
			return isGiving;
		}
	}
}
