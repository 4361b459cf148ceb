/*
 * Input schemes a player can choose, numbered implicitly from 0.
 */
using UnityEngine;

namespace Zentabex
{
	public enum ControlType
	{
		swipe,
		dpad,
		edge,
		swipe2,
	}
}
