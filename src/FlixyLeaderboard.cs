/*
 * Implements ILeaderboard by writing one debug log line per call, so no score or screen reaches
 * any platform.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class FlixyLeaderboard : ILeaderboard {

    public void UpdateScore(UInt64 score)
    {
        Debug.Log("### UpdateScore");
    }

    public void ShowUI()
    {
        Debug.Log("### ShowUI");
    }
}
