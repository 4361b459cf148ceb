/*
 * Anything that takes damage, given amount, direction, knockback flag and source.
 */
using UnityEngine;

namespace Zentabex
{
	public interface IDamageable
	{
		void TakeDamage(int damage, Direction direction, bool isKnockBack, string from);
	}
}
