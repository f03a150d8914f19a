using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using System;
using GameCache;

/// <summary>
/// Game constants related to speed, distance, frequency, and objects.
/// </summary>
public class GameConstants {

	/// <summary>
	/// The offical one signal app identifier.
	/// </summary>
	public const string kOneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
	/// <summary>
	/// The direction of the objects that move while the player is stationary
	/// </summary>
	public static float kScrollDirection = 1;
	/// <summary>
	/// The speed the player starts at.
	/// </summary>
	public static float kBaseStartSpeed = 9;
	/// <summary>
	/// The fastest speed the player can be.
	/// </summary>
	public static float kBaseMaxSpeed = 35;

	public static float kStartSpeed = 20;
	public static float kLimitSpeed = 35;
	public static float kMaxSpeed = 35;
 	/// <summary>
	/// The time duration for jump slide animation.
	/// </summary>
	public static float kJumpSlideAnimationTimeDuration = 0.4f;
	/// <summary>
	/// The start of the limit section at the end of a jump or a slide
	/// </summary>
	public static float kJumpSlideTimeScaleLimit = 0.9f;
	/// <summary>
	/// The end of the limit section at the end of a jump or a slide
	/// </summary>
	public static float kJumpSlideTimeScaleMax = 1f;
	/// <summary>
	/// When to start the end limit of the offset part of the jump
	/// </summary>
	public static float kJumpTimeStart = 0.2f;
	/// <summary>
	/// When the fly portion of the jump is supposed to start.
	/// </summary>
	public static float kFlyTimeStart = 0.6f;
	/// <summary>
	/// The time duration for the jump height to reach the player's moving polygon
	/// </summary>
	public static float kJumpTimeMax = 0.2f;
	/// <summary>
	/// Same as above for fly height
	/// </summary>
	public static float kFlyTimeMax = 0.1f;
	/// <summary>
	/// The distance left until the fly portion of the jump
	/// </summary>
	public static float kJumpDistance = 0.6f;
	/// <summary>
	/// Array containing the speeds at which certain obstacle layers are introduced, causing the game's difficulty to increase.
	/// </summary>
	public static float[] kSpeedIncrementTable = {5, 12, 20, 30, 45, 60, 75, 90, 110, 120, 130, 160, 185, 200};
	/// <summary>
	/// The obstacle y poisition relative to the parent for ground and air obstacles.
	/// </summary>
	public static float[] ObstacleY =  {0.9f, -2.31f};
	/// <summary>
	/// The amount of of fails before a player loses.
	/// </summary>
	public static int kLives = 3;
	/// <summary>
	/// The length of the transition time between low and high kill alphas.
	/// </summary>
	public static float time_killAlphaTime = 1;
	/// <summary>
	/// The delay between transitioning from high to low alphas.
	/// </summary>
	public static float time_killAlphaDelay = 0.5f;

	public static int kTurnsBetweenAds = 3;
}

/// <summary>
/// Store almost any global cariables possible.
/// </summary>
public class GlobalGameState
{
	/// <summary>
	/// Are we in the tutorial.
	/// </summary>
	public static bool isTutorial;
	/// <summary>
	/// Should the collectables currently be shown.
	/// </summary>
	public static bool ShouldShowCollectables = true;
}


/// <summary>
/// This is the primary MonoBehaivior for the game. It controls almost anything involving the game itself.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// The current scrolling speed.
	/// </summary>
	float _currentSpeed;

	[Tooltip("The Input Controller.")]
	[SerializeField]
	InputController _inputCtrl;
	[Tooltip("A trigger that determines when an obstacle has passed the player.")]
	[SerializeField]
	ObservableTrigger2DTrigger _obstaclePassedTrigger;
	[Tooltip("The Camera Controller.")]
	[SerializeField]
	CameraController _camCtrl;
	[Tooltip("The Audio Controller.")]
	[SerializeField]
	AmbienceManager _ambManager;
	[Tooltip("The Player.")]
	[SerializeField]
	Player _player;
	[Tooltip("Should the player always revive.")]
	[SerializeField]
	bool _invincibleMode;

	/// <summary>
	/// Scrolling extents interface
	/// </summary>
	IScrollingExtents _scrollingExtents;

	List <Scrolling> _scrollingObjects = new List<Scrolling>();

	ScrollingMeasurements _measurements;

	GameStats _gameStats = new GameStats();
	PlayerGameData _playerGameData = new PlayerGameData();
	ScrollState _scrollingState = ScrollState.eScrollState_Stop;

	Subject <float>_onScrollSpeedChanged = new Subject<float>();
	Subject <int>_onLifeLost = new Subject<int>();
	Subject <ScrollState> _onScrollStateChanged = new Subject<ScrollState>();

	/// <summary>
	/// An IDisposable for unsubscribing from streams that should most likely only
	/// but subscribed to once.
	/// </summary>
	CompositeDisposable _ambienceDisposable;

	/// <summary>
	/// The number of lives used by the player
	/// </summary>
	int _livesUsed;

	//Accessors
	public float CurrentSpeed
	{
		get { return _currentSpeed; }
		set { }
	}

	public IObservable <float> OnDistanceTravelledChanged
	{
		get { return _measurements.OnDistanceTravelledChanged(); }
		set { }
	}

	public IObservable <float> OnScrollSpeedChanged
	{
		get {return _onScrollSpeedChanged.AsObservable();}
		set{}
	}

	public IObservable <int> OnLifeLost
	{
		get {return _onLifeLost.AsObservable();}
		set {}
	}
	IObservable <ScrollState> OnScrollStateChanged
	{
		get {return _onScrollStateChanged.AsObservable();}
		set {}
	}
		
	void Awake()
	{
		_playerGameData.Load ();


		_ambManager.SetAmbienceId (_playerGameData.CurrentAmbienceId);
	}

	void Start()
	{
		// Ensure 60 FPS
		Application.targetFrameRate = 60;

		// Setup Scrolling Objects
		_measurements = _player.GetScrollingMeasurements();
		_scrollingExtents = GetComponent <ScrollingExtents> ();
		_scrollingObjects.Add(_measurements);
		_measurements.SetUnitMeasurement(0.01f);
		_ambManager.OnAmbienceSetup.Subscribe (x => {
			_ambienceDisposable = new CompositeDisposable();
			_gameStats.Init(_player.GetPlayerControl(),
				_obstaclePassedTrigger.OnTriggerExit2DAsObservable().Where(GameHelpers.IsObstacle),
				_player.OnHitCollectable,
				OnLifeLost,
				_player.GetScrollingMeasurements());

			_scrollingObjects.Add(_ambManager.EnvironmentScrolling);
			_inputCtrl.SetPlayerControl(_player.GetPlayerControl());
			_player.OnHitObstacle.Subscribe(PlayerHit).AddTo(_ambienceDisposable);
			_playerGameData.SetCurrentAmbienceId(x);
			SetupSound();
		});

		_ambManager.OnAmbienceDestroy.Subscribe (_ => {
			_ambienceDisposable.Dispose();
			_scrollingObjects.Remove(_ambManager.EnvironmentScrolling);
			_gameStats.Deinit();
		});

		_ambManager.SetupAmbience();
	}

	public void StartScrolling()
	{
		ScrollReset();

		_player.gameObject.SetActive(true);
		SetScrollState(ScrollState.eScrollState_Play);
		SetScrollExtents();
		SetScrollSpeed(GameConstants.kStartSpeed);
		_player.GetPlayerControl().ListenToControlInput(true);

	}

	/// <summary>
	/// Revive player at their previous position.
	/// </summary>
	public void RevivePlayer()
	{
		_player.Reset ();
		_ambManager.Digger.Reset ();
		ResumeScrolling ();
	}

	/// <summary>
	/// Resumes scrolling to it's previous state
	/// </summary>
	public void ResumeScrolling()
	{
		SetScrollSpeed (_currentSpeed);
		SetScrollState (ScrollState.eScrollState_Play);
		_player.GetPlayerControl().ListenToControlInput(true);
	}

	/// <summary>
	/// Sets the invincible mode if true make the player respawn forever.
	/// </summary>
	/// <param name="invincible">If set to <c>true</c> invincible.</param>
	public void SetInvincibleMode(bool invincible)
	{
		_invincibleMode = invincible;
	}

	public void PauseScrolling()
	{
		SetScrollState (ScrollState.eScrollState_Pause);
		_player.GetPlayerControl().ListenToControlInput(false);
	}

	public void RestartScrolling()
	{
		StopScrolling();
		StartScrolling();
	}

	public void StopScrolling(bool allLivesLost = false)
	{
		SetScrollState (ScrollState.eScrollState_Stop);
		_player.GetPlayerControl().ListenToControlInput(false);

		if (allLivesLost) {
			_player.Die ();
		} 

	}

	void SetScrollExtents()
	{
		Vector3 ext = _scrollingExtents.GetScrollingExtents (ExtentCriteria.SpriteRenderer);
		_scrollingObjects.ForEach(x=>x.SetScrollExtents(ext));
	}

	void SetScrollSpeed (float speed)
	{
		// Player speed cannot go over the max speed
		if(GameConstants.kLimitSpeed < speed){		
			speed = GameConstants.kLimitSpeed;
		}
		_currentSpeed = speed;
		_onScrollSpeedChanged.OnNext (_currentSpeed);
		_scrollingObjects.ForEach(x=>x.SetScrollSpeed(_currentSpeed));
	}

	void ScrollReset()
	{
		ClearGround ();
		_player.Reset ();
		_currentSpeed = GameConstants.kStartSpeed;
		_scrollingObjects.ForEach(x=>x.Reset(false));
		_measurements.ResetMeasurements();
		_livesUsed = 0;
	}

	public void ClearGround()
	{
		_ambManager.Digger.Reset ();
	}

	void SetScrollState(ScrollState state)
	{
		_scrollingState = state;
		_onScrollStateChanged.OnNext (state);
		_scrollingObjects.ForEach(x=>x.SetScrollState(_scrollingState));
	}

	public ScrollState GetScrollState()
	{
		return _scrollingState;
	}

	public void AddLife(int count)
	{
		_livesUsed -= count;
		if (_livesUsed < 0) {
			_livesUsed = 0;
		}
	}

	public GameStats GetGameStats()
	{
		return _gameStats;
	}

	/// <summary>
	/// Gets the player game data.
	/// </summary>
	/// <returns>The player game data.</returns>
	public PlayerGameData GetPlayerGameData()
	{
		return _playerGameData;
	}

	void PlayerHit(Collider2D collider)
	{
		Handheld.Vibrate();
		if (_livesUsed < GameConstants.kLives) {
			_onLifeLost.OnNext(_livesUsed);
			if (!_invincibleMode) {
				++_livesUsed;
			} 
		}
	}
		
	public void IncrementSpeed(float inc)
	{
		_currentSpeed += inc;
		SetScrollSpeed (_currentSpeed);
	}

	/// <summary>
	/// Plays the tutorial transition event.
	/// </summary>
	/// <returns>the result of the transition</returns>
	public IObservable<bool> PlayTutorialTransition()
	{
		_player.SetNeedsObstacles (false, true);
		return _player.ScrollToStart ().Do (_=>{_player.SetNeedsObstacles(true, false);}).Select (_=>true);
	}

	/// <summary>
	/// Called whenever the application resumes or is paused
	/// </summary>
	/// <param name="shouldPause">If set to <c>true</c> should pause.</param>
	public void OnAppResume(bool shouldPause)
	{
		if (shouldPause == true) {
			PauseScrolling ();
			_player.GetPlayerControl ().ListenToControlInput (false);
			_player.SetNeedsObstacles (false, false);
			_player.gameObject.SetActive (false);
			_ambManager.Digger.Reset();
			LeanTween.delayedCall (1, () => {
				SoundManager.Instance.PlaySound (SoundManager.Instance.countdown,
					true,
					1);
			});

		} else {
			_player.gameObject.SetActive (true);
			_player.Reset();
			_player.GetPlayerControl ().ListenToControlInput (true);
			_player.SetNeedsObstacles (true, false);
			ResumeScrolling ();
		}
	}

	private void SetupSound()
	{
		_player.GetPlayerControl().OnActionStateChanged().Subscribe((state) => {
			if(state == PlayerActionState.kePlayerJumping)
				PlaySound(SoundManager.Instance.jump);
			else if(state == PlayerActionState.kePlayerSliding)
				PlaySound(SoundManager.Instance.dig);
		}).AddTo(_ambienceDisposable);

		_player.OnHitObstacle.Subscribe(_=>{
			PlaySound(SoundManager.Instance.hit);
		}).AddTo(_ambienceDisposable);

		OnScrollStateChanged.Where(_=>!SoundManager.Instance.IsMuted()).Subscribe((state) => {
			if(state == ScrollState.eScrollState_Pause)
				SoundManager.Instance.PauseMusic();
			else if(state == ScrollState.eScrollState_Play)
				SoundManager.Instance.PlayMusic(SoundManager.Instance.bgMusic, true);
			else if(state == ScrollState.eScrollState_Stop)
				SoundManager.Instance.Stop();
		}).AddTo(_ambienceDisposable);
	}

	private void PlaySound(SoundManager.Sound sound)
	{
		if (!SoundManager.Instance.IsMuted()) {
			SoundManager.Instance.PlaySound (sound, true, 1);
		}
	}

	public void StartStory()
	{
		_ambManager.Environment.gameObject.transform.localScale = new Vector3 (.5f, .5f, .5f);
	}

	public void EndStory()
	{
		_ambManager.Environment.gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
	}
}
