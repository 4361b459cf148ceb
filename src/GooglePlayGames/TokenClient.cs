/*
 * Returns a player's email and access token directly, gives the email and an id token through
 * callbacks, and accepts a rationale string.
 */
using System;


namespace GooglePlayGames {
    using BasicApi;
	
    internal interface TokenClient {
        string GetEmail();
        void GetEmail(Action<CommonStatusCodes, string> callback);
        string GetAccessToken();
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);
        void SetRationale(string rationale);
    }
}
