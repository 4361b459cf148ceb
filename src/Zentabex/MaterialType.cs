/*
 * Material kinds, numbered implicitly from 0 starting at lumber.
 */
using UnityEngine;

namespace Zentabex
{
	public enum MaterialType
	{
		lumber,
		ore,
		gem,
		wire,
		powder,
		food,
	}
}
