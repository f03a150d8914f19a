/*
 * Counts one round's statistics: obstacles cleared by jumping or digging, hits, distance and
 * per-type collectables. Init subscribes to player, trigger, hit and measurement streams and
 * republishes running counts through its subjects. Reset zeroes the counts without touching
 * subscriptions, and Deinit disposes everything Init subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UniRx;

public class GameStats {

	private ulong _digs;
	private ulong _jumps;
	private ulong _hits;
	private float _distance;
	/// <summary>
	/// One counter per collectable type, indexed through GameHelpers.GetCollectableIndexForName.
	/// </summary>
	private ulong[] _collectables = new ulong[8];
	private string _lastCollectableName = string.Empty;

	private Subject<ulong> _onObstacleCleared = new Subject<ulong>();
	private Subject<ulong> _onPlayerHit = new Subject<ulong>();
	private Subject<ulong> _onCollect = new Subject<ulong>();
	private CompositeDisposable _observers;

	public IObservable<ulong> OnObstacleClearCountUpdated {
		get {
			return _onObstacleCleared.AsObservable();
		}
		set {
			;
		}
	}

	public IObservable<ulong> OnPlayerHitCountUpdated {
		get {
			return _onPlayerHit.AsObservable();
		}
		set {
			;
		}
	}

	public IObservable<ulong> OnCollectionCountUpdated {
		get {
			return _onCollect.AsObservable();
		}
		set {
			;
		}
	}

	public ulong ObstaclesClearedCount {
		get {
			// Equals the Jumps + Digs total posted to the leaderboard.
			return _jumps + _digs;
		}
		set {
			;
		}
	}

	public ulong Digs {
		get{ 
			return _digs;
		}
		set{ 
			;
		}
	}

	public ulong Jumps {
		get{ 
			return _jumps;
		}
		set{ 
			;
		}
	}

	public ulong Hits {
		get{ 
			return _hits;
		}
		set{ 
			;
		}
	}

	public float Distance {
		get{ 
			return _distance;
		}
		set{ 
			;
		}
	}

	public string LastCollectableName {
		get{ 
			return _lastCollectableName;
		}
		set{ 
			;
		}
	}

	public GameStats() {
		Reset();
	}

	public void Deinit() {
		_observers.Dispose();
	}

	public void Init(IPlayerControl pc, IObservable<Collider2D> onObstaclePassedTrigger,
                    IObservable<Collider2D> onCollectableCollected, IObservable<int> hitObservable,
                    ScrollingMeasurements measurements) {
		Reset();
		_observers = new CompositeDisposable();

		// Passes map to 1 and hits to -1. The scan starts at 1, resets to -1 on a hit, and
		// otherwise adds 1 until reaching 1, where it stays. Only values of 1 count. Trace: pass →
		// 1 counted; hit → -1; pass → 0 not counted; pass → 1 counted. Zip pairs the nth counted
		// clear with the nth jump or slide to decide which counter to increase.
		onObstaclePassedTrigger.Select(_ => 1)
            .Merge(hitObservable.Select(_ => -1))
			.Scan(1, (int acc, int val) => {
				if (val < 0) {
					return val;
				}
				return acc == 1 ? acc : acc + val;
			})
			.Where(x => x == 1)
			.Zip(pc.OnActionStateChanged().Where(JumpOrSlide), (cleared, action) => {
				if (action == PlayerActionState.kePlayerJumping) {
					_jumps++;
				} else if (action == PlayerActionState.kePlayerSliding) {
					_digs++;
				}
				return _jumps + _digs;
			})
            .Subscribe(x => {                
				_onObstacleCleared.OnNext(x);
			})
            .AddTo(_observers);

		hitObservable.Subscribe(_ => {
            _hits++;
			_onPlayerHit.OnNext(_hits);
		})
        .AddTo(_observers);

		measurements.OnDistanceTravelledChanged().Subscribe(x => {
			_distance = x;
		})
        .AddTo(_observers);

		// Records the collected object's name and publishes that type's new count.
		onCollectableCollected.Do(x => {
			_lastCollectableName = x.gameObject.name;
			_onCollect.OnNext(AddCollection(_lastCollectableName));
		})
        .Subscribe()
        .AddTo(_observers);
    }
  
	/// <summary>
	/// Subscriptions remain active; only counters and the last name are cleared.
	/// </summary>
	public void Reset() {
		_jumps = _digs = _hits = 0;
		_distance = 0;
		_lastCollectableName = string.Empty;
        for (int i = 0; i < _collectables.Length; i++) {
            _collectables[i] = 0;
        }
	}

    private bool JumpOrSlide(PlayerActionState state) {
        return state == PlayerActionState.kePlayerJumping || state == PlayerActionState.kePlayerSliding;
    }
    
    private ulong AddCollection(string name) {
        var index = GameHelpers.GetCollectableIndexForName(name);
        _collectables[index] += 1;
        return _collectables[index];
    }

    public ulong GetCollectableCount(string name) {
        var index = GameHelpers.GetCollectableIndexForName(name);
        return _collectables[index];
    }
    
    public ulong GetCollectableCount(int i) {
        return _collectables[i];
    }

}
