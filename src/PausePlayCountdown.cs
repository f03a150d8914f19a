/*
 * Plays a three-bulb countdown and signals when it ends. Awake caches each bulb's RectTransform,
 * and Reset hides the bulbs and turns them red. Run pops the bulbs in one per second, turns them
 * green and pulses them, then signals the returned stream and hides the bulbs so they are ready
 * for another run.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PausePlayCountdown : MonoBehaviour {

#region Exposed
	[SerializeField] private Image[] _bulbs;
#endregion

	private RectTransform[] _bulbRectTransforms;
	
	private Color _startColor = new Color(227/255f, 0, 0);
	private Color _endColor = new Color(0, 1, 0);

	private float _originalScale = 0.75f;

	private float _delay = 1;

	private Vector3 _textStartPos = Vector3.zero;

  public PausePlayCountdown() {
  }

	/// <summary>
	/// Runs before Start, so the transform array already exists when Reset loops over it.
	/// </summary>
	void Awake() {
		_bulbRectTransforms = new RectTransform[_bulbs.Length];
		for(var i = 0; i < _bulbs.Length; i++) {
			_bulbRectTransforms[i] = _bulbs[i].gameObject.GetComponent<RectTransform>();
		}
	}

	void Start () {
		Reset();
	}

	private void Reset() {
		foreach(RectTransform rt in _bulbRectTransforms) {
			rt.localScale = Vector3.zero;
		}

		foreach(Image i in _bulbs) {
			i.color = _startColor;
		}
	}

	/// <summary>
	/// Needs at least three bulbs, since indexes 0 to 2 are used directly. Bulb 0 grows at once,
	/// bulb 1 after 1 second and bulb 2 after 2 seconds, each over 0.5 seconds, so the last one
	/// reaches full size at 2.5 seconds.
	/// </summary>
	public IObservable<bool> Run() {

		Subject<bool> onComplete = new Subject<bool>();

		float delay = _delay;
		
		LeanTween.value(0, _originalScale, 0.5f).setOnUpdate(x => {
			_bulbRectTransforms[0].localScale = new Vector3(x, x, x);
		}).setEaseOutElastic();

		LeanTween.value(0, _originalScale, 0.5f).setOnUpdate(x => {
			_bulbRectTransforms[1].localScale = new Vector3(x, x, x);
		}).setEaseOutElastic().setDelay(delay);

		delay += _delay;

		LeanTween.value(0, _originalScale, 0.5f).setOnUpdate(x => {
			_bulbRectTransforms[2].localScale = new Vector3(x, x, x);
		}).setEaseOutElastic().setDelay(delay);
		delay += _delay;


		// This 2.5 second wait lines up with the end of the third bulb's grow tween.
		LeanTween.delayedCall(2.5f, _ => {
			foreach(Image i in _bulbs) {
				i.color = _endColor;
			}

			// Ping-pongs all three bulbs between scale 0.75 and 0.4 before the completion callback
			// runs.
			LeanTween.value(_originalScale, 0.4f, 0.4f).setOnUpdate(x => {
				_bulbRectTransforms[0].localScale = new Vector3(x, x, x);
				_bulbRectTransforms[1].localScale = new Vector3(x, x, x);
				_bulbRectTransforms[2].localScale = new Vector3(x, x, x);
			}).setEaseOutCubic().setLoopPingPong(1).setOnComplete(() => {
				Hide();
				// The stream emits true and completes as soon as the pulse ends, while Hide's
				// delayed shrink is still pending, so subscribers may react before the bulbs
				// disappear.
				onComplete.OnNext(true);
				onComplete.OnCompleted();
			});
		});

		return onComplete.AsObservable();
	}

	private void Hide() {
		LeanTween.value(_originalScale, 0, 0.2f).setOnUpdate(x => {
			_bulbRectTransforms[0].localScale = new Vector3(x, x, x);
			_bulbRectTransforms[1].localScale = new Vector3(x, x, x);
			_bulbRectTransforms[2].localScale = new Vector3(x, x, x);
		}).setEaseOutCubic().setDelay(0.2f).setOnComplete(() => {
			// Going back to zero scale and red after the shrink leaves the bulbs ready for the
			// next Run.
			Reset();
		});
	}
}
