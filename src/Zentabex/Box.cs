/*
 * A breakable box that drops its contents when destroyed. Damage from "Player" or "Bomb" breaks it
 * only if a single hit is at least its current health, and weaker hits leave health unchanged. A
 * break sets health to zero and Die sets dead. The next Update then runs DestroyBox, which spawns
 * the contents item, clears the box's dictionary entry, marks its map node empty and refreshes
 * grid values before destroying the object. Player breaks also count toward the box quest target.
 */
using UnityEngine;
using SYNONEX;

namespace Zentabex
{
    public class Box : FieldThing, IDamageable
    {
        public string contents;
        public int startingHealth;
        public int health;


        public bool dead;
        public HealthHUD healthHUD;
        public Vector3 hudOffset;

        public ParticleSystem deathEffect;


        private void Update()
        {
            if (dead)
            {
                DestroyBox();
            }
        }

        /// <summary>
        /// Sets grid position and facing through the base Init, then restores full health and
        /// stores the item ID to drop; null or empty contents drops nothing.
        /// </summary>
        public void Init(MapNode _grid, Direction _direction, string _contents)
        {
            Init(_grid, _direction);
            health = startingHealth;
            this.contents = _contents;
        }

        //================================== 뎀지 =======================================================

        public virtual void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            // Any other source string is ignored, and from must not be null because Equals is
            // called on it. Example: with health 10, a hit of 6 leaves health at 10 and makes the
            // player speak, while a hit of 12 sets health to 0 and breaks the box.
            if (from.Equals("Player"))
            {
                // The HUD is created on the first player hit and shows the health as it was before
                // this hit.
                if (healthHUD == null && dead == false)
                {
                    healthHUD = pm.pum.MakeHealthHUD(gameObject.transform, startingHealth, hudOffset);
                }
                healthHUD.UpdateHealthUI(health, startingHealth);

                if (damage >= health)
                {
                    pm.pum.MakeCanvasMessageHud(gameObject.transform, damage.ToString(), Color.red, Vector3.zero);

                    health = 0;
                    DeathEffect(_direction);

                    SoundManager.Instance.Play("box_break");
                }
                else
                {
                    pm.prm.player.Speak(string.Empty, LanguageManager.Instance.GetTranslate("sc_box_msg1"));

                    SoundManager.Instance.Play("box_notbreak");
                }

                // dead
                if (health <= 0 && dead == false)
                {
                    // The dead check keeps Die, and with it the quest count, from running twice.
                    Die(from);
                }
            }
            else if (from.Equals("Bomb"))
            {
                // Bomb hits use the same one-hit threshold, but a hit that is too weak shows no
                // HUD and no message.
                if (damage >= health)
                {
                    pm.pum.MakeCanvasMessageHud(gameObject.transform, damage.ToString(), Color.red, Vector3.zero);

                    health = 0;
                    DeathEffect(_direction);
                    SoundManager.Instance.Play("box_break");
                }

                // dead
                if (health <= 0 && dead == false)
                {
                    Die(from);
                }
            }
        }

        public void DeathEffect(Direction _direction)
        {
            if (deathEffect != null)
            {
                Quaternion effectRotation = Quaternion.identity;
                // Uses 0, 90, 180 and 270 degrees about Y for Up, Right, Down and Left, the same
                // angles as FieldThing.SetDirection; any other value keeps the identity rotation.
                if (_direction == Direction.Up)
                {
                    effectRotation = Quaternion.Euler(0f, 0f, 0f);
                }
                else if (_direction == Direction.Right)
                {
                    effectRotation = Quaternion.Euler(0f, 90f, 0f);
                }
                else if (_direction == Direction.Down)
                {
                    effectRotation = Quaternion.Euler(0f, 180f, 0f);
                }
                else if (_direction == Direction.Left)
                {
                    effectRotation = Quaternion.Euler(0f, 270f, 0f);
                }

                // The effect spawns half a unit above the box's position.
                Instantiate(deathEffect, transform.position + new Vector3(0f, 0.5f, 0f), effectRotation);
            }
        }

        protected void Die(string from)
        {
            if (healthHUD != null)
            { 
                healthHUD.DestroyHealthHUD();
            }

            dead = true;

            // Only deaths caused by the player count toward the box quest target; bomb deaths do
            // not.
            if (from.Equals("Player"))
            { 
                QuestManager.Instance.AddQuestValue(TargetType.box.ToString());
            }
        }

        /// <summary>
        /// Runs from the next Update after dead is set.
        /// </summary>
        private void DestroyBox()
        {
            //Contents 표시
            if (contents != null && contents.Equals(string.Empty) == false)
            {
                ObjectProperty objectProperty = new ObjectProperty();
                objectProperty.objectId = contents;
                pm.om.SpawnObject(mapNode, MapObjectType.item, objectProperty, -1, 1, false);
            }

            //data Empty Setting
            pm.om.RemoveObjectInDic(mapNode, gameObject.GetInstanceID());

            //graph data
            pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
            pm.mm.map.UpdateGridValues(mapNode);
            Destroy(gameObject);
        }
    }
}
