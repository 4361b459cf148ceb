/*
 * Delegate for reporting a progress value for an id, answered through a bool callback.
 */
using GooglePlayGames;
using System;

namespace GooglePlayGames {
    internal delegate void ReportProgress(string id, double progress,
        Action<bool> callback);
}
