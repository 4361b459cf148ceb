/*
 * Adds a ToolType to an ItemModel. The full constructor passes every shared field to the base
 * constructor and sets only toolType. The empty constructor leaves every field at its default.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class ToolModel : ItemModel
    {
        public ToolType toolType;

        public ToolModel() { }

        public ToolModel(ItemType itemType, ItemQuality itemQuality, int order, string itemId, string itemName,
                         string itemDesc, string itemImage, int quantity, int value, int minDifficulty, int maxDifficulty,
                         int price, int maxLevel, ToolType toolType)
            : base(itemType, itemQuality, order, itemId, itemName, itemDesc, itemImage, quantity, value, minDifficulty, maxDifficulty, price, maxLevel)
        {
            this.toolType = toolType;
        }
    }
}
