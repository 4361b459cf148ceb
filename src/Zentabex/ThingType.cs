/*
 * Kinds of placed thing, numbered from box (0) to none (12).
 */
using UnityEngine;

namespace Zentabex
{
	public enum ThingType
	{
		box,
		chest,
		trap,
		decoration,
		tree,
		rock,
		sign,
		npc,
		door,
		doonaevent,
		bomb,
		shrine,
		none,
	}
}
