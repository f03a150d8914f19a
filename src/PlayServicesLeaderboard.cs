/*
 * Sends scores to one leaderboard through Unity's Social API and opens that leaderboard's screen
 * through the Play Games platform.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using GooglePlayGames;

public class PlayServicesLeaderboard : ILeaderboard {

    string kLeaderboardId = "LEADERBOARD_ID";

    public void UpdateScore(UInt64 score)
    {
        Social.ReportScore((long)score, kLeaderboardId, param=>{} );
    }

    public void ShowUI()
    {
        GoogleGamesWrapper.IsLoggedIn();
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(kLeaderboardId);
	}
}
