/*
 * A serializable item description holds type, quality, order, ids and display text, quantity, a
 * value, a difficulty range, crafting materials, store price and level cap, and stats. Two
 * constructors fill different subsets of these fields. Two read-only properties build display
 * strings, one from stats and one from the material list.
 */
using System;
using System.Collections.Generic;

namespace Zentabex
{
    [Serializable]
    public class ItemModel
    {
        // info
        public ItemType itemType;
        public ItemQuality itemQuality;
        public int order;
        public string itemId;
        public string itemName;
        public string itemDesc;
        public string itemImage;
        public int quantity;
        public int value; // material type only

        // constraints
        public int minDifficulty;
        public int maxDifficulty;

        // crafting
        public List<MaterialSet> material;

        // store
        public int price;
        public int maxLevel;

        // stats
        public ItemStats stats;

        // item model
        public ItemModel() { }

        /// <summary>
        /// The full constructor does not assign material or stats, so they keep their defaults
        /// until they are set elsewhere.
        /// </summary>
        public ItemModel(ItemType itemType, ItemQuality itemQuality, int order, string itemId, string itemName,
                          string itemDesc, string itemImage, int quantity, int value, int minDifficulty, int maxDifficulty,
                          int price, int maxLevel)
        {
            // info
            this.itemType = itemType;
            this.itemQuality = itemQuality;
            this.order = order;
            this.itemId = itemId;
            this.itemName = itemName;
            this.itemDesc = itemDesc;
            this.itemImage = itemImage;
            this.quantity = quantity;
            this.value = value;

            // constraints
            this.minDifficulty = minDifficulty;
            this.maxDifficulty = maxDifficulty;

            // store
            this.price = price;
            this.maxLevel = maxLevel;
        }

        /// <summary>
        /// The short constructor sets only type, id, name, description, quantity and value.
        /// Quality, order, image, difficulty range, price and level cap stay at their defaults.
        /// </summary>
        public ItemModel(ItemType _itemType, string _itemId, string _itemName, string _itemDesc, int _quantity, int _value)
        {
            itemType = _itemType;
            itemId = _itemId;
            itemName = _itemName;
            itemDesc = _itemDesc;
            quantity = _quantity;
            value = _value;
        }


        public string itemSimpleDesc
        {
            get
            {
                var desc = string.Empty;
                // The output is a translated label followed by one stat chosen by type: attack for
                // weapons, efficiency for tools, and defense for armor, shields and helmets. Any
                // other type returns an empty string. stats must be set for the listed types.
                if (this.itemType == ItemType.weapon)
                {
                    desc += LanguageManager.Instance.GetTranslate("ui_attack") + " " + this.stats.attack;
                }
                else if (this.itemType == ItemType.tool)
                {
                    desc += LanguageManager.Instance.GetTranslate("ui_efficiency") + " " + this.stats.efficiency;
                }
                else if (this.itemType == ItemType.armor || this.itemType == ItemType.shield || this.itemType == ItemType.helmet)
                {
                    desc += LanguageManager.Instance.GetTranslate("ui_defense") + " " + this.stats.defense;
                }
                return desc;
            }
        }

        public string itemMaterial
        {
            get
            {
                var desc = string.Empty;
                // Each material becomes "- id x qty", with a newline between entries but none
                // after the last. Two entries give "- a x 2\n- b x 1", and an empty list gives an
                // empty string.
                for (int i = 0; i < this.material.Count; i++)
                {
                    desc += "- " + this.material[i].materialId + " x " + this.material[i].quantity;
                    if (i != (this.material.Count - 1))
                    {
                        desc += "\n";
                    }
                }
                return desc;
            }
        }
    }
}
