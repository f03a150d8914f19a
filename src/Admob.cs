using GoogleMobileAds.Api;
using UnityEngine;
using UniRx;
using System;

/// <summary>
/// Shows a native express ad on the right of the end-game screen and hides it when the observed
/// game state turns true.
/// </summary>
public class Admob : MonoBehaviour
{
	/// <summary>
	/// Indentifies the minimum required dimensions of an MRect based ad.
	/// </summary>
	private const float kMinAdWidth = 280.0f;
	private const float kMinAdHeight = 80.0f;

	/// <summary>
	/// Native ad units available. A native ad is a unit that is matching device and OS and your apps look and feel.
	/// Sizes for banners are IAB standard
	/// This is different to regular banners because you can tweak you look and feel
	/// /// </summary>
	private const string kNativeSmallUnit_1 = "YOUR_NATIVE_SMALL_AD_UNIT_ID";
	private const string kNativeMediumUnit_1 = "YOUR_NATIVE_MEDIUM_AD_UNIT_ID";
	private const string kNativeLargeUnit_1 = "YOUR_NATIVE_LARGE_AD_UNIT_ID";

	/// <summary>
	/// This application id is used to locate your ads source in the Google Ad Source Server.
	/// This value should be the same for all ads across your game.
	/// </summary>
	private const string _appId = "YOUR_ADMOB_APP_ID";

	NativeExpressAdView _homeScreenAd;

	void Start()
	{
	}

	/// <summary>
	/// Each call adds another subscription that is never disposed here. A true value hides the ad
	/// and a false value shows it.
	/// </summary>
	public void SetGameStateChanged(IObservable<bool> onGameStateChanged)
	{
		onGameStateChanged.Subscribe((x) =>
		{
			if (x)
			{
				HideEndGameScreenNativeAds();
			}
			else
			{
				ShowEndGameScreenNativeAds();
			}
		});
	}

	public void ShowEndGameScreenNativeAds()
	{
		// The ad takes a quarter of the screen width, so it only appears on screens at least 1120
		// pixels wide (1120 * 0.25 = 280).
		float width = Screen.width * 0.25f;
		if (width >= kMinAdWidth)
		{
			ShowAdOnLeft();
		}
	}

	public void HideEndGameScreenNativeAds()
	{
		if (_homeScreenAd != null)
		{
			_homeScreenAd.Hide();
		}
	}

	void ShowAdInMiddle()
	{
		//Instantiate
		int width = Mathf.RoundToInt(kMinAdWidth);
		int height = Mathf.RoundToInt(Screen.height * 0.20f);
		int offsetX = 0;
		int offsetY = 0;
		string adUnit = GetAdUnit(width, height);

		if (!string.IsNullOrEmpty(adUnit))
		{
			//Native ads need a container so you can adjust it, move it into the screen, lock it to the user's finger or whatever you need
			NativeExpressAdView bannerAdView = new NativeExpressAdView(adUnit,
				new AdSize(width, height), offsetX, offsetY);

			//Build the request
			bannerAdView.LoadAd(new AdRequest.Builder()
				.AddTestDevice("YOUR_TEST_DEVICE_ID")
				.Build()
				);

			//Show the Ad
			bannerAdView.Show();
		}
	}

	void ShowAdOnLeft()
	{
		int width = Mathf.RoundToInt(Screen.width * 0.25f);
		int height = Mathf.RoundToInt(Screen.height * 0.35f);
		// The ad starts at 70% of the width. On a 1920x1080 screen the ad is 480x378 at x = 1344,
		// which leaves 96 pixels to the right edge.
		int offsetX = Mathf.RoundToInt(Screen.width - (Screen.width * 0.30f));
		int offsetY = 0;

		// The view is built only once. Later calls reload and show the same view at its first size
		// and position.
		if (_homeScreenAd == null)
		{
			string adUnit = GetAdUnit(width, height);

			if (!string.IsNullOrEmpty(adUnit))
			{
				_homeScreenAd = new NativeExpressAdView(adUnit, new AdSize(width, height), offsetX, offsetY);
			}
		}

		//Build the request
		_homeScreenAd.LoadAd(new AdRequest.Builder()
			.AddTestDevice("YOUR_TEST_DEVICE_ID")
			.Build()
			);

		//Show the Ad
		_homeScreenAd.Show();
	}

	/// <summary>
	/// Returns the largest unit whose minimum size fits. For example, 480x378 gives large and
	/// 280x200 gives medium. A width under 280 or a height under 80 gives an empty string.
	/// </summary>
	string GetAdUnit(int w, int h)
	{
		if (w >= 280 && h >= 250)
		{
			return kNativeLargeUnit_1;
		}
		else if (w >= 280 && h >= 132)
		{
			return kNativeMediumUnit_1;
		}
		else if (w >= 280 && h >= 80)
		{
			return kNativeSmallUnit_1;
		}
		else return string.Empty;
	}


	// Update is called once per frame
	void Update()
	{

	}
}
