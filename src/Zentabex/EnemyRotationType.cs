/*
 * Two ways an enemy combines turning with moving, numbered 1 and 2.
 */
using UnityEngine;

namespace Zentabex
{
	public enum EnemyRotationType
	{
		turnandmove = 1,
		turnthenmove = 2,
	}
}
