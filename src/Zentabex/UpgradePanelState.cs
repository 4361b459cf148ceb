/*
 * Upgrade panel states, numbered from none (1) to info (3).
 */
using UnityEngine;

namespace Zentabex
{
	public enum UpgradePanelState
	{
		none = 1,
		list = 2,
		info = 3,
	}
}
