/*
 * Static helpers around the Google Play Games platform. Initialize configures the platform with
 * saved games enabled and activates it, after which Login, Logout and IsLoggedIn go through
 * Unity's Social local user.
 */
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GoogleGamesWrapper
{
    public static void Initialize()
    {
        Debug.Log("## GoogleGamesWrapper::INITIALIZE");
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();
        // Activate makes this platform the one behind Social.localUser, so Login and IsLoggedIn
        // depend on Initialize having run first.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    public static void Login(Action<bool,string> onLoginAction)
    {
        Social.localUser.Authenticate((bool res, string failReason) => {
            onLoginAction.Invoke(res, failReason);
        });
    }

	public static void Logout()
    {
		PlayGamesPlatform.Instance.SignOut ();
	}

    public static bool IsLoggedIn()
    {
        return Social.localUser.authenticated;
    }
}
