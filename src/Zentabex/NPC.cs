/*
 * Grid-map character that talks, repairs gear for coins or hands out a potion, depending on
 * npcType. Start always builds a message HUD showing the translation of "sc_" plus npcId, and
 * Interaction writes into that HUD, so Interaction relies on Start having run. Talker and Elderman
 * show npcMessage on the first interaction and npcMessage2 after that, tracked by isInteracted.
 * The blacksmith repairs everything it can each time the player pays. FaceToPlayer turns the body
 * toward the player with a timed rotation coroutine, and damage only lowers health and sets dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SYNONEX;

namespace Zentabex
{
	public class NPC : FieldThing, IDamageable
	{
		public string npcName;
		public string npcId;
		public string npcMessage;
		public string npcMessage2;
		public int startingHealth;
		public int health;
		public bool dead;
		public NPCType npcType;
		public MessageHUD messageHUD;
		public Vector3 hudOffset;
		public bool isInteracted;
		public float rotationDuration = 0.2f;

		void Start ()
		{
			if (npcType == NPCType.Talker) {
				messageHUD = pm.pum.MakeMessageHUD (gameObject.transform, string.Empty, LanguageManager.Instance.GetTranslate("sc_" + npcId), hudOffset, false);
			} else {
				messageHUD = pm.pum.MakeMessageHUD (gameObject.transform, string.Empty, LanguageManager.Instance.GetTranslate("sc_" + npcId), hudOffset, false);
			}
		}

		public virtual void TakeDamage (int damage, Direction _direction, bool isKnockBack, string from)
		{
			health -= damage;

			// The dead flag makes Die run once, even if health keeps dropping below 0.
			if (health <= 0 && dead != true) {
				Die ();
			}
		}

		protected void Die ()
		{
			dead = true;
		}

		public void FaceToPlayer (Direction playerDirection)
		{
			// The NPC takes the opposite of the player's facing, so a player facing Up turns it
			// Down; any other value leaves Up. The turn takes half of rotationDuration, 0.1 s with
			// the default 0.2.
			Direction _direction = Direction.Up;

			if (playerDirection == Direction.Up) {
				_direction = Direction.Down;
			} else if (playerDirection == Direction.Right) {
				_direction = Direction.Left;
			} else if (playerDirection == Direction.Down) {
				_direction = Direction.Up;
			} else if (playerDirection == Direction.Left) {
				_direction = Direction.Right;
			}

			RotateBody (_direction, rotationDuration * 0.5f);
		}

		public void RotateBody (Direction _direction, float duration)
		{
			StartCoroutine (RotateBodyCo (_direction, duration));
		}

		IEnumerator RotateBodyCo (Direction _direction, float duration)
		{
			// The direction changes at once, before the turn ends; the body is lerped from its
			// rotation at the time of the call toward the target yaw.
			direction = _direction;

			Quaternion currentRotation = body.transform.rotation;

			Quaternion newRotation = Quaternion.identity;

			if (direction == Direction.Up) {
				newRotation = Quaternion.Euler (0, 0, 0);
			} else if (direction == Direction.Right) {
				newRotation = Quaternion.Euler (0, 90, 0);
			} else if (direction == Direction.Down) {
				newRotation = Quaternion.Euler (0, 180, 0);
			} else if (direction == Direction.Left) {
				newRotation = Quaternion.Euler (0, 270, 0);
			}

			var time = 0f;

			// time grows by deltaTime / duration, so a 0.1 s turn spans about 0.1 s of frames. The
			// last step can push time past 1, and Quaternion.Lerp clamps that to the exact target.
			while (time <= 1f) {
				time += Time.deltaTime * (1f / duration);

				body.transform.rotation = Quaternion.Lerp (currentRotation, newRotation, time);

				yield return null;
			}
		}

		public void SpeakToPlayer ()
		{
			// Unlike Start, this uses the translated name as the title and the translated
			// npcMessage as the body.
			if (messageHUD == null) {
				messageHUD = pm.pum.MakeMessageHUD (gameObject.transform, LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate(npcMessage), hudOffset, false);
			} else {
				messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate(npcMessage));
			}
		}

		public void Interaction ()
		{
			// Only BlackSmith, Elderman and Talker respond; any other npcType does nothing here.
			if (npcType == NPCType.BlackSmith) {
				bool hasEquipment = false;
				float repairDurability = 0;

				for (int i = 0; i < pm.prm.equipmentSlots.Count; i++) {
					
					// Each slot that is not empty and is below its item's max durability adds 10 ×
					// (1 − current / max). A sword at 50/100 adds 5 and a shield at 75/100 adds
					// 2.5, for 7.5 in total.
					if (pm.prm.equipmentSlots [i].itemType != ItemType.none &&
						pm.prm.equipmentSlots [i].durability < pm.prm.equipmentSlots [i].itemData.stats.durability) {
						
						repairDurability += (10 - (10 * ((float)pm.prm.equipmentSlots [i].durability / pm.prm.equipmentSlots [i].itemData.stats.durability)));
						hasEquipment = true;
					}
				}

				// With nothing to repair, the smith shows msg1 and no coins change hands.
				if (hasEquipment == false) {
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate ("sc_alec_msg1"));

					return;
				}

				// The cast truncates, so 7.5 becomes 7. A small total such as 0.1, from one slot
				// at 99/100, truncates to 0 and is raised to 1.
				int cost = (int)repairDurability;

				if (cost == 0) {
					cost = 1;
				}

				// On success the coins are taken and the coin UI updated before RepairEquipment
				// runs. The cost is formatted into msg2, two sounds play and an achievement is
				// reported.
				if (ScoreManager.Instance.GetCoinBalance () >= cost) {
					ScoreManager.Instance.AddCoinToBalance (-cost);
					pm.pum.UpdateCoinUI (ScoreManager.Instance.GetCoinBalance ());

					pm.prm.RepairEquipment ();

					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), string.Format(LanguageManager.Instance.GetTranslate ("sc_alec_msg2"), cost.ToString ()));

					SoundManager.Instance.Play ("coin_use");
					SoundManager.Instance.Play ("fix");

					GPGSManager.Instance.Achievement ("ACHIEVEMENT_ID_PLACEHOLDER", 100f);
				} else {
					// When coins fall short, nothing is repaired: msg3 shows and the ad-and-coin
					// button is switched on, then handed to DisableAdAndCoinButton with 5.
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate ("sc_alec_msg3"));

					pm.pum.adAndCoinButton.gameObject.SetActive (true);
					pm.pum.DisableAdAndCoinButton (5);
				}
			} else if (npcType == NPCType.Elderman) {
				// isInteracted makes the potion a one-time gift; later visits only show
				// npcMessage2.
				if (isInteracted == false) {
					isInteracted = true;
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate (npcMessage));

					// The lookup throws if "potion_hp" is missing. The player gets one potion, and
					// a floating "+1" label with the translated item id appears at the NPC.
					ItemModel itemModel = RepositoryManager.Instance.potionDictionary ["potion_hp"];
					pm.prm.GiveItemToPlayer (itemModel, 0, 1);

					pm.pum.MakeCanvasMessageHud (gameObject.transform, "+" + 1 + " " + LanguageManager.Instance.GetTranslate (itemModel.itemId), Color.black, Vector3.zero);
				} else {
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate (npcMessage2));
				}
			} else if (npcType == NPCType.Talker) {
				if (isInteracted == false) {
					isInteracted = true;
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate (npcMessage));
				} else {
					messageHUD.UpdateMessageUI (LanguageManager.Instance.GetTranslate("sc_" + npcId), LanguageManager.Instance.GetTranslate (npcMessage2));
				}
			}
		}
	}
}
