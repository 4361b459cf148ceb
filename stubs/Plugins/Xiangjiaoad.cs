// Stand-in for the ad bridge class xiangjiaoad: logs the video it would show.
using UnityEngine;

public static class xiangjiaoad
{
	public static void showvideo() { Debug.Log("xiangjiaoad: would show a video ad"); }
}
