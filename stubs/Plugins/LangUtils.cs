// Stand-in for Unity.Lang.Utils: isC4NOP opens the URL.
using UnityEngine;

namespace Unity.Lang
{
	public static class Utils
	{
		public static void isC4NOP(string url) { Application.OpenURL(url); }
	}
}
