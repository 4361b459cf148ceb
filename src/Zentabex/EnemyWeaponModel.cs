/*
 * Enemy weapon data. The weapon type decides which offsets the attack reaches and whether it hits
 * everything along them. The constructor stores the type and damage and builds the range at once.
 * InitRange can be called again after weaponType changes to rebuild it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
    [Serializable]
    public class EnemyWeaponModel : ItemModel
    {
        public EnemyWeaponType weaponType;

        public int damage;

        public bool isMultipleHit;
        
        public List<MapNode> range = new List<MapNode>();

        public EnemyWeaponModel(EnemyWeaponType _weaponType, int _damage)
        {
            weaponType = _weaponType;
            damage = _damage;
            
            InitRange();
        }

        public void InitRange()
        {
            // Clearing first stops repeated calls from stacking duplicate offsets.
            range.Clear();
            
            // Offsets grow only along the second coordinate: fist reaches 1, spear and longsword
            // 2, bow 3 and firebreath 4. Only firebreath and longsword set isMultipleHit.
            if (weaponType == EnemyWeaponType.fist)
            {
                range.Add(new MapNode(0, -1));
                isMultipleHit = false;
            }
            else if (weaponType == EnemyWeaponType.spear)
            {
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                isMultipleHit = false;
            }
            else if (weaponType == EnemyWeaponType.bow)
            {
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                range.Add(new MapNode(0, -3));
                isMultipleHit = false;
            }
            else if (weaponType == EnemyWeaponType.firebreath)
            {
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                range.Add(new MapNode(0, -3));
                range.Add(new MapNode(0, -4));
                isMultipleHit = true;
            }
            else if (weaponType == EnemyWeaponType.longsword)
            {
                range.Add(new MapNode(0, -1));
                range.Add(new MapNode(0, -2));
                isMultipleHit = true;
            }
            else if (weaponType == EnemyWeaponType.none)
            {
                // none leaves the range empty. A type not listed here also leaves it empty and
                // keeps the previous isMultipleHit value.
                isMultipleHit = false;
            }
        }
    }
}
