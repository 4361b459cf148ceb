/*
 * A choppable tree that uses a randomly chosen model and falls when its health runs out. Init
 * picks the model, sets health and direction, and then caches the body's renderers and material
 * copies for the damage flash. A lethal hit records its direction, and Die sets dead, counts the
 * quest target and plays a fall animation turned to the tree's facing. The following LateUpdate
 * clears the tree from the object dictionary and map data and spawns its contents once.
 * DestroyTree, a separate public call, plays the sound and effect and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYNONEX;

namespace Zentabex
{

    public class Tree : FieldThing, IDamageable
    {
        private Renderer[] bodyRenderer;
        private Material[] bodyMaterial;
        public Material damagedMaterial;
        public Material originalMaterial;

        public string contents;

        public int startingHealth;
        public int health;
        public int minDamage;
        
        public bool dead;
        public Vector3 hudOffset;
        public HealthHUD healthHUD;

        public GameObject[] treeModels;
        public Transform pivot;
        public Animator animator;

        public ParticleSystem deathEffect;
        /// <summary>
        /// Makes the LateUpdate removal run once, since dead stays true until the object is
        /// destroyed.
        /// </summary>
        private bool isRemoveObjectProcessed;
        private Direction lastDamageDirection;

        private void Awake()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// LateUpdate runs after all Update calls of a frame, so a tree killed during an Update
        /// call is cleared from the map in that same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (dead && isRemoveObjectProcessed == false)
            {
                //removeObject

                isRemoveObjectProcessed = true;
                pm.om.RemoveObjectInDic(mapNode, gameObject.GetInstanceID());

                //graph data
                pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                pm.mm.map.UpdateGridValues(mapNode);

                //spawn contents and objs
                if (contents != null && contents.Equals(string.Empty) == false)
                {
                    ObjectProperty objectProperty = new ObjectProperty();
                    objectProperty.objectId = contents;
                    // contents must be a key in itemDictionary, because the indexer throws on a
                    // missing key; the entry's quantity sets the spawn count.
                    ItemModel itemModel = RepositoryManager.Instance.itemDictionary[contents];
                    pm.om.SpawnObject(mapNode, MapObjectType.item, objectProperty, -1, itemModel.quantity, false);
                }
            }
        }

        public void Init(MapNode _grid, Direction _direction, int initialHealth)
        {
            Init(_grid, _direction);

            // Integer Random.Range excludes the upper bound, so every model index can be picked;
            // treeModels needs at least one entry for the index used below.
            int treeModelType = Random.Range(0, treeModels.Length);

            // Model index 0 gets a fixed HUD height of 3.5, and other models keep the hudOffset
            // set on the component.
            if (treeModelType == 0)
            {
                hudOffset = new Vector3(0, 3.5f, 0);
            }

            // Example: with startingHealth 20, an initialHealth of 8 sets health to 8 and builds a
            // HUD at once showing 8 of 20, while 0 or less keeps full health.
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

            // The model is created at the tree's position with no rotation and parented to pivot;
            // SetParent keeps its world pose by default.
            GameObject treeModel = Instantiate(treeModels[treeModelType], gameObject.transform.position, Quaternion.identity);
            treeModel.transform.SetParent(this.pivot);

            // The base Init resolved Random through FieldThing.SetDirection without changing
            // _direction here, so Random is rolled again and applied through this class's
            // SetDirection.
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

            // Renderers are gathered after the model is added, so any renderers it places under
            // body are included; body needs at least one renderer.
            bodyRenderer = body.GetComponentsInChildren<Renderer>();
            originalMaterial = bodyRenderer[0].material;

            //inject new Material;
            bodyMaterial = new Material[bodyRenderer.Length];
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyMaterial[i] = new Material(bodyRenderer[i].material);
            }
        }

        //================================== 뎀지 =======================================================

        public virtual void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            pm.pum.MakeCanvasMessageHud(gameObject.transform, damage.ToString(), Color.red, Vector3.zero);

            health -= damage;
            DamageEffect();

            // dead
            if (health <= 0 && dead == false)
            {
                // Recorded before Die, because Die passes it straight to FallTree.
                lastDamageDirection = _direction;
                Die();
            }

            // A tree killed by its first hit never gets a HUD, because Die has already set dead.
            if (healthHUD == null && dead == false)
            {
                healthHUD = pm.pum.MakeHealthHUD(gameObject.transform, startingHealth, hudOffset);
            }

            if (healthHUD != null)
            {
                healthHUD.UpdateHealthUI(health, startingHealth);
            }
        }

        public void DamageEffect()
        {
            StartCoroutine(DamageEffectCo());
            animator.SetTrigger("shake");
        }

        /// <summary>
        /// All renderers use the shared damaged material for 0.05 seconds and then get their cached
        /// copies back.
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

        public void FallTree(Direction _lastDamageDirection)
        {
            // The fall direction is the hit direction taken relative to the tree's facing.
            // Counting Up, Right, Down and Left as 0 to 3, it equals (hit − facing) mod 4.
            // Example: facing Right (1) with a hit from Down (2) gives 1, Right, so fall_right
            // plays. Any value outside the four directions leaves the fall direction as Up.
            Direction fallDirection = Direction.Up;

            if (direction == Direction.Up)
            {
                if (_lastDamageDirection == Direction.Up)
                {
                    fallDirection = Direction.Up;
                }
                else if (_lastDamageDirection == Direction.Right)
                {
                    fallDirection = Direction.Right;
                }
                else if (_lastDamageDirection == Direction.Down)
                {
                    fallDirection = Direction.Down;
                }
                else if (_lastDamageDirection == Direction.Left)
                {
                    fallDirection = Direction.Left;
                }
            }
            else if (direction == Direction.Right)
            {
                if (_lastDamageDirection == Direction.Up)
                {
                    fallDirection = Direction.Left;
                }
                else if (_lastDamageDirection == Direction.Right)
                {
                    fallDirection = Direction.Up;
                }
                else if (_lastDamageDirection == Direction.Down)
                {
                    fallDirection = Direction.Right;
                }
                else if (_lastDamageDirection == Direction.Left)
                {
                    fallDirection = Direction.Down;
                }
            }
            else if (direction == Direction.Down)
            {
                if (_lastDamageDirection == Direction.Up)
                {
                    fallDirection = Direction.Down;
                }
                else if (_lastDamageDirection == Direction.Right)
                {
                    fallDirection = Direction.Left;
                }
                else if (_lastDamageDirection == Direction.Down)
                {
                    fallDirection = Direction.Up;
                }
                else if (_lastDamageDirection == Direction.Left)
                {
                    fallDirection = Direction.Right;
                }
            }
            else if (direction == Direction.Left)
            {
                if (_lastDamageDirection == Direction.Up)
                {
                    fallDirection = Direction.Right;
                }
                else if (_lastDamageDirection == Direction.Right)
                {
                    fallDirection = Direction.Down;
                }
                else if (_lastDamageDirection == Direction.Down)
                {
                    fallDirection = Direction.Left;
                }
                else if (_lastDamageDirection == Direction.Left)
                {
                    fallDirection = Direction.Up;
                }
            }

            if (fallDirection == Direction.Up)
            {
                animator.SetTrigger("fall_up");
            }
            else if (fallDirection == Direction.Right)
            {
                animator.SetTrigger("fall_right");
            }
            else if (fallDirection == Direction.Down)
            {
                animator.SetTrigger("fall_down");
            }
            else if (fallDirection == Direction.Left)
            {
                animator.SetTrigger("fall_left");
            }

            SoundManager.Instance.Play("tree_fall");
        }

        protected void Die()
        {
            //HealthHUD 제거
            if (healthHUD != null)
            {
                healthHUD.DestroyHealthHUD();
            }

            // Setting dead hands removal to the next LateUpdate and stops TakeDamage from calling
            // Die again.
            dead = true;

            QuestManager.Instance.AddQuestValue(TargetType.tree.ToString());
            FallTree(lastDamageDirection);
        }

        /// <summary>
        /// Hides FieldThing.SetDirection rather than overriding it, so calls through a FieldThing
        /// reference, including the base Init, run the base version. Unlike the base version, it
        /// does not resolve Random and needs body to be set.
        /// </summary>
        public void SetDirection(Direction _direction)
        {
            Quaternion bodyRotation = Quaternion.identity;

            if (_direction == Direction.Up)
            {
                bodyRotation = Quaternion.Euler(0f, 0f, 0f);
            }
            else if (_direction == Direction.Right)
            {
                bodyRotation = Quaternion.Euler(0f, 90f, 0f);
            }
            else if (_direction == Direction.Down)
            {
                bodyRotation = Quaternion.Euler(0f, 180f, 0f);
            }
            else if (_direction == Direction.Left)
            {
                bodyRotation = Quaternion.Euler(0f, 270f, 0f);
            }

            body.transform.rotation = bodyRotation;

            this.direction = _direction;
        }

        /// <summary>
        /// Map data and the content drop are handled earlier in LateUpdate. This plays the sound,
        /// spawns an effect that is removed after twice its start lifetime, and destroys the tree
        /// object.
        /// </summary>
        public void DestroyTree()
        {
            SoundManager.Instance.Play("axe_success");

            if (deathEffect != null)
            {
                ParticleSystem deathEffect = Instantiate(this.deathEffect, transform.position, Quaternion.identity);
                Destroy(deathEffect.gameObject, deathEffect.main.startLifetimeMultiplier * 2);
            }

            Destroy(gameObject);
        }
    }
}
