/*
 * Tool kinds numbered 0 to 3, with hand last.
 */
using UnityEngine;

namespace Zentabex
{
	public enum ToolType
	{
		shovel,
		pickaxe,
		axe,
		hand,
	}
}
