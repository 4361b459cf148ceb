/*
 * A mineable rock that breaks over several hits and drops ore. Awake caches the body renderers and
 * copies their materials, so DamageEffectCo can flash damagedMaterial for 0.05 seconds and then
 * restore the copies. TakeDamage subtracts each hit and shows the damage number and the health
 * HUD. On reaching zero, isFineMining decides whether the drop is contents or "ore_stone". Die
 * sets dead, and the next Update runs DestroyRock, which spawns the drop with its quantity, clears
 * map data and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYNONEX;

namespace Zentabex
{
    public class Rock : FieldThing, IDamageable
    {
        private Renderer[] bodyRenderer;
        /// <summary>
        /// Per-renderer copies of the starting materials, indexed like bodyRenderer, used to
        /// restore the look after a flash.
        /// </summary>
        private Material[] bodyMaterial;
        public Material damagedMaterial;
        public Material originalMaterial;

        public string contents;

        public int startingHealth;
        public int health;
        public int minDamage;

        public bool dead;
        public HealthHUD healthHUD;
        public Vector3 hudOffset;
        public Transform pivot;
        public Animator animator;
        public ParticleSystem deathEffect;
        /// <summary>
        /// Set only when the killing hit qualifies; it chooses contents over the plain stone drop.
        /// </summary>
        private bool isFineMining;

        private void Awake()
        {
            // body must be assigned before Awake and must have at least one Renderer, because the
            // first one is read directly.
            bodyRenderer = body.GetComponentsInChildren<Renderer>();
            originalMaterial = bodyRenderer[0].material;

            //inject new Material;
            bodyMaterial = new Material[bodyRenderer.Length];
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyMaterial[i] = new Material(bodyRenderer[i].material);
            }
        }

        void Update()
        {
            if (dead)
            {
                DestroyRock();
            }
        }

        public void Init(MapNode _grid, Direction _direction, int initialHealth)
        {
            Init(_grid, _direction);
            // Example: with startingHealth 10, an initialHealth of 4 sets health to 4 and builds a
            // HUD showing 4 of 10, while 0 or less keeps full health and no HUD.
            health = startingHealth;
            if (initialHealth > 0)
            {
                health = initialHealth;
                if (health != startingHealth && healthHUD == null)
                {
                    healthHUD = pm.pum.MakeHealthHUD(gameObject.transform, startingHealth, hudOffset);
                    healthHUD.UpdateHealthUI(health, startingHealth);
                }
            }

            // The base Init has already applied a direction, but _direction here still holds
            // Random, so a fresh direction is rolled and applied again.
            if (_direction == Direction.Random)
            {
                int randomValue = Random.Range(0, 4);
                if (randomValue == 0)
                {
                    _direction = Direction.Up;
                }
                else if (randomValue == 1)
                {
                    _direction = Direction.Right;
                }
                else if (randomValue == 2)
                {
                    _direction = Direction.Down;
                }
                else if (randomValue == 3)
                {
                    _direction = Direction.Left;
                }

                SetDirection(_direction);
            }
        }


        //================================== 뎀지 =======================================================

        public virtual void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            pm.pum.MakeCanvasMessageHud(gameObject.transform, damage.ToString(), Color.red, Vector3.zero);

            // Health can go below zero, and the HUD shows the value as it is.
            health -= damage;
            DamageEffect();

            if (healthHUD == null && dead == false)
            {
                healthHUD = pm.pum.MakeHealthHUD(gameObject.transform, startingHealth, hudOffset);
            }
            healthHUD.UpdateHealthUI(health, startingHealth);

            // dead
            if (health <= 0 && dead == false)
            {
                // The tool is read from the player whatever from says. Example: with minDamage 5,
                // a killing pickaxe hit of 7 drops contents, and a killing hit of 3 drops
                // "ore_stone".
                if (damage >= minDamage && pm.prm.player.tool.toolType == ToolType.pickaxe)
                {
                    isFineMining = true;
                }

                Die();
            }
        }

        public void DamageEffect()
        {
            StartCoroutine(DamageEffectCo());
            animator.SetTrigger("shrink");
        }

        /// <summary>
        /// Each hit starts its own coroutine, which swaps every renderer to the shared damaged
        /// material and puts back the cached copies after 0.05 seconds.
        /// </summary>
        IEnumerator DamageEffectCo()
        {
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyRenderer[i].material = damagedMaterial;
            }

            yield return new WaitForSeconds(0.05f);
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyRenderer[i].material = bodyMaterial[i];
            }
        }

        protected void Die()
        {
            //HealthHUD 제거
            healthHUD.DestroyHealthHUD();
            dead = true;

            QuestManager.Instance.AddQuestValue(TargetType.rock.ToString());
        }

        private void DestroyRock()
        {
            SoundManager.Instance.Play("pickaxe_success");
           
            if (deathEffect != null)
            {
                ParticleSystem deathEffect = Instantiate(this.deathEffect, transform.position + new Vector3(0f, 0.5f, 0f), Quaternion.identity);
                Destroy(deathEffect.gameObject, deathEffect.main.startLifetimeMultiplier * 2);
            }

            //Contents 표시
            if (contents != null && contents.Equals(string.Empty) == false)
            {
                ObjectProperty objectProperty = new ObjectProperty();
                if (isFineMining == true)
                {
                    objectProperty.objectId = contents;
                }
                else
                {
                    objectProperty.objectId = "ore_stone";
                }

                // Both contents and "ore_stone" must be keys in materialDictionary, because the
                // indexer throws on a missing key; the entry's quantity sets how many items spawn.
                MaterialModel materialModel = RepositoryManager.Instance.materialDictionary[objectProperty.objectId];
                pm.om.SpawnObject(mapNode, MapObjectType.item, objectProperty, -1, materialModel.quantity, false);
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
