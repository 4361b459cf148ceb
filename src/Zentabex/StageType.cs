/*
 * Stage kinds: normal, boss, town, tutorial, adventure and mainBoss, numbered 0 to 5.
 */
using UnityEngine;

namespace Zentabex
{
	public enum StageType
	{
		normal,
		boss,
		town,
		tutorial,
		adventure,
		mainBoss,
	}
}
