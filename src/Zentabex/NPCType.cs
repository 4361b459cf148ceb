/*
 * NPC kinds, numbered implicitly from 0 to 2.
 */
using UnityEngine;

namespace Zentabex
{
	public enum NPCType
	{
		BlackSmith,
		Talker,
		Elderman,
	}
}
