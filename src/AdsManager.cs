using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// GPs sdk used for ads this script manages that.
/// </summary>
public class AdsManager : MonoBehaviour {

	/// <summary>
	/// These are the zone names that the ad vendor provides. I.e. GPs vendors say
	/// if you want the ad that users have as an option to play to display it say
	/// ShowRewardedVideo based on these names.
	/// </summary>
	private const string kReviveVideo = "rewardedVideo";
	/// <summary>
	/// These are placement names and must match the ones set up for the game in Unity Ads.
	/// </summary>
	private const string kEndGameVideo = "video";

	private const string kGameID = "YOUR_UNITY_ADS_GAME_ID";

	void Start()
	{
		// IsReady returns false until initialization has finished loading an ad, so check it
		// before calling Show.
		Advertisement.Initialize(kGameID);
	}

	/// <summary>
	/// This ad will have rewards that can be used for something in the game.
	/// </summary>
	/// <returns><c>true</c>, if we have this ad type, <c>false</c> otherwise.</returns>
	public static bool IsReviveVideoAvailable()
	{
		return Advertisement.IsReady(kReviveVideo);
	}

	/// <summary>
	/// This is a budget ad in the end. And ad that has to play.
	/// </summary>
	/// <returns><c>true</c>, if end game video available was ised, <c>false</c> otherwise.</returns>
	public static bool IsEndGameVideoAvailable()
	{
		return Advertisement.IsReady(kEndGameVideo);
	}

	/// <summary>
	/// Shows the revive video.
	/// </summary>
	/// <param name="action">Action.</param>
	public static void ShowReviveVideo(Action<ShowResult> action)
	{
		// The callback gets the ShowResult (Finished, Skipped or Failed), so the caller can decide
		// whether to reward the player.
		ShowOptions options = new ShowOptions { resultCallback = action };
		Advertisement.Show(kReviveVideo, options);
	}

	/// <summary>
	/// Shows the budget ad game video.
	/// </summary>
	public static void ShowEndGameVideo()
	{
		// No callback is passed, so the caller is not told when this ad ends or whether it played.
		Advertisement.Show(kEndGameVideo);
	}
}
