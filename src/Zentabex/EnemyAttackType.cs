/*
 * How an enemy attacks: melee (1) or missile (2).
 */
using UnityEngine;

namespace Zentabex
{
	public enum EnemyAttackType
	{
		melee = 1,
		missile = 2,
	}
}
