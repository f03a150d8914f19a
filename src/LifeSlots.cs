using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Shows one image per life. OnLifeLost spins, shrinks and dims a slot, and OnLifeRevived restores
/// one. Each returns an observable that emits once the animation finishes and then completes, so
/// callers can sequence game logic after it. StartGame resets every image to full white, upright
/// and unscaled.
/// </summary>
public class LifeSlots : MonoBehaviour {

	[SerializeField]
	private Image[] _images;

	private void Start() {
		StartGame();
	}

    public void StartGame() {
        gameObject.SetActive(true);

		_images.ToObservable().ForEachAsync(x => {
			x.color = new Color(1f, 1f, 1f, 1f);
			x.transform.eulerAngles = new Vector3(0, 0, 0);
			x.transform.localScale = new Vector3(1, 1, 1);
		}).Subscribe();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The index comes straight from the life-lost stream and selects the image.
    /// </summary>
    public IObservable<int> OnLifeLost(int index) {
		var animCompleted = new Subject<int>();
		LeanTween.rotateZ(_images[index].gameObject, -180f, 0.4f).setEaseInOutElastic().setOnStart(() => {
			// Animate kill
			LeanTween.scale(_images[index].gameObject, new Vector3(0.8f, 0.8f, 0.3f), 0.3f).setEaseOutElastic().setOnComplete(__ => {
				_images[index].color = new Color(0f, 0f, 0f, 0.5f);
				animCompleted.OnNext(index);
				animCompleted.OnCompleted();
			});

		});
		return animCompleted.AsObservable();
    }

	public IObservable<bool> OnLifeRevived() {
		// Revival always restores the slot at index 2, after a 0.2 s delay.
		int index = 2;
		var animCompleted = new Subject<bool>();
		LeanTween.rotateZ(_images[index].gameObject, 0f, 0.4f).setEaseInOutElastic().setOnStart(() => {
			LeanTween.scale(_images[index].gameObject, new Vector3(1f, 1f, 0.3f), 0.2f).setEaseOutElastic().setOnComplete(__ => {
				_images[index].color = new Color(1f, 1f, 1f, 1f);
				animCompleted.OnNext(true);
				animCompleted.OnCompleted();
			});

		}).setDelay(0.2f);
		return animCompleted.AsObservable();
	}
}
