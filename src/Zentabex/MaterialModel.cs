/*
 * Material item data: ItemModel plus a MaterialType. The full constructor hands the shared item
 * fields to ItemModel first and then stores the material type; the empty constructor leaves it at
 * the enum's default.
 */
using System;
using UnityEngine;

namespace Zentabex
{
	[Serializable]
	public class MaterialModel : ItemModel
	{
		public MaterialType materialType;

		public MaterialModel ()
		{
		}

		public MaterialModel (
			ItemType itemType,
			ItemQuality itemQuality,
			int order,
			string itemId,
			string itemName,
			string itemDesc,
			string itemImage,
			int quantity,
			int value,
			int minDifficulty,
			int maxDifficulty,
			int price,
			int maxLevel,
			MaterialType materialType)
			: base (itemType, itemQuality, order, itemId, itemName, itemDesc, itemImage, quantity, value, minDifficulty, maxDifficulty, price, maxLevel)
		{
			this.materialType = materialType;
		}
	}
}
