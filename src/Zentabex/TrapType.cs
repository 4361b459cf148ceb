/*
 * Trap kinds numbered 0 to 6: floors first, then launchers, then machines.
 */
using UnityEngine;

namespace Zentabex
{
	public enum TrapType
	{
		ThornFloor,
		FireFloor,
		ArrowLauncher,
		FireLauncher,
		ChopMachine,
		ForkMachine,
		BasicMachine,
	}
}
