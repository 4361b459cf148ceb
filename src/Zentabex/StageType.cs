/*
 * Stage kinds: battle, boss, town and tutorial, numbered 0 to 3.
 */
using UnityEngine;

namespace Zentabex
{
	public enum StageType
	{
		battle,
		boss,
		town,
		tutorial,
	}
}
