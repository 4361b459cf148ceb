// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): never signed in, reports fail.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ReportProgress(string id, double progress, Action<bool> callback) => Active.ReportProgress(id, progress, callback);
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string id, double progress, Action<bool> callback);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
	}

	public class LocalUser : ILocalUser
	{
		public bool authenticated => false;
		/// <summary>
		/// Sign-in always fails here, whereas Unity's Local platform marks its user as signed in
		/// and reports success.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social: sign-in failed, not signed in");
			callback?.Invoke(false);
		}
	}

	public class Local : ISocialPlatform
	{
		public ILocalUser localUser { get; } = new LocalUser();

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: report score " + score + " to " + board + " failed, not signed in");
			callback?.Invoke(false);
		}

		public void ReportProgress(string id, double progress, Action<bool> callback)
		{
			Debug.Log("Social: report progress " + progress + " for " + id + " failed, not signed in");
			callback?.Invoke(false);
		}

		public void ShowLeaderboardUI() { Debug.Log("Social: would show the leaderboard UI"); }
		public void ShowAchievementsUI() { Debug.Log("Social: would show the achievements UI"); }
	}
}
