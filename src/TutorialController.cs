/*
 * Runs the interactive tutorial as a chain of steps indexed by _tutorialStep. StartTutorial sets
 * the global tutorial flags, invincibility and scrolling, then PlayTutorialStep performs the
 * current step. Each step finishes by calling PlayNextStep once a touch, a player action state, a
 * tween or a cleared obstacle arrives. Thumb and arrow visuals use LeanTween, and their handles
 * are kept so the tweens can be cancelled. When the index passes the last step, EndTutorial
 * restores the flags and emits on OnTutorialComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;



public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// The values double as indices into _messages. keStepMax has no message and ends the tutorial
    /// through the default branch.
    /// </summary>
    enum TutorialStep
    {
        kePlaceThumbJump = 0,
        keLearnJump,
        keJumpConfirmation,
        kePlaceThumbSlide,
        keLearnSlide,
        keSlideConfirmation,
        keJumpTest,
        keSlideTest,
        keAllSet,
        keReadyToPlay,
        keStepMax
    };

    [SerializeField]
    GameObject _rightThumbGO;
    [SerializeField]
    GameObject _leftThumbGO;
    [SerializeField]
    Text _messageTxt;
    [SerializeField]
    GameObject _rightArrow1GO;
    [SerializeField]
    GameObject _rightArrow2GO;
    [SerializeField]
    GameObject _leftArrow1GO;
    [SerializeField]
    GameObject _leftArrow2GO;
    [SerializeField]
    TouchController _touchCtrl;
    [SerializeField]
    GameController _gameCtrl;
    [SerializeField]
    Player _player;
    [SerializeField]
    GameObject _loginPanelPF;
    [SerializeField]
    Canvas _tutorialCavas;
    [SerializeField]
    AmbienceManager _ambienceMgr;
    /// <summary>
    /// Obstacles start position.
    /// </summary>
    [SerializeField]
    Transform _obstacleStart;
    private Vector3 _rightArrow1Pos;
    private Vector3 _rightArrow2Pos;
    private Vector3 _leftArrow1Pos;
    private Vector3 _leftArrow2Pos;

    /// <summary>
    /// Delay in seconds used before advancing from the confirmation and readiness steps, and before
    /// switching on or restoring test obstacles.
    /// </summary>
    private float kNextStepDelay = 0.8f;
    private CompositeDisposable _ambienceDisposables;


    /// <summary>
    /// Indexed by the current step value, so the entry order must follow TutorialStep. Entries 0 to
    /// 9 cover kePlaceThumbJump through keReadyToPlay.
    /// </summary>
    private string[] _messages = new string[] {
            "Place your thumbs in the circle!",
            "Pinch-in to jump...",
            "Together goes high!",
            "Okay, thumbs back on the circles!",
            "Pinch-out to dig...",
            "Away goes low!",
            "Jump like a jaguar!",
            "Dive like a... dragon?",
            "Awesome!",
            "You've got skills! Let's begin the run!"
    };

    /// <summary>
    /// Cycled by the hit counter set up in Start: the first, second and third hits show entries 1,
    /// 2 and 0, and then the cycle repeats.
    /// </summary>
    private string[] tryMessages = new string[] {
        "You can do it!",
        "Hitting them hurts!",
        "Ouch! Right on the nose!"
    };

    private const string kJumpObstacleTag = "Obstacle_Jump_tutorial";
    private const string kSlideObstacleTag = "Obstacle_Slide_tutorial";

	/// <summary>
	/// Filled by MoveArrows in the order right 1, right 2, left 1, left 2, and cancelled together
	/// by SetEnableArrows(false).
	/// </summary>
	private LTDescr[] _arrowTweens = new LTDescr[4];

    /// <summary>
    /// Holds the two endless thumb rotations added by setThumbRotation(true) until a later stop
    /// removes them.
    /// </summary>
    private List<LTDescr> _thumbRotationTweens = new List<LTDescr>();

	int _tutorialStep = 0;

    /// <summary>
    /// Holds the obstacle-clear subscriptions of the jump and slide test steps.
    /// </summary>
    CompositeDisposable _tutorialObservers = new CompositeDisposable();

    Subject<bool> _tutorialComplete = new Subject<bool>();

    GameObject _loginPanelGO;
    GameStats _gameStats;

    public IObservable<bool> OnTutorialComplete
    {
        get
        {
            return _tutorialComplete.AsObservable();
        }
        // Assignments are ignored; callers can only subscribe.
        set { }
    }

    void Start()
    {
        _tutorialCavas.enabled = false;
        _gameStats = _gameCtrl.GetGameStats();

        // A new disposable group is created for each ambience setup and disposed when that
        // ambience is destroyed, so the hit subscriptions do not outlive it.
        _ambienceMgr.OnAmbienceSetup.Subscribe(__ =>
        {
            _ambienceDisposables = new CompositeDisposable();

            _obstacles = _ambienceMgr.ObstaclesScrollingGroup;
            // Each hit maps to 1, and the accumulator runs on every hit, writing the try message
            // as a side effect. The running count wraps at 3, so the first hit shows entry 1.
            _player.OnHitObstacle.Select(_ => 1)
                                 .Aggregate(0, (acc, hit) =>
                                 {
                                     acc = (acc + hit) % 3;
                                     _messageTxt.text = tryMessages[acc];
                                     return acc;
                                 })
                                 .Subscribe()
                                 .AddTo(_ambienceDisposables);
        });

        _ambienceMgr.OnAmbienceDestroy.Subscribe(_ =>
        {
            _ambienceDisposables.Dispose();
        });

        // The starting positions are saved so SetEnableArrows can put the arrows back before each
        // new ping-pong tween starts.
        _rightArrow1Pos = _rightArrow1GO.transform.position;
        _rightArrow2Pos = _rightArrow2GO.transform.position;
        _leftArrow1Pos = _leftArrow1GO.transform.position;
        _leftArrow2Pos = _leftArrow2GO.transform.position;
    }

    /// <summary>
    /// Jump uses normal scale and slide flips the arrows horizontally. Any other step only enables
    /// and repositions the arrows without starting tweens.
    /// </summary>
    private void AnimateArrows(TutorialStep type)
    {
        SetEnableArrows(true);
        if (type == TutorialStep.keLearnJump)
        {            
            _rightArrow1GO.transform.localScale = Vector3.one;
            _rightArrow2GO.transform.localScale = Vector3.one;
            _leftArrow1GO.transform.localScale = Vector3.one;
            _leftArrow2GO.transform.localScale = Vector3.one;
            MoveArrows();
            
        } else if (type == TutorialStep.keLearnSlide)
        {
            Vector3 xflip = new Vector3(-1f, 1f, 1f);
            _rightArrow1GO.transform.localScale = xflip;
            _rightArrow2GO.transform.localScale = xflip;
            _leftArrow1GO.transform.localScale = xflip;
            _leftArrow2GO.transform.localScale = xflip;
            MoveArrows();
        }
    }

	/// <summary>
	/// Starting adds two endless half-turn rotations over 2 seconds, the left thumb by +180 degrees
	/// and the right by -180. Stopping cancels and removes the two oldest entries in the list.
	/// </summary>
	void setThumbRotation(bool start)
	{
		if (start) 
        {
			_thumbRotationTweens.Add(LeanTween.rotateZ (_leftThumbGO, _leftThumbGO.transform.localRotation.eulerAngles.z + 180, 2.0f).setRepeat(-1));
			_thumbRotationTweens.Add(LeanTween.rotateZ (_rightThumbGO, _rightThumbGO.transform.localRotation.eulerAngles.z - 180, 2.0f).setRepeat(-1));
		}
        else
        {
			LeanTween.cancel (_thumbRotationTweens [0].id);
			_thumbRotationTweens.RemoveAt (0);
			LeanTween.cancel (_thumbRotationTweens [0].id);
			_thumbRotationTweens.RemoveAt (0);
		}

	}

    /// <summary>
    /// Pops both thumbs in from zero scale with an elastic 1-second tween and shows the current
    /// step's message when the left tween starts. The returned observable emits true once and
    /// completes when the left thumb's tween finishes.
    /// </summary>
    private IObservable<bool> AnimateThumbsPlaceHolders()
    {
        var onComplete = new Subject<bool>();

        ClearMessage();
        _rightThumbGO.transform.localScale = Vector3.zero;
        _leftThumbGO.transform.localScale = Vector3.zero;
        SetEnableThumbs(true);
        LeanTween.scale(_rightThumbGO, Vector3.one, 1.0f).setEaseOutElastic();
        LeanTween.scale(_leftThumbGO, Vector3.one, 1.0f).setOnStart(() =>{
            UpdateMessage();
        }).setEaseOutElastic().setOnComplete((System.Object _) => 
        {
            onComplete.OnNext(true);
            onComplete.OnCompleted();    
            });
        return onComplete.AsObservable();
    }

    private void SetEnableThumbs(bool isEnabled)
    {
        _leftThumbGO.SetActive(isEnabled);
        _rightThumbGO.SetActive(isEnabled);

		// Each show adds two rotation tweens and each hide cancels the two oldest, so hides pair
		// off with earlier shows.
		if(!isEnabled) {
			setThumbRotation (false);
		}else {
			setThumbRotation (true);
		}
     
    }

    private void SetEnableArrows(bool isEnable)
    {
        // Enabling restores the saved positions so repeated ping-pong tweens do not drift.
        // Disabling cancels the four stored tweens, so MoveArrows must have run first.
        if (isEnable)
        {
            _rightArrow1GO.transform.position = _rightArrow1Pos;
            _rightArrow2GO.transform.position = _rightArrow2Pos;
            _leftArrow1GO.transform.position = _leftArrow1Pos;
            _leftArrow2GO.transform.position = _leftArrow2Pos;
        } else
        {
            for (int i = 0; i < _arrowTweens.Length; i++)
            {
                LeanTween.cancel(_arrowTweens[i].id);
            }
        }
        _rightArrow1GO.SetActive(isEnable);
        _rightArrow2GO.SetActive(isEnable);
        _leftArrow1GO.SetActive(isEnable);
        _leftArrow2GO.SetActive(isEnable);
    }

    private void MoveArrows()
    {
        // The right arrows swing 50 units right and the left arrows 50 units left, taking 0.3
        // seconds each way and repeating until cancelled.
        _arrowTweens[0] = LeanTween.moveX(_rightArrow1GO, _rightArrow1GO.transform.position.x + 50.0f, 0.3f).setLoopPingPong();
        _arrowTweens[1] = LeanTween.moveX(_rightArrow2GO, _rightArrow2GO.transform.position.x + 50.0f, 0.3f).setLoopPingPong();
        _arrowTweens[2] = LeanTween.moveX(_leftArrow1GO, _leftArrow1GO.transform.position.x - 50.0f, 0.3f).setLoopPingPong();
        _arrowTweens[3] = LeanTween.moveX(_leftArrow2GO, _leftArrow2GO.transform.position.x - 50.0f, 0.3f).setLoopPingPong();
    }

    private void ClearMessage()
    {
        _messageTxt.text = String.Empty;
    }

    private void UpdateMessage()
    {
        _messageTxt.text = _messages[_tutorialStep];
    }

    private void PlayTutorialStep()
    {
        // The int index is cast directly, so any value above keReadyToPlay, including keStepMax,
        // falls to the default branch.
        TutorialStep step = (TutorialStep)_tutorialStep;

        switch (step)
        {
            case TutorialStep.kePlaceThumbJump:
                // Waits for the thumbs to finish appearing, then advances only on the first
                // two-touch event.
                AnimateThumbsPlaceHolders().Subscribe(_=>{
                    _touchCtrl.GetTwoTouchObservable().First().Subscribe( x => {
                        PlayNextStep();
                    });
                });
                break;
            case TutorialStep.keLearnJump:
                UpdateMessage();
                AnimateArrows(TutorialStep.keLearnJump);
			    // Advances one second after the player first enters the jumping state.
			    CheckActionState(PlayerActionState.kePlayerJumping);
                break;
            case TutorialStep.keJumpConfirmation:
                UpdateMessage();
                // The thumbs hide at once and the arrows after 0.8 seconds; the next step follows
                // 0.3 seconds later.
                SetEnableThumbs(false);
                LeanTween.delayedCall(kNextStepDelay, (System.Object _) => {
                    SetEnableArrows(false);
                    LeanTween.delayedCall(0.3f, (System.Object __) => {
                        PlayNextStep();
                    });
                });
                break;
            case TutorialStep.kePlaceThumbSlide:
                AnimateThumbsPlaceHolders().Subscribe(_ => {
                    UpdateMessage();
                    _touchCtrl.GetTwoTouchObservable().First().Subscribe(x => {
                        PlayNextStep();
                    });
                });
                break;
            case TutorialStep.keLearnSlide:                
                UpdateMessage();
                AnimateArrows(TutorialStep.keLearnSlide);
			    CheckActionState(PlayerActionState.kePlayerSliding);
                break;
            case TutorialStep.keSlideConfirmation:
                UpdateMessage();
                SetEnableThumbs(false);
                LeanTween.delayedCall(kNextStepDelay, (System.Object _) => {
                    SetEnableArrows(false);
                    LeanTween.delayedCall(0.3f, (System.Object __) => {
                        PlayNextStep();
                    });
                });
                break;
            case TutorialStep.keJumpTest:
                // Once the thumbs have appeared, a tutorial obstacle is placed and obstacles are
                // switched on after 0.8 seconds. The jump arrows animate in the meantime.
                AnimateThumbsPlaceHolders().Subscribe(_ => {
                    FilterObstacles();
                    LeanTween.delayedCall(kNextStepDelay, (__) => {
                        _player.SetNeedsObstacles(true, false);
                        SetEnableThumbs(false);
                    });
                });
			    AnimateArrows(TutorialStep.keLearnJump);
			    // The first clear-count update while the tutorial flag is set ends the test.
			    // Obstacles are switched off, the arrows are hidden and the next step plays after
			    // 0.3 seconds, while the obstacle's hidden first child is shown again after 0.8
			    // seconds.
			    _gameStats.OnObstacleClearCountUpdated.Where(_ => GlobalGameState.isTutorial).First().Subscribe(x => {
                    LeanTween.delayedCall(kNextStepDelay, () => {
                        if (null != _obstacle)
                        {
                            _obstacle.transform.GetChild(0).gameObject.SetActive(true);
                            _obstacle = null;
                        }
                    });
				    _player.SetNeedsObstacles (false, true);
				    SetEnableArrows (false);
				    LeanTween.delayedCall (0.3f, (System.Object __) => {
					    PlayNextStep ();
				    });
			    }).AddTo(_tutorialObservers);
                break;
            case TutorialStep.keSlideTest:
                // Follows the same flow as keJumpTest, with slide arrows and the slide obstacle
                // chosen by FilterObstacles.
                AnimateThumbsPlaceHolders().Subscribe(_ => {
                    FilterObstacles();
                    LeanTween.delayedCall(kNextStepDelay, (__) => {
                        _player.SetNeedsObstacles(true, false);
                        SetEnableThumbs(false);
                    });
                });
			    AnimateArrows(TutorialStep.keLearnSlide);
			    _gameStats.OnObstacleClearCountUpdated.Where(_ => GlobalGameState.isTutorial).First().Subscribe(_ => {
                    LeanTween.delayedCall(kNextStepDelay, () => {
                        if (null != _obstacle)
                        {
                            _obstacle.transform.GetChild(0).gameObject.SetActive(true);
                            _obstacle = null;
                        }
                    });
				    _player.SetNeedsObstacles (false, true);
				    SetEnableArrows (false);
				    LeanTween.delayedCall (0.3f, (System.Object __) => {
					    PlayNextStep ();
				    });
			    }).AddTo(_tutorialObservers);
                break;
            case TutorialStep.keAllSet:
                UpdateMessage();
                // These two steps only show their message and advance after 0.8 seconds. After
                // keReadyToPlay the index becomes keStepMax and the tutorial ends.
                LeanTween.delayedCall(kNextStepDelay, (System.Object _) => {
                    PlayNextStep();
                });
                break;
            case TutorialStep.keReadyToPlay:
                UpdateMessage();
                LeanTween.delayedCall(kNextStepDelay, (System.Object _) => {
                    PlayNextStep();
                });
                break;
            default:
                EndTutorial();
                break;
        }

    }

	private void CheckActionState(PlayerActionState inState) 
    {
		// Only the first matching state counts; later changes to the same state do not advance
		// again.
		_player.GetPlayerControl ().OnActionStateChanged().Where ( state => state == inState).First().Subscribe(_=>
        {
            LeanTween.delayedCall (1.0f, (System.Object _2) => {
				PlayNextStep ();
			});
		});
	}

    private void PlayNextStep()
    {
        // The increment comes first, so each callback advances exactly one step before the new
        // step plays.
        _tutorialStep++;
        PlayTutorialStep();
    }

	private void FilterObstacles()
    {
		string tag = string.Empty;
		// Any step other than keJumpTest selects the slide tag; the two test steps are the
		// callers.
		if (_tutorialStep == (int)TutorialStep.keJumpTest) {
			tag = kJumpObstacleTag;
		} else {
			tag = kSlideObstacleTag;
		}
		Scrolling scroll = GetObjectFromPoolWithTag(tag, PoolType.eFree);
		// The obstacle is kept so that its first child, hidden here, can be shown again after the
		// test's clear.
		_obstacle = scroll.gameObject;
		_obstacle.SetActive (true);
        _obstacle.transform.GetChild(0).gameObject.SetActive(false);
	}

    /// <summary>
    /// Scrolling group of the current ambience, assigned on each ambience setup and searched by
    /// GetObjectFromPoolWithTag.
    /// </summary>
    ObjectGroupScrolling _obstacles;

	/// <summary>
	/// Switches obstacles off and resets the group, then calls Get once for each object counted in
	/// the pool beforehand. Every object with the tag is moved to the obstacle start x, keeping its
	/// y and z. The last match is returned, or null when none match.
	/// </summary>
	private Scrolling GetObjectFromPoolWithTag(string tag, PoolType type)
    {
		_player.SetNeedsObstacles (false, false);
		_obstacles.Reset (false);
		Scrolling retScroll = null;
		Scrolling scroll = null;
		ObjectScrollingPool pool = _obstacles.ObjectPool;
		int poolCount = pool.Count (type);
		for (int i = 0; i < poolCount; i++) {
			scroll = pool.Get ();
			if (null != scroll && scroll.gameObject.tag == tag) {
				scroll.gameObject.transform.position = new Vector3 (_obstacleStart.position.x, scroll.transform.position.y, scroll.transform.position.z);
				retScroll = scroll;
			}
		}
		return retScroll;
	}

    GameObject _obstacle;

    public void StartTutorial()
    {
        // The global flags are set and obstacles switched off before scrolling starts. The step
        // index is reset so that a repeated tutorial begins at kePlaceThumbJump.
        GlobalGameState.ShouldShowCollectables = false;
        GlobalGameState.isTutorial = true;
        _tutorialCavas.gameObject.SetActive(true);
        _tutorialCavas.enabled = true;
        _player.SetNeedsObstacles(false, false);
        _gameCtrl.SetInvincibleMode(true);
        _gameCtrl.StartScrolling();
        _tutorialStep = 0;
        PlayTutorialStep();
    }

    private void EndTutorial()
    {
        // Undoes the flags, canvas and invincibility set by StartTutorial, then notifies
        // OnTutorialComplete subscribers.
        GlobalGameState.ShouldShowCollectables = true;
        GlobalGameState.isTutorial = false;
        _tutorialCavas.enabled = false;
        _tutorialCavas.gameObject.SetActive(false);
        _gameCtrl.SetInvincibleMode(false);
        _tutorialComplete.OnNext(true);
    }
}
