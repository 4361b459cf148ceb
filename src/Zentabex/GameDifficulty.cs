/*
 * Difficulty levels: normal (1), nightmare (2) and hell (3).
 */
using UnityEngine;

namespace Zentabex
{
	public enum GameDifficulty
	{
		normal = 1,
		nightmare = 2,
		hell = 3,
	}
}
