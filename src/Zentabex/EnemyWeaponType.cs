/*
 * Enemy weapon kinds numbered 1 to 6, with none last at 6.
 */
using UnityEngine;

namespace Zentabex
{
	public enum EnemyWeaponType
	{
		fist = 1,
		bow = 2,
		spear = 3,
		firebreath = 4,
		longsword = 5,
		none = 6,
	}
}
