/*
 * A value type holding a difficulty with a minimum and maximum value.
 */
using UnityEngine;

namespace Zentabex
{
	public struct CraftValue
	{
		public int difficulty;
		public int minValue;
		public int maxValue;
	}
}
