/*
 * Bomb item data that adds nothing to ItemModel: an empty constructor, and a full constructor that
 * hands every value to ItemModel's unchanged.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public class BombModel : ItemModel
    {
        public BombModel() { }

        public BombModel(ItemType itemType, ItemQuality itemQuality, int order, string itemId, string itemName,
                         string itemDesc, string itemImage, int quantity, int value, int minDifficulty, int maxDifficulty,
                         int price, int maxLevel)
            : base(itemType, itemQuality, order, itemId, itemName, itemDesc, itemImage, quantity, value, minDifficulty, maxDifficulty, price, maxLevel)
        {
        }
    }
}
