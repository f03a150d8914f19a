/*
 * Turns pinch gestures into player actions: pinching in jumps and the other direction slides.
 * Gestures are ignored until SetPlayerControl supplies a target, and subscriptions end with this
 * object.
 */
using UnityEngine;
using UniRx;

[RequireComponent(typeof(PointerController))]
[RequireComponent(typeof(TouchController))]
public class InputController : MonoBehaviour {

    private IPlayerControl _playerControl;

	// Use this for initialization
	void Start () {
		TouchController tc = GetComponent<TouchController>();
		tc.GetTwoTouchObservable().Subscribe().AddTo(this);
		tc.OnPinchGesture.Subscribe(pinchIn => {
			if (pinchIn) {
				Jump();
			} else {
				Slide();
			}
		}).AddTo(this);
	}

	void Jump() {
		if (_playerControl != null) {
    		_playerControl.Jump();
		}
	}

	void Slide() {
        if (_playerControl != null) {
    		_playerControl.Slide();
        }
	}

    public void SetPlayerControl(IPlayerControl control) {
        _playerControl = control;
    }
}
