/*
 * Adds a PotionType to an ItemModel. The full constructor passes every shared field to the base
 * constructor and sets only potionType itself. The empty constructor leaves every field at its
 * default.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class PotionModel : ItemModel
    {
        public PotionType potionType;

        public PotionModel() { }

        public PotionModel(ItemType itemType, ItemQuality itemQuality, int order, string itemId, string itemName,
                           string itemDesc, string itemImage, int quantity, int value, int minDifficulty, int maxDifficulty,
                           int price, int maxLevel, PotionType potionType)
            : base(itemType, itemQuality, order, itemId, itemName, itemDesc, itemImage, quantity, value, minDifficulty, maxDifficulty, price, maxLevel)
        {
            this.potionType = potionType;
        }
    }
}
