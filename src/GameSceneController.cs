/*
 * Wires the game scene's UI panels and controllers together in Start, then runs a round's
 * lifecycle: intro story, then tutorial or menu, StartGame, life losses, an optional revive offer
 * and EndGame. A private subject publishes the game state: true when a round starts and false once
 * the end-of-round camera move finishes. Score texts, stats panel, speed manager and ads all take
 * this stream through GameStateChanged. Stats and player data are read from GameController on each
 * access, not cached.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using System;

public class GameSceneController : MonoBehaviour {

	[SerializeField]
	private ScoreText _scoreText;
	[SerializeField]
	private EndGameScore _endGameScoreText;
    [SerializeField]
    private UINavigationBar _navbar;
	[SerializeField]
	private DebugStatsPanel _statsPanel;
    [SerializeField]
	private PausePlayCountdown _pausePlayCountdown;
	[SerializeField]
    private LifeSlots _lifeSlots;
	[SerializeField]
	private ScoreText _collectableCountText;
	[SerializeField]
	private GameObject _storyGO;
    [SerializeField]
    private UIRevivePanel _revivePanel;
    [SerializeField]
    private UIStorePanel _storePanel;

	[SerializeField]
	private GameController _gameCtrl;
    [SerializeField]
    private LoginController _loginCtrl;
    [SerializeField]
    private TutorialController _tutorialCtrl;
    [SerializeField]
    private CameraController _camCtrl;
    [SerializeField]
    private Animator _storyAnimator;
    [SerializeField]
    private GameObject _androidGO;
    [SerializeField]
    private Move _eagleMovement;
    [SerializeField]
    private PurchaseManager _purchaseMgr;
    [SerializeField]
    private Admob _adMob;

    /// <summary>
    /// Emits true in StartGame and false in EndGame after ReverseHitDrag completes. It is handed to
    /// the other components during Start.
    /// </summary>
    private Subject<bool> _gameStateChanged = new Subject<bool>();
    private bool _needsToShowStory = true;
    /// <summary>
    /// Counts only rounds that ended while ads were not blocked; ShowAd uses it for ad spacing.
    /// </summary>
    private int _gamesPlayed;

    private SpeedManager _speedManager;
    private ILeaderboard _leaderboard;
    private PlayServicesAchievements _achievements;
    private PlayServicesStorage _storage;

    private UIPanel _activePanel;
    /// <summary>
    /// Cleared in StartGame and set when the revive panel is offered, so each round offers at most
    /// one revive.
    /// </summary>
    private bool _revivalChanceUsed;

    public IObservable<bool> GameStateChanged {
        get {
            return _gameStateChanged.AsObservable();
        }
    }

    /// <summary>
    /// Each read goes through GameController; assignments are discarded.
    /// </summary>
    private GameStats _gameStats {
        get {
            return _gameCtrl.GetGameStats();
        }
        
        set {
            ;
        }
    }
    

    private PlayerGameData _playerGameData {
        get {
            return _gameCtrl.GetPlayerGameData();
        }
        
        set {
            ;
        }
    }

    private void Awake() {
    }

    void Start () {
        Login();
        SetupOneSignal();
        _navbar.Hide();
        StartCoroutine(WaitForStoryAnimationToComplete());

        _androidGO.SetActive(true);
        _achievements = _androidGO.GetComponent<PlayServicesAchievements>();
        _storage      = _androidGO.GetComponent<PlayServicesStorage>();

        
        _speedManager = new SpeedManager(_gameCtrl, GameStateChanged);
        _leaderboard = new PlayServicesLeaderboard();

        // Uses _storage, so it must stay after the GetComponent call that assigns it.
        _playerGameData.OnCloudSave.Subscribe(data => {
            _storage.Save(data);
        });

        _scoreText.Init(_gameStats.OnObstacleClearCountUpdated, GameStateChanged, null);
        // Only life losses with index 0 or 1 drive the score drag.
        _scoreText.SetDrag(_gameCtrl.OnLifeLost.Where(x => x < 2), _camCtrl.HitDragScreenDistance);

        _endGameScoreText.Init(_gameStats, _playerGameData, GameStateChanged);

        _collectableCountText.Init(_gameStats.OnCollectionCountUpdated, GameStateChanged, () => {
            return SpriteCache.GetCollectableSprite(_gameStats.LastCollectableName);
        });
        _collectableCountText.SetDrag(_gameCtrl.OnLifeLost.Where(x => x < 2), _camCtrl.HitDragScreenDistance);

        _gameCtrl.OnLifeLost.Subscribe(LifeLost);
        _navbar.Init(_leaderboard, _achievements, _playerGameData);

        // The panel hides either way. On success, the extra life and the player revive wait until
        // the slot's restore animation finishes. On refusal, the round ends.
        _revivePanel.OnRevivalAttempted.Subscribe(x => {
            _revivePanel.Hide();
            if (x) {
                _lifeSlots.OnLifeRevived().Subscribe(_ => {
                    _gameCtrl.AddLife(1);
                    _gameCtrl.RevivePlayer();
                });
            } else {
                EndGame();
            }
        });
        _tutorialCtrl.OnTutorialComplete.Subscribe(OnTutorialComplete);
        _navbar.OnHideShowNavbarPanel.Subscribe(show => {
            if (!show) {
                _endGameScoreText.gameObject.SetActive(false);
            } else {
                _endGameScoreText.gameObject.SetActive(true);
            }
        });
        _purchaseMgr.OnGrantPurchase.Subscribe(_playerGameData.HandlePurchase);
        _purchaseMgr.OnRestorePurchase.Subscribe(_playerGameData.HandleRestore);
        _adMob.SetGameStateChanged(GameStateChanged);
        _statsPanel.Init(GameStateChanged, _gameStats, _playerGameData, _gameCtrl.OnDistanceTravelledChanged, _gameCtrl.OnScrollSpeedChanged);
    }

    public void Login() {
        // On success, the cloud save is loaded into the player data. On failure, the reason string
        // is shown to the player.
        _loginCtrl.Login((res, reason) => {
            if (res) {
                Debug.Log("Auth Succeeded");
                _storage.LoadGameData().Subscribe(gameData => {
                   _playerGameData.LoadFromCloud(gameData); 
                });
            } else {
                Debug.Log("Auth Failed");
                GameHelpers.ShowLoginError(reason);
            }
        });
    }

    private void SetupOneSignal() {
        OneSignal.StartInit(GameConstants.kOneSignalAppId)
           .HandleNotificationOpened(HandleNotificationOpened)
           .EndInit();
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
    }

    private IEnumerator WaitForStoryAnimationToComplete() {
        _gameCtrl.StartStory();
        _storyGO.SetActive(true);
        // Waits for the length of the story animator's first clip before ending the story.
        yield return new WaitForSeconds(_storyAnimator.runtimeAnimatorController.animationClips[0].length);
        _gameCtrl.EndStory();
        _storyGO.SetActive(false);

        // After the eagle plays, a player with HasCompletedTutorial > 0 sees the camera zoom in
        // after 0.25 s, then the navbar and last score. A player with 0 gets the reverse hit drag
        // and then the tutorial.
        _eagleMovement.Play(1.5f).Subscribe(_ => {
            if (_playerGameData.HasCompletedTutorial > 0) {
                LeanTween.delayedCall(0.25f, __ => {
                    _camCtrl.ZoomIn().Subscribe(x => {
                        _navbar.Show();
                        _endGameScoreText.Show();
                    });
                });
            } else {
                _camCtrl.ReverseHitDrag().Subscribe(__ => {
                    _tutorialCtrl.StartTutorial();
                });
            }
        });
    }

    /// <summary>
    /// Stats reset before true is emitted, so subscribers start from zero. Scrolling starts after
    /// the zoom-out, and only if it is stopped.
    /// </summary>
    public void StartGame() {
        _gameStats.Reset();
        _gameStateChanged.OnNext(true);
        _endGameScoreText.Hide();
        _navbar.Hide();
        _revivalChanceUsed = false;
        _lifeSlots.StartGame();

        _camCtrl.ZoomOut().Subscribe(_ => {
            if (_gameCtrl.GetScrollState() == ScrollState.eScrollState_Stop) {
                _gameCtrl.StartScrolling();
            }
        });
    }

    /// <summary>
    /// Logged-in players post Digs + Jumps to the leaderboard and update achievements. Otherwise
    /// stats are saved with isLocal true. Ground clearing and the ad run right away, while false is
    /// emitted only after the reverse hit drag. The navbar follows after half of
    /// time_killAlphaTime.
    /// </summary>
    private void EndGame() {
        bool loggedIn = _loginCtrl.IsLoggedIn();
        if (loggedIn) {
           _leaderboard.UpdateScore(_gameStats.Digs + _gameStats.Jumps);
           StartCoroutine(_achievements.UpdateAchievements(_gameStats, _playerGameData)); 
        }
         
        _playerGameData.UpdatePlayerStats(stats: _gameStats, isLocal: !loggedIn);
     


        
        _lifeSlots.gameObject.SetActive(false);
        _camCtrl.ReverseHitDrag().Subscribe(_ => {
            _camCtrl.ZoomIn().Subscribe();
            _gameStateChanged.OnNext(false);
            LeanTween.delayedCall(GameConstants.time_killAlphaTime/ 2f, () => {
                _navbar.Show();
            });
        });
        _gameCtrl.ClearGround();
        ShowAd();
    }

    /// <summary>
    /// Example: if kTurnsBetweenAds were 3, an end-game video could show after counted rounds 3, 6
    /// and 9, and only if a video is available.
    /// </summary>
    private void ShowAd() {
        if (!_playerGameData.BlockAds) {
            _gamesPlayed++;
            if (_gamesPlayed % GameConstants.kTurnsBetweenAds == 0 && AdsManager.IsEndGameVideoAvailable()) {
                AdsManager.ShowEndGameVideo();
            }
        }
    }
    
    /// <summary>
    /// Index kLives - 1 is the last life, and losing it stops scrolling. For earlier lives,
    /// scrolling pauses for 0.1 s, the camera hit effect plays outside the tutorial, and the ground
    /// is cleared. The end decision waits for the slot animation: revive offer if unused and a
    /// video is ready, otherwise EndGame.
    /// </summary>
    private void LifeLost(int index) {
        var end = false;
        if (index == GameConstants.kLives - 1) {
            end = true;
            _gameCtrl.StopScrolling(allLivesLost: end);
        } else {
            _gameCtrl.PauseScrolling();
            LeanTween.delayedCall(0.1f, _ => {
                _gameCtrl.ResumeScrolling();
            });
            if (!GlobalGameState.isTutorial) { // no zoom in during the tutorial
                _camCtrl.OnPlayerHit();
            }
            _gameCtrl.ClearGround();
        }

        _lifeSlots.OnLifeLost(index).Subscribe(_ => {
            if (end) {
                if (!_revivalChanceUsed && AdsManager.IsReviveVideoAvailable()) {
                    _revivalChanceUsed = true;
                    ShowPanel(_revivePanel, delay: 0.5f);
                } else {
                    EndGame();
                }
            } 
        });
    }

    /// <summary>
    /// _activePanel is set at once, even when showing the panel is delayed.
    /// </summary>
    private void ShowPanel(UIPanel panelToShow, float delay = 0f) {
        _activePanel = panelToShow;
        if (delay > 0f) {
            LeanTween.delayedCall(delay, _ => {
                panelToShow.Show();
            });
        } else {
            panelToShow.Show();
        }
    }

    public void GoToMainMenu() {
        _lifeSlots.Hide();
        _navbar.Show();
    }

    /// <summary>
    /// Marks the tutorial done. It then plays the transition, calls ReverseHitDrag for each
    /// transition value, and on completion stops scrolling and starts a normal round.
    /// </summary>
    private void OnTutorialComplete(bool x) {
        _playerGameData.HasCompletedTutorial = 1;
        _gameCtrl.PlayTutorialTransition().Do(_ => {
            _camCtrl.ReverseHitDrag();
        }).Subscribe(_ => {
            _gameCtrl.StopScrolling(allLivesLost: false);
            StartGame();
        });
    }

    /// <summary>
    /// Runs only when focus returns during play outside the tutorial. It pauses, hides the score,
    /// waits 1 s, runs the countdown, and resumes 1 s after the countdown emits.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (focus && !GlobalGameState.isTutorial && _gameCtrl.GetScrollState() == ScrollState.eScrollState_Play) {
            _pausePlayCountdown.gameObject.SetActive(true);
            _gameCtrl.OnAppResume(shouldPause: true);
            _scoreText.Hide();
            LeanTween.delayedCall(1f, () => {
                _pausePlayCountdown.Run().Subscribe(_ => {
                    LeanTween.delayedCall(1f, () => {
                        _gameCtrl.OnAppResume(shouldPause: false);
                        _scoreText.Show();
                    });
                });
            });
        }
    }

    /// <summary>
    /// The tutorial starts only after the camera zoom-out completes.
    /// </summary>
    public void ReplayTutorial() {
        _endGameScoreText.Hide();
        _scoreText.Hide();
        _navbar.Hide();
        _adMob.HideEndGameScreenNativeAds();
        _camCtrl.ZoomOut().Subscribe(_ => {
            _tutorialCtrl.StartTutorial();
        });
    }
}
