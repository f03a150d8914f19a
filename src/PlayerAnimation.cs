/*
 * Plays the rabbit's Spine clips in step with the control's action state. Idle loops the run clip,
 * and jumping or sliding plays a one-shot clip at the time scale set by Player. None clears the
 * clip, and died plays the hit clip followed by a delayed alpha fade. The state subscription is
 * made in Awake, so the control component must be on the same object.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(PlayerControl))]
[RequireComponent(typeof(SkeletonAnimation))]
public class PlayerAnimation : MonoBehaviour, IPlayerAnimation {
	public static string kDieAnimation = "flixy_bunny_hit";
	public static string kRunAnimation = "flixy_bunny_run";
	public static string kJumpAnimation = "flixy_bunny_jump";
	public static string kSlideAnimation = "flixy_bunny_slide";
	private IPlayerControl _playerCtrl;

	private SkeletonAnimation _spineAnim;
	private LTDescr _killAlphaTween;
	/// <summary>
	/// Set only through SetActionTimeScale, which Player calls on each speed change.
	/// </summary>
	private float _jumpSlideTimeScale;

	void Awake() {
		_spineAnim = GetComponent<SkeletonAnimation>();
		_playerCtrl = GetComponent<IPlayerControl>();
		
		_playerCtrl.OnActionStateChanged().Subscribe(s => {
			switch(s) {
				case PlayerActionState.kePlayerIdle:
					PlayRun();
					break;
				case PlayerActionState.kePlayerJumping:
					PlayJump();
					break;
				case PlayerActionState.kePlayerNone:
					PlayIdle();
					break;
				case PlayerActionState.kePlayerSliding:
					PlaySlide();
					break;
				case PlayerActionState.kePlayerDied:
					PlayDie();
					break;
			}
		});
	}

	void Start() {}

	public void PlayDie() {
		_spineAnim.loop = false;
		_spineAnim.AnimationName = kDieAnimation;
		// Fades alpha from 1 to 0 after the kill delay; the handle is kept so PlayRun can cancel
		// it.
		_killAlphaTween = LeanTween.value(1,0, GameConstants.time_killAlphaTime)
			.setOnUpdate(x => _spineAnim.Skeleton.A = x)
			.setDelay(GameConstants.time_killAlphaDelay);
	}

	public void PlayIdle() {
		_spineAnim.AnimationName = string.Empty;
	}

	public void PlayRun() {
		// Cancels a pending or running death fade and restores full alpha, so a rabbit that runs
		// again is visible.
		if (_killAlphaTween != null) {
			LeanTween.cancel(_killAlphaTween.id);
			_killAlphaTween = null;
			_spineAnim.Skeleton.A = 1.0f;
		}
		_spineAnim.loop = true;
		_spineAnim.timeScale = 1.0f;
		_spineAnim.AnimationName = kRunAnimation;
	}

	public void PlayJump() {
		// Clearing the name first makes the assignment below a change even when the previous clip
		// was the same one.
		PlayIdle();
		_spineAnim.loop = false;
		_spineAnim.timeScale = _jumpSlideTimeScale;
		_spineAnim.AnimationName = kJumpAnimation;
	}

	public void PlaySlide() {
		PlayIdle();
		_spineAnim.loop = false;
		_spineAnim.timeScale = _jumpSlideTimeScale;
		_spineAnim.AnimationName = kSlideAnimation;
	}

	public void SetActionTimeScale(float ts) {
		_jumpSlideTimeScale = ts;
	}
}
