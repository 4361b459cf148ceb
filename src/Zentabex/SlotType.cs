/*
 * Three slot kinds, equipment, material and instant, numbered 0 to 2.
 */
using UnityEngine;

namespace Zentabex
{
	public enum SlotType
	{
		EquipmentSlot,
		MaterialSlot,
		InstantSlot,
	}
}
