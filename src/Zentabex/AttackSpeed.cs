/*
 * Attack speed grades from extremefast (1) to veryslow (6); the number rises as speed drops.
 */
using UnityEngine;

namespace Zentabex
{
	public enum AttackSpeed
	{
		extremefast = 1,
		veryfast = 2,
		fast = 3,
		normal = 4,
		slow = 5,
		veryslow = 6,
	}
}
