/*
 * Thin wrapper over GoogleGamesWrapper. Awake initializes it so it is ready before other scripts
 * call Login from their Start methods; the login result arrives through a callback.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;
using UniRx;

public class LoginController : MonoBehaviour{
	
	// Use this for initialization
	void Awake () {
		GoogleGamesWrapper.Initialize();
	}

	void Start() {
		
	}

    public void Login(Action<bool, string> onLoginAction) {
		GoogleGamesWrapper.Login(onLoginAction);
    }
	
	public void Logout () {
		GoogleGamesWrapper.Logout();
	}

	public bool IsLoggedIn() {
		return GoogleGamesWrapper.IsLoggedIn();
	}
}
