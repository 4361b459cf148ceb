/*
 * Item categories, numbered implicitly from 0 with none first.
 */
using UnityEngine;

namespace Zentabex
{
	public enum ItemType
	{
		none,
		weapon,
		tool,
		armor,
		helmet,
		coin,
		material,
		potion,
		heart,
		scroll,
		amulet,
		food,
		shield,
		bomb,
	}
}
