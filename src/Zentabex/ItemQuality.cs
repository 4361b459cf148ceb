/*
 * Item quality tiers from normal (1) up to unique (4).
 */
using UnityEngine;

namespace Zentabex
{
	public enum ItemQuality
	{
		normal = 1,
		magic = 2,
		rare = 3,
		unique = 4,
	}
}
