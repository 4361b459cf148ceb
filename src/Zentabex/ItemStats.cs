/*
 * Serializable set of an item's stats. The constructor copies each argument into the field of the
 * same name.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class ItemStats
    {
        public int attack;
        public AttackSpeed attackSpeed;
        public int efficiency;
        public int defense;
        public int capacity;
        public int durability;
        public int hp;
        public int upgradeCost;

        public ItemStats(int attack, AttackSpeed attackSpeed, int efficiency, int defense, int capacity, int durability, int hp, int upgradeCost)
        {
            this.attack = attack;
            this.attackSpeed = attackSpeed;
            this.efficiency = efficiency;
            this.defense = defense;
            this.capacity = capacity;
            this.durability = durability;
            this.hp = hp;
            this.upgradeCost = upgradeCost;
        }
    }
}
