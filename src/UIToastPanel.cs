/*
 * Slides a toast with a title, a message and a sprite chosen by type in from above the screen,
 * holds it briefly, then slides it back up and deactivates it. Start records the resting position
 * and hides the object, so Show relies on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToastPanel : MonoBehaviour {

    public enum ToastType {
        kError,
        kUnlock
    }

    [SerializeField]
    Sprite[] _toastSprites;

    [SerializeField]
    Text _titleText;

    [SerializeField]
    RectTransform _transform;

    [SerializeField]
    Text _messageText;

    [SerializeField]
    Image _toastImage;

    Vector3 _startPos;

	void Start () 
    {
        _startPos = _transform.position;

        gameObject.SetActive(false);
	}

    public void Show(string title, string message, ToastType type = ToastType.kError)
    {
        // The start height is the screen height plus half the resting Y; with a height of 1080 and
        // a rest of 900 it starts at 1530, above the top edge.
        _transform.position = new Vector3(_startPos.x, Screen.height + _startPos.y / 2, _startPos.z);
        gameObject.SetActive(true);
        // The enum value is used as the index, so _toastSprites must hold the error sprite at 0
        // and the unlock sprite at 1.
        _toastImage.sprite = _toastSprites[(int)type];
        _titleText.text = title;
        _messageText.text = message;

        LeanTween.value(_transform.position.y, _startPos.y, 1)
            .setOnUpdate(y => 
            {
                _transform.position = new Vector3(_startPos.x, y, _startPos.z);
            })
            .setEaseOutElastic()
            .setOnComplete(() =>
            {
                Hide();
            });
    }

    void Hide()
    {
        // The toast holds for one second and then takes 0.5 seconds to return to the same
        // off-screen height it came from.
        LeanTween.delayedCall(1.0f, () => {
            LeanTween.value(_transform.position.y, Screen.height + _startPos.y / 2, 0.5f)
                .setOnUpdate(y =>
                    {
                        _transform.position = new Vector3(_startPos.x, y, _startPos.z);
                    })
                .setEaseInCubic()
                .setOnComplete(() => 
                    {
                        gameObject.SetActive(false);
                    });
        });
    }

}
