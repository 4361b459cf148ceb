/*
 * Ammunition display with one icon per shot. Init rebuilds the icons under the container for a
 * given capacity, and UpdateCapacityHUD then lights the first remain of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
    public class CapacityHUD : MonoBehaviour
    {
        public Animator animator;
        public Transform container;
        public ProjectileSlot projectileSlotPrefab;

        public List<ProjectileSlot> projectileSlots = new List<ProjectileSlot>();

        // one icon per shot
        public void Init(int capacity)
        {
            // The previous icons are destroyed and the list is emptied first, so calling Init
            // again replaces the row rather than adding to it.
            projectileSlots.ForEach(slot => Destroy(slot.gameObject));
            projectileSlots.Clear();

            for (int i = 0; i < capacity; i++)
            {
                ProjectileSlot newSlot = Instantiate(projectileSlotPrefab, Vector3.zero, Quaternion.identity);
                newSlot.transform.SetParent(container);
                // Local position and scale are reset after parenting, so each icon keeps its
                // layout in the container.
                newSlot.transform.localPosition = Vector2.zero;
                newSlot.transform.localScale = Vector2.one;
                projectileSlots.Add(newSlot);
            }
            UpdateCapacityHUD(capacity);
        }

        public void UpdateCapacityHUD(int remain)
        {
            for (int i = 0; i < projectileSlots.Count; i++)
            {
                // For example, capacity 5 with remain 2 lights slots 0 and 1 and dims 2 to 4. A
                // remain above the count lights them all.
                projectileSlots[i].SetProjectileActive(i < remain);
            }
        }

        public void SetCapacityHUDActive(bool value)
        {
            container.gameObject.SetActive(value);
        }
    }
}
