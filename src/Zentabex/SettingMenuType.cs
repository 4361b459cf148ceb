/*
 * Settings menu screens, with None at 0 and Main at 1.
 */
using UnityEngine;

namespace Zentabex
{
	public enum SettingMenuType
	{
		None,
		Main,
		Language,
		Quality,
		Music,
		SFX,
		Credit,
		Control,
	}
}
