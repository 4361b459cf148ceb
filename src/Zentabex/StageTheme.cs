/*
 * Stage themes, numbered from field (0) to castle (5).
 */
using UnityEngine;

namespace Zentabex
{
	public enum StageTheme
	{
		field,
		desert,
		jungle,
		cave,
		temple,
		castle,
	}
}
