/*
 * A client contract that builds the platform configuration and loads player stats through a native
 * client pointer, reporting a status code and stats to a callback. It also creates a token client
 * for a player id, with a reset flag.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using System;
using GooglePlayGames.Native.PInvoke;
using Types = Com.Google.Android.Gms.Games.Stats;

namespace GooglePlayGames {
    internal interface IClientImpl {

        PlatformConfiguration CreatePlatformConfiguration();

        void GetPlayerStats(IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);

        TokenClient CreateTokenClient(string playerId, bool reset);
    }
}
