/*
 * Keeps one GPGSManager alive across scenes that sets up the Google Play Games platform and wraps
 * Unity's Social API for sign-in, sign-out, leaderboard scores and achievement progress. Init must
 * run first: it activates PlayGamesPlatform as Social.Active, which the other calls report through
 * and which LogoutGPGS casts back to PlayGamesPlatform. bLogin changes only through
 * LoginCallBackGPGS and LogoutGPGS.
 */
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace Zentabex
{
    public class GPGSManager : MonoBehaviour
    {
        private static GPGSManager _instance;

        #region LOGIN
        // Login Callback
        public bool bLogin { get; set; }

        public static GPGSManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<GPGSManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                DontDestroyOnLoad(this.gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                // Another instance already exists, destroy this one
                Destroy(this.gameObject);
            }
        }

        public void Init()
        {
            Debug.Log("GPGS Manager Init");
            // Builds the default client configuration with no extra options.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
        }

        public void LoginGPGS()
        {
            // Skips authentication when a user is already signed in; the callback hands the
            // result to LoginCallBackGPGS.
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool success) =>
                {
                    LoginCallBackGPGS(success);
                });
            }
        }

        public void LoginCallBackGPGS(bool result)
        {
            Debug.Log("GPGSManager.LoginCallBackGPGS()");

            if (result)
            {
                Debug.Log("login success");
            }

            // Stores the result whether true or false, so a failed sign-in clears an earlier true.
            bLogin = result;
        }

        public void LogoutGPGS()
        {
            Debug.Log("GPGSManager.LogoutGPGS()");

            if (Social.localUser.authenticated)
            {
                // The cast holds only once Init has activated PlayGamesPlatform; bLogin is cleared
                // only when a user was signed in.
                ((PlayGamesPlatform)Social.Active).SignOut();
                bLogin = false;
            }
        }

        // Report score to the leaderboard
        public void AddScoreToLeaderBoard(int value)
        {
            Debug.Log("GPGSManager.AddScoreToLeaderBoard()");

            //                       Score Board ID
            Social.ReportScore(value, "YOUR_LEADERBOARD_ID", (bool success) => { });
        }

        public void ShowLeaderBoard()
        {
            Social.ShowLeaderboardUI();
        }
        #endregion

        #region ACHIEVEMENT
        public void ShowAchievement()
        {
            Social.ShowAchievementsUI();
        }

        public void Achievement(string achievementId, float progress)
        {
            Debug.Log("GPGSManager.Achievement()");
            // The result callback is empty, so success or failure of the report is not seen here;
            // AddScoreToLeaderBoard works the same way.
            Social.ReportProgress(achievementId, progress, (bool success) => { });
        }
        #endregion
    }
}
