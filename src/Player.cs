/*
 * Connects the player object to the game's scrolling and to the current ambience's rabbit. Start
 * forwards scroll extents and speed from ScrollingMeasurements to this object's ObjectScrolling.
 * On each ambience setup it also forwards them to that ambience's obstacle scroller, and drops
 * those links on ambience destroy. Speed changes also recompute the rabbit's jump and fly times.
 * Reset puts the player back at its start and follows the measured scroll state until a same-layer
 * collider enters the stop trigger. Then this object stops and obstacle scrolling starts after a
 * one-second delay.
 */
using UnityEngine;
using System;

using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(ScrollingMeasurements))]
[RequireComponent(typeof(ObjectScrolling))]
public class Player : MonoBehaviour {
	public Vector3 _playerStartPosition;

	[SerializeField] private ObservableTrigger2DTrigger _stopScrollingTrigger;
	[SerializeField] private ObservableTrigger2DTrigger _endScrollTrigger;

	[SerializeField] private AmbienceManager _ambienceMgr;
	/// <summary>
	/// Built fresh on each ambience setup and disposed on ambience destroy, so obstacle links never
	/// outlive their ambience.
	/// </summary>
	private CompositeDisposable _ambienceDisposables;

	/// <summary>
	/// Holds the scroll-state link made in Reset; cleared when the stop trigger fires or the end
	/// trigger is left.
	/// </summary>
	private CompositeDisposable _playerRunDisposables = new CompositeDisposable();
	private ScrollingMeasurements _measurements;
	private ObjectScrolling _objectScrolling;

	/// <summary>
	/// Read through the ambience manager on every access, so it always reaches the current
	/// ambience's objects; the setter does nothing.
	/// </summary>
	private Scrolling _obstacles {
		get { return _ambienceMgr.ObstaclesScrolling; }
		set { }
	}

	private bool _needsObstacles = true;
	private IPlayerControl _playerControl {
		get { return _ambienceMgr.Rabbit.PlayerControl; }
		set { }
	}
	private IPlayerAnimation _playerAnimation {
		get { return _ambienceMgr.Rabbit.PlayerAnimation; }
		set { }
	}

	public Transform DigFollowTransform {
		get { return _ambienceMgr.Rabbit.HitTrigger.gameObject.transform; }
		set {}
	}

	public IObservable<Collider2D> OnHitObstacle {
		get { return _ambienceMgr.Rabbit.OnHitObstacle; }
		set {}
	}

	public IObservable<Collider2D> OnHitCollectable {
		get { return _ambienceMgr.Rabbit.OnHitCollectable; }
		set {}
	}

	void Awake() {
		_measurements = GetComponent<ScrollingMeasurements>();
		_objectScrolling = GetComponent<ObjectScrolling>();
		_playerStartPosition = transform.position;
	}

	void Start () {
		_measurements.OnScrollExtentsChanged().Subscribe(x=> {
			// The player's own scroll range is 2 units wider on x than the measured extents.
			_objectScrolling.SetScrollExtents(x + new Vector3(2,0,0));
		});
		_measurements.OnScrollSpeedChanged().Do(x => { 
			// This object scrolls at half the measured speed, while obstacles get the full speed.
			_objectScrolling.SetScrollSpeed(x / 2.0f);
			UpdateActionParams(x); 
		}).Subscribe();

		// Reset touches the obstacle scroller, so the ambience manager must already supply one
		// when Start runs.
		Reset();

		_ambienceMgr.OnAmbienceSetup.Subscribe(_ => {
			transform.position = _playerStartPosition;

			// A new container is needed because the previous one was disposed on the last ambience
			// destroy.
			_ambienceDisposables = new CompositeDisposable();
			_measurements.OnScrollExtentsChanged().Subscribe(x => {
				_obstacles.SetScrollExtents(x);
			}).AddTo(_ambienceDisposables);

			_measurements.OnScrollSpeedChanged().Subscribe(x=> {
				_obstacles.SetScrollSpeed(x);
			}).AddTo(_ambienceDisposables);

			_measurements.OnReset().Subscribe(x => { 
				_obstacles.Reset(x); 
			}).AddTo(_ambienceDisposables);
		});

		_ambienceMgr.OnAmbienceDestroy.Subscribe(_ => { 
			// Relies on an ambience setup having run first, since that is where the container is
			// created.
			_ambienceDisposables.Dispose(); 
		});
	}

	/// <summary>
	/// Maps speed linearly onto jump and fly times. For example, with a start speed of 10, a max of
	/// 20, a jump start time of 1.0 and a jump max time of 0.6, a speed of 15 gives spdDiff 5 and
	/// jumpTimeDiff 5*0.4/10 = 0.2, so the jump time is 0.8. Speeds at or below the start speed
	/// keep the start times.
	/// </summary>
	void UpdateActionParams(float speed) {
		float newJumpTime = GameConstants.kJumpTimeStart;
		float newFlyTime = GameConstants.kFlyTimeStart;
		if(speed > GameConstants.kBaseStartSpeed) {
			float diffTotal = GameConstants.kBaseMaxSpeed - GameConstants.kBaseStartSpeed;
			float spdDiff = speed - GameConstants.kBaseStartSpeed;

			float jumpTimeDiff = spdDiff * (newJumpTime - GameConstants.kJumpTimeMax) / diffTotal;
			float flyTimeDiff = spdDiff * (newFlyTime - GameConstants.kFlyTimeMax) / diffTotal;

			newJumpTime = GameConstants.kJumpTimeStart - jumpTimeDiff;
			newFlyTime = GameConstants.kFlyTimeStart - flyTimeDiff;
		}

		_playerControl.SetJumpTime(newJumpTime);
		_playerControl.SetFlyTime(newFlyTime);
		// Scales the action clips so their fixed duration fits the whole jump plus the hold time.
		_playerAnimation.SetActionTimeScale(	GameConstants.kJumpSlideAnimationTimeDuration / (newJumpTime + newFlyTime) );
	}
	
	public void SetNeedsObstacles(bool needsObstacles, bool completeScroll = false) {
		_needsObstacles = needsObstacles;

		if(_needsObstacles) {
			StartObstacleScrolling();
		} else if(!_needsObstacles) {
			// With false, obstacles are reset at once, and completeScroll is passed through.
			_obstacles.Reset(completeScroll);
		}
	}

	public void Die() {
		_playerControl.Die();

		// Obstacles stop now and are reset after the same delay the death animation waits before
		// fading.
		LeanTween.delayedCall(GameConstants.time_killAlphaDelay, () => _obstacles.Reset(false));
		_obstacles.SetScrollState(ScrollState.eScrollState_Stop);
	}

	public void Reset() {
		transform.position = _playerStartPosition;
		_obstacles.Reset(false);
		_objectScrolling.Reset(false);
		_objectScrolling.SetScrollState(ScrollState.eScrollState_Play);

		// Each Reset adds a new link; it lives until the stop trigger clears the container.
		_measurements.OnScrollStateChanged().Subscribe(x=> { 
			_objectScrolling.SetScrollState(x); }
		).AddTo(_playerRunDisposables);
		
		// First() handles only the first same-layer entry per Reset; AddTo(this) ends it with this
		// GameObject.
		_stopScrollingTrigger
			.OnTriggerEnter2DAsObservable()
				.Where(IsTargetLayer)
				.First()
					.Subscribe(col=> { 
						_playerRunDisposables.Clear(); 
						_objectScrolling.SetScrollState(ScrollState.eScrollState_Stop); 
						StartObstacleScrolling();
					}).AddTo(this);
	}

	private bool IsTargetLayer(Collider2D c) {
		return c.gameObject.layer == gameObject.layer;
	}

	/// <summary>
	/// Returns a hot stream: it emits true and completes when a same-layer collider leaves the end
	/// trigger. A caller must subscribe before that happens, or it misses the value.
	/// </summary>
	public IObservable<bool> ScrollToStart() {
		Subject<bool> atStart = new Subject<bool>();
		_objectScrolling.SetScrollState(ScrollState.eScrollState_Play);
		_playerControl.Run();
		
		_endScrollTrigger
			.OnTriggerExit2DAsObservable()
				.Where(x=> x.gameObject.layer == this.gameObject.layer)
					.First()
						.Do(_=> { _playerRunDisposables.Clear(); atStart.OnNext(true); })
						.Subscribe(_ => atStart.OnCompleted());

		return atStart.AsObservable();
	}

	void StartObstacleScrolling() {
		if(_needsObstacles) {
			// _needsObstacles is checked when the call is scheduled, not when the one-second delay
			// ends.
			LeanTween.delayedCall(1.0f, _=> _obstacles.SetScrollState(_measurements.GetScrollState()));
		}
	}

	public IPlayerControl GetPlayerControl() { return _playerControl; }
	public ScrollingMeasurements GetScrollingMeasurements() { return _measurements; }
}
