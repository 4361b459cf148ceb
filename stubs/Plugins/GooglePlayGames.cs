// Stand-in for the Google Play Games plug-in (GooglePlayGames.*, Com.Google.Android.Gms.*): a platform that is never signed in, and the types src names.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform instance;
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());
		/// <summary>
		/// The config is ignored here, whereas the plug-in builds its client from it.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration config) { instance = new PlayGamesPlatform(); }
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
		/// <summary>
		/// Only logs, whereas the plug-in signs the player out.
		/// </summary>
		public void SignOut() { Debug.Log("PlayGamesPlatform: signed out"); }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder { public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(); }
	}

	public class PlayerStats { }
	public enum CommonStatusCodes { }
}

namespace GooglePlayGames.BasicApi.SavedGame { public interface ISavedGameClient { } }
namespace GooglePlayGames.Native.PInvoke { public class PlatformConfiguration { } }

namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
	public class GoogleApiClient { }
	public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats { public class Stats_LoadPlayerStatsResultObject { } }
