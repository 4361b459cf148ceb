// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready or showing.

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isShowing => false;
		public static bool IsReady(string placementId = null) => false;
	}

	public class ShowOptions { }
	public enum ShowResult { Failed, Skipped, Finished }
}
