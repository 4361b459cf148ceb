/*
 * Potion kinds: hp (0) and mp (1).
 */
using UnityEngine;

namespace Zentabex
{
	public enum PotionType
	{
		hp,
		mp,
	}
}
