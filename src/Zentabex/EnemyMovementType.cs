/*
 * Enemy movement behaviours numbered 1 to 7, ending in two pattern kinds.
 */
using UnityEngine;

namespace Zentabex
{
	public enum EnemyMovementType
	{
		trace = 1,
		hold = 2,
		escape = 3,
		teleport = 4,
		random = 5,
		pattern1 = 6,
		pattern2 = 7,
	}
}
