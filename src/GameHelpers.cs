using UnityEngine;
using UniRx.Triggers;
using System;
using GameCache;
using UniRx;

/// <summary>
/// This class contains methods that are extremely useful and used in multiple places
/// Always try to keep function names descriptive so that it's easy to know what the functions are used for.
/// </summary>
public class GameHelpers : MonoBehaviour {

	//Path to the environment object.
    const string kEnvPathFormat = "Environments/{0}/Environment";
    //Path to the obstacle object.
    const string kObstaclePathFormat = "Environments/{0}/Obstacles";
    //Path to the player object.
    const string kRabbitPathFormat = "Rabbits/{0}";

	/// <summary>
	/// The toast panel.
	/// </summary>
	[SerializeField]
	private UIToastPanel _toast;

	/// <summary>
	/// String for the obstacle layer name.
	/// </summary>
	[SerializeField] private string _obstacleLayerName = "Obstacles_Group_1";
	[SerializeField] private string _collectableLayerName = "Collectable";
	/// <summary>
	/// The id of the layer obstacles are on.
	/// </summary>
	private int _obstacleLayerID;
	/// <summary>
	/// The id of the layer the collectable is on.
	/// </summary>
	private int _collectableLayerID;

	/// <summary>
	/// The instance.
	/// </summary>
	private static GameHelpers _instance = null;

	private void Awake()
	{
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad (this);
		} else {
			DestroyImmediate (this);
		}

		_obstacleLayerID = LayerMask.NameToLayer (_obstacleLayerName);
		_collectableLayerID = LayerMask.NameToLayer (_collectableLayerName);

	}

	/// <summary>
	/// Determines whether is obstacle the specified coll.
	/// </summary>
	/// <returns><c>true</c> if coll is obstacle; otherwise, <c>false</c>.</returns>
	/// <param name="coll">Coll.</param>
	public static bool IsObstacle(Collider2D coll)
	{
		return coll.gameObject.layer == _instance._obstacleLayerID;
	}

	/// <summary>
	/// Determines whether is collectable the specified coll.
	/// </summary>
	/// <returns><c>true</c> if is collectable the specified coll; otherwise, <c>false</c>.</returns>
	/// <param name="coll">Coll.</param>
	public static bool IsCollectable(Collider2D coll)
	{
		return coll.gameObject.layer == _instance._collectableLayerID;
	}

	public static string GetEnvironmentPath(Ambience ambience)
	{
		return string.Format (kEnvPathFormat, ambience.Environment);
	}

	public static string GetObstaclePath(Ambience ambience)
	{
		return string.Format (kObstaclePathFormat, ambience.Environment);
	}

	public static string GetRabbitPath(Ambience ambience)
	{
		return string.Format (kRabbitPathFormat, ambience.Rabbit);
	}

	public static void ShowLoginError(string reason)
	{
		string title = "Error";
		string message = string.IsNullOrEmpty(reason) ? "Failed to login to Google Play Services." : reason;
		_instance._toast.Show(title, message, UIToastPanel.ToastType.kError);
	}

	public static void ShowError(string reason)
	{
		string title = "Error";
		_instance._toast.Show(title, reason, UIToastPanel.ToastType.kError);
	}

	public static void ShowUnlockToast(string message)
	{
		string title = "Unlock";
		_instance._toast.Show(title, message, UIToastPanel.ToastType.kUnlock);
	}

	public static int GetCollectableIndexForName(string name)
	{
		switch (name) 
		{
		case "Apple":
			return 0;
		case "Banana":
			return 1;
		case "Dragonberry":
			return 2;
		case "Grapes":
			return 3;
		case "Mango":
			return 4;
		case "Strawberry":
			return 5;
		case "Watermelon":
			return 6;

		default:
			return -1;
		}
	}

	public static string GetCollectableNameForIndex(int index)
	{
		switch (index) 
		{
		case 0:
			return "Apple";
		case 1:
			return "Banana";
		case 2:
			return "Dragonberry";
		case 3:
			return "Grapes";
		case 4:
			return "Mango";
		case 5:
			return "Strawberry";
		case 6:
			return "Watermelon";

		default:
			return string.Empty;
		}
	}

	public static Sprite GetCollectableImage(int index)
	{
		return SpriteCache.GetCollectableSprite (GetCollectableNameForIndex (index));
	}
}
