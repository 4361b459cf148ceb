/*
 * A chest that plays a one-time open animation and, separately, removes itself when DestroyChest
 * is called. OpenChest fires the open trigger and sound only on its first call. DestroyChest
 * spawns a timed particle effect, drops the contents item on the chest's node, clears the
 * dictionary entry and node data, refreshes the grid and destroys the object.
 */
using UnityEngine;
using SYNONEX;

namespace Zentabex
{
    public class Chest : FieldThing
    {
        public string contents;
        public bool isRequireKey;
        public bool dead;
        public Animator animator;
        public ParticleSystem deathEffect;

        /// <summary>
        /// Guards OpenChest so the animation and sound play once per chest.
        /// </summary>
        private bool isChestOpened;


        private void Update()
        {
        }

        public void Init(MapNode _grid, Direction _direction, string _contents)
        {
            Init(_grid, _direction);
            this.contents = _contents;
        }

        public void OpenChest()
        {
            if (isChestOpened == false)
            {
                isChestOpened = true;
                animator.SetTrigger("open");
                SoundManager.Instance.Play("chest_open");
            }
        }

        //요소 제거
        public void DestroyChest()
        {
            if (deathEffect != null)
            {
                ParticleSystem deathEffect = Instantiate(this.deathEffect, transform.position, Quaternion.identity);
                // The effect object is removed after twice its start lifetime, for example after 3
                // seconds for a 1.5-second lifetime.
                Destroy(deathEffect.gameObject, deathEffect.main.startLifetimeMultiplier * 2);
            }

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
