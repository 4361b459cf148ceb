/*
 * WeaponModel adds weapon type, behavior flags, capacity, projectile range and a list of grid
 * offsets the weapon hits. InitRange rebuilds that list from the weapon type and also overwrites
 * isMultipleHit, so the constructor's value for that flag only holds until InitRange runs. Every
 * offset has a negative y, so each pattern extends along the negative y axis from the origin node.
 */
using System;
using System.Collections.Generic;

namespace Zentabex
{
    [Serializable]
    public class WeaponModel : ItemModel
    {
        public WeaponType weaponType;
        public bool isMultipleHit;
        public bool isPiercing;
        public bool isKnockBack;
        public bool isReloadingType;
        public int capacity;
        public int projectileRange;

        /// <summary>
        /// The list starts empty, so InitRange can clear it even after the parameterless
        /// constructor.
        /// </summary>
        public List<MapNode> range = new List<MapNode>();

        public WeaponModel() { }

        /// <summary>
        /// In this signature isReloadingType comes before isKnockBack, the reverse of the field
        /// order, so callers must pass the arguments in this order.
        /// </summary>
        public WeaponModel(ItemType itemType, ItemQuality itemQuality, int order, string itemId, string itemName,
                           string itemDesc, string itemImage, int quantity, int value, int minDifficulty, int maxDifficulty,
                           int price, int maxLevel, WeaponType weaponType,
                           bool isMultipleHit, bool isPiercing, bool isReloadingType, bool isKnockBack, int capacity, int projectileRange)
            : base(itemType, itemQuality, order, itemId, itemName, itemDesc, itemImage, quantity, value, minDifficulty, maxDifficulty, price, maxLevel)
        {
            this.weaponType = weaponType;
            this.isMultipleHit = isMultipleHit;
            this.isPiercing = isPiercing;
            this.isReloadingType = isReloadingType;
            this.isKnockBack = isKnockBack;
            this.capacity = capacity;
            this.projectileRange = projectileRange;
        }

        public void InitRange()
        {
            // The list is cleared first so repeated calls don't pile up offsets. A type with no
            // branch below ends with an empty range and keeps its existing isMultipleHit.
            range.Clear();
            if (weaponType == WeaponType.dagger || weaponType == WeaponType.fist)
            {
                range.Add(new MapNode(0, -1));
                isMultipleHit = false;
            }
            else if (weaponType == WeaponType.warhammer)
            {
                range.Add(new MapNode(0, -1));
                isMultipleHit = false;
            }
            else if (weaponType == WeaponType.broadsword)
            {
                // A broadsword hits a row of three cells one step out: (-1,-1), (0,-1) and (1,-1).
                range.Add(new MapNode(-1, -1));
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(1, -1));
                isMultipleHit = true;
            }
            else if (weaponType == WeaponType.waraxe)
            {
                // A war axe hits the broadsword's row plus one more cell straight on at (0,-2),
                // four cells in all.
                range.Add(new MapNode(-1, -1));
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                range.Add(new MapNode(1, -1));
                isMultipleHit = true;
            }
            else if (weaponType == WeaponType.longsword)
            {
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                isMultipleHit = true;
            }
            else if (weaponType == WeaponType.spear)
            {
                // A spear reaches the same two cells as the longsword but sets isMultipleHit to
                // false.
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                isMultipleHit = false;
            }
            else if (weaponType == WeaponType.bow)
            {
                // Each unit of projectileRange adds one cell in a straight line, so a range of 3
                // gives (0,-1), (0,-2) and (0,-3). A range of zero or less adds nothing.
                for (int i = 0; i < projectileRange; i++)
                {
                    range.Add(new MapNode(0, -(i + 1)));
                }
                isMultipleHit = false;
            }
            else if (weaponType == WeaponType.crossbow)
            {
                for (int i = 0; i < projectileRange; i++)
                {
                    range.Add(new MapNode(0, -(i + 1)));
                }
                isMultipleHit = false;
            }
            else if (weaponType == WeaponType.shotgun)
            {
                // A shotgun's cone widens by row, with 1 cell at distance 1, 3 at distance 2 and 5
                // at distance 3, for 9 offsets in total.
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(-1, -2));
                range.Add(new MapNode(0, -2));
                range.Add(new MapNode(1, -2));
                range.Add(new MapNode(-2, -3));
                range.Add(new MapNode(-1, -3));
                range.Add(new MapNode(0, -3));
                range.Add(new MapNode(1, -3));
                range.Add(new MapNode(2, -3));
                isMultipleHit = true;
            }
        }
    }
}
