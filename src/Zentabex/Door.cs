/*
 * Door on the grid map that covers its own tile and the tile to its right, and opens when hit or
 * used unless it is a gate. Init marks the x + 1 tile as blocked, and Start registers the door
 * object there too; opening turns off the collider and makes both tiles standable. Each hit
 * flashes every body renderer with damagedMaterial and counts health down from startingHealth,
 * with a health HUD made on the first hit. A gate only answers with a message and a sound.
 * Interaction and TakeDamage do nothing once isOpen is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYNONEX;

namespace Zentabex
{
	public class Door : FieldThing, IDamageable
	{
		Renderer[] bodyRenderer;
		Material[] bodyMaterial;
		public Material damagedMaterial;
		public Material originalMaterial;
		public string openSound = "door_open";
		public string closeSound = "door_close";
		public int startingHealth;
		public int health;
		public bool isOpen;
		public Animator animator;
		public Transform healthHUDPosition;
		public HealthHUD healthHUD;
		public MessageHUD messageHUD;
		public Vector3 hudOffset;
		public Collider collider;
		public bool isGate;

		void Awake ()
		{
			// A copy of each renderer's material is kept so the damage flash can restore every
			// renderer to its own look; body needs at least one child renderer or the [0] read
			// throws.
			bodyRenderer = body.GetComponentsInChildren<Renderer> ();
			originalMaterial = bodyRenderer [0].material;
			bodyMaterial = new Material[bodyRenderer.Length];

			for (int i = 0; i < bodyRenderer.Length; i++) {
				bodyMaterial [i] = new Material (bodyRenderer [i].material);
			}
		}

		public void Init (MapNode _grid, Direction _direction)
		{
			base.Init (_grid, _direction);

			// For example, a door at (4,7) also marks (5,7) as nonstandable and gives that tile an
			// empty ObjectProperty entry.
			MapNode gridObstacle = new MapNode (mapNode.x + 1, mapNode.y);
			pm.mm.map.SetObjectData (gridObstacle, MapObjectType.nonstandable);
			pm.mm.map.SetObjectPropertyToObjectPropertyDic (gridObstacle, new ObjectProperty ());

			// Health restarts at startingHealth on every Init.
			health = startingHealth;
		}

		void Start ()
		{
			// The same x + 1 node is rebuilt from mapNode, so mapNode must already hold the door's
			// tile when Start runs; the door object is then registered at that tile and its grid
			// values are refreshed.
			MapNode gridObstacle = new MapNode (mapNode.x + 1, mapNode.y);
			pm.om.AddObjectToDic (gridObstacle, gameObject);
			pm.mm.map.UpdateGridValues (gridObstacle);
		}
		public void Interaction()
		{
			Debug.Log ("Door.Interaction()");

			if (isOpen == false) {
				if (isGate == false) {
					if (isOpen == false) {
						OpenDoor ();
						SoundManager.Instance.Play (openSound);
					}
				} else {
					if (isGate && isOpen == false) {
						Speak (string.Empty, "defeat boss enemy to open the door");
						SoundManager.Instance.Play (closeSound);
					}
				}
			}
		}

		public virtual void TakeDamage (int damage, Direction _direction, bool isKnockBack, string from)
		{
			Debug.Log ("Door.TakeDamage()");
			Debug.Log("isOpen: " + isOpen);
			Debug.Log ("isGate: " + isGate);
			Debug.Log ("------------------");

			// Only a closed door reacts: a normal door takes the hit, while a gate only shows its
			// message.
			if (isOpen == false) {
				if (isGate == false) {
					DamageEffect ();

					health -= damage;

					// The health HUD is made on the first hit, anchored at healthHUDPosition, and
					// reused for later hits.
					if (healthHUD == null) {
						healthHUD = pm.pum.MakeHealthHUD (healthHUDPosition, startingHealth, hudOffset, false);
					}

					healthHUD.UpdateHealthUI (health, startingHealth);

					// With startingHealth 30 and hits of 10, the third hit brings health to 0; the
					// door opens and its HUD is destroyed.
					if (health <= 0 && isOpen == false) {
						OpenDoor ();
						healthHUD.DestroyHealthHUD ();
						SoundManager.Instance.Play (openSound);
					}
				} else if (isGate && isOpen == false) {
					Speak (string.Empty, "defeat boss enemy to open the door");
					SoundManager.Instance.Play (closeSound);
				}
			}
		}

		public void DamageEffect ()
		{
			StartCoroutine (DamageEffectCo ());
		}

		/// <summary>
		/// Swaps every renderer to damagedMaterial for 0.05 seconds, then restores each one from
		/// its Awake copy; each hit starts its own coroutine.
		/// </summary>
		IEnumerator DamageEffectCo ()
		{
			for (int i = 0; i < bodyRenderer.Length; i++) {
				bodyRenderer [i].material = damagedMaterial;
			}

			yield return new WaitForSeconds (0.05f);

			for (int i = 0; i < bodyRenderer.Length; i++) {
				bodyRenderer [i].material = bodyMaterial [i];
			}
		}

		protected void Die ()
		{
		}

		public void OpenDoor ()
		{
			// The tiles are freed in this same call, right after the open trigger is set, without
			// waiting for the animation.
			isOpen = true;
			animator.SetTrigger ("open");

			OnOpenAnimationComplete ();
		}

		public void OnOpenAnimationComplete ()
		{
			// Turns off the collider and clears thingType, then makes the door tile and the x + 1
			// tile standable, refreshing the grid values of each.
			collider.enabled = false;

			thingType = ThingType.none;
			pm.mm.map.SetObjectData (mapNode, MapObjectType.standable);
			pm.mm.map.UpdateGridValues (mapNode);

			MapNode gridObstacle = new MapNode (mapNode.x + 1, mapNode.y);
			pm.mm.map.SetObjectData (gridObstacle, MapObjectType.standable);
			pm.mm.map.UpdateGridValues (gridObstacle);
		}

		public void Speak (string title, string message)
		{
			// The message HUD is built over the door on first use; later calls only replace its
			// title and text.
			if (messageHUD == null) {
				messageHUD = pm.pum.MakeMessageHUD (gameObject.transform, title, message, hudOffset, false);
			} else {
				messageHUD.UpdateMessageUI (title, message);
			}
		}
	}
}
