using UnityEngine;

/// <summary>
/// Leaderboards through Social.
/// </summary>
public static class GameCenter
{
    /// <summary>
    /// Sign the local player in if needed, then show the leaderboards.
    /// </summary>
    public static void Show()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
            return;
        }
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Social.ShowLeaderboardUI();
            }
        });
    }

    public static void SendScore(string leaderboardID, long score)
    {
        Social.ReportScore(score, leaderboardID, success => { });
    }
}
