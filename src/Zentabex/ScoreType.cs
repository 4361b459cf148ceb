/*
 * Score sources, numbered implicitly from 0, with quest after etc.
 */
using UnityEngine;

namespace Zentabex
{
	public enum ScoreType
	{
		kill,
		combo,
		coin,
		craft,
		shrine,
		etc,
		quest,
	}
}
