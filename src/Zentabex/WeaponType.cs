/*
 * Weapon kinds numbered 1 to 10, dagger first and shotgun last.
 */
using UnityEngine;

namespace Zentabex
{
	public enum WeaponType
	{
		dagger = 1,
		broadsword = 2,
		longsword = 3,
		spear = 4,
		bow = 5,
		crossbow = 6,
		fist = 7,
		waraxe = 8,
		warhammer = 9,
		shotgun = 10,
	}
}
