/*
 * An inventory slot that holds an item's id, type, quantity and durability, plus an ItemModel
 * built from those values with 0 as its last argument.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class Slot
    {
        public int slotIndex;
        public bool isEnabled;
        public ItemType itemType;
        public string itemId;
        public int durability;
        public int quantity;
        public bool isLocked;
        public ItemModel itemData;

        public Slot(int slotIndex, bool isEnabled, ItemType itemType, string itemId, string itemName, string itemDesc, int durability, int quantity)
        {
            this.slotIndex = slotIndex;
            this.isEnabled = isEnabled;
            this.itemType = itemType;
            this.itemId = itemId;
            this.durability = durability;
            this.quantity = quantity;
            // itemName and itemDesc are kept only in this itemData, because the slot has no fields
            // of its own for them.
            this.itemData = new ItemModel(itemType, itemId, itemName, itemDesc, quantity, 0);
        }

        /// <summary>
        /// Durability is not clamped: from 1 a call returns 0, and the next call returns -1, so
        /// callers decide what counts as broken.
        /// </summary>
        public int ProcessDurability()
        {
            durability--;
            return durability;
        }
    }
}
