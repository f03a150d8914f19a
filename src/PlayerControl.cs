/*
 * Runs the rabbit's action state machine: idle, jumping, sliding, none and died. Every state
 * change is pushed on a stream that PlayerAnimation follows. Jump and Slide start only from idle
 * and only while control is enabled. Each tweens y away from the resting height by the jump
 * distance over half the jump time, holds for the fly time, then returns over half the jump time.
 * For example, a jump time of 0.8 and a fly time of 0.4 give 0.4 up, 0.4 held and 0.4 down.
 */
using UnityEngine;
using System;
using UniRx;

public class PlayerControl : MonoBehaviour, IPlayerControl {
	private float _flyingHeight;
	private bool _controlEnabled;
	private PlayerActionState _state;

	private LeanTweenType _jumpStartEaseType = LeanTweenType.easeOutSine;
	private LeanTweenType _jumpEndEaseType = LeanTweenType.easeInSine;
	private float _jumpTime = GameConstants.kJumpTimeStart;
	private float _flyTime = GameConstants.kFlyTimeStart;
	private float _jumpDistance = GameConstants.kJumpDistance;

	private Subject<PlayerActionState> _onActionStateChanged = new Subject<PlayerActionState>();

	private PlayerActionState ActionState {
		get { return _state; }
		// Every assignment notifies subscribers, even when the value is unchanged.
		set { _state = value; _onActionStateChanged.OnNext(value); }
	}

	void Start() {
		// Resting height is captured once in Start, and each action tween returns to it.
		_flyingHeight = transform.position.y;
	}

	public void Run() {
		if(!_controlEnabled)
			return;

		ActionState = PlayerActionState.kePlayerIdle;
	}

	public void Jump() {
		if(!_controlEnabled)
			return;

		if(ActionState != PlayerActionState.kePlayerIdle)
			return;

		ActionState = PlayerActionState.kePlayerJumping;

		LeanTween.moveY(gameObject, _flyingHeight + _jumpDistance, _jumpTime / 2.0f)
			.setOnComplete(_=> {
			LeanTween.moveY(gameObject, _flyingHeight, _jumpTime / 2.0f)
				.setEase(_jumpEndEaseType).setDelay(_flyTime)
					.setOnComplete(__ => ActionComplete());
			}).setEase(_jumpStartEaseType);
	}

	public void Slide() {
		if(!_controlEnabled)
			return;

		if(ActionState != PlayerActionState.kePlayerIdle)
			return;

		ActionState = PlayerActionState.kePlayerSliding;
		
		LeanTween.moveY(gameObject, _flyingHeight - _jumpDistance, _jumpTime / 2.0f)
			.setOnComplete(_=> {
			LeanTween.moveY(gameObject, _flyingHeight, _jumpTime / 2.0f)
				.setEase(_jumpEndEaseType).setDelay(_flyTime)
					.setOnComplete(__ => ActionComplete());
			}).setEase(_jumpStartEaseType);
	}

	public void SetJumpTime(float time) {
		_jumpTime = time;
	}

	public void SetFlyTime(float time) {
		_flyTime = time;
	}
	
	public float GetFlyTime() {
		return _flyTime;
	}

	public float GetJumpTime() {
		return _jumpTime;
	}

	public void ListenToControlInput(bool shouldListen) {
		_controlEnabled = shouldListen;

		// Enabling control sets idle through Run; disabling it sets none, which ActionComplete
		// will not override.
		if(_controlEnabled)
			Run();
		else
			ActionState = PlayerActionState.kePlayerNone;
	}

	public void ResetControlParams() {
		_jumpTime = GameConstants.kJumpTimeStart;
		_flyTime = GameConstants.kFlyTimeStart;
		_jumpDistance = GameConstants.kJumpDistance;
	}

	public IObservable<PlayerActionState> OnActionStateChanged() {
		return _onActionStateChanged.AsObservable();
	}

	public void Die() {
		// Sets died regardless of whether control is enabled; a tween still running finishes, but
		// ActionComplete then leaves died in place.
		ActionState = PlayerActionState.kePlayerDied;
	}

	private void ActionComplete()	{ 
		// Returns to idle only if nothing set died or none while the tweens ran.
		if(ActionState != PlayerActionState.kePlayerDied && ActionState != PlayerActionState.kePlayerNone)
			ActionState = PlayerActionState.kePlayerIdle; 
	}
}
