/*
 * Shows a score counter made of a text, an icon and an optional background, driven by observables
 * handed to Init. Score updates rewrite the text with a squash tween, or with a short pop-in and
 * pop-out when _showAlways is off. A true game-state value clears the score and the left offsets
 * and shows the counter. A false value slides the offsets back to zero and shrinks the counter
 * away. SetDrag pushes the elements left on each drag event and needs Init to run first, because
 * it uses the transforms Init caches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ScoreText : MonoBehaviour {
    [SerializeField]
    Text _txt;

    [SerializeField]
    Image _icon;

    [SerializeField]
    Image _bgImage;

    /// <summary>
    /// Cached by Init; the background transform stays null when no background image is assigned,
    /// and every later use checks for that.
    /// </summary>
    RectTransform _txtTransform, _icnTransform, _bgTransform;
    Func<Sprite> _getSprite;
    
    [SerializeField]
    bool _showAlways = true;
    
    public void Init (IObservable<ulong> updateScore, IObservable<bool> gameStateChanged, Func<Sprite> getSprite = null) {
        _txtTransform = _txt.gameObject.GetComponent<RectTransform> ();
        _icnTransform = _icon.gameObject.GetComponent<RectTransform> ();
        if (_bgImage != null) _bgTransform = _bgImage.gameObject.GetComponent<RectTransform> ();
        
        _getSprite = getSprite;

        updateScore.Subscribe (UpdateText);
        gameStateChanged.Subscribe (x => {
            if (x) StartGame ();
            else EndGame ();
        });
    }

    public void SetDrag (IObservable<int> dragEvent, float dragDistance) {
        dragEvent.Subscribe (x => {
            DragOnHit (_txtTransform, dragDistance, x);
            DragOnHit (_icnTransform, dragDistance, x);
            if (_bgTransform != null) DragOnHit (_bgTransform, dragDistance, x);
        });
    }
    void StartGame () {
        _txt.text = "0";

        // Zeroing offsetMin undoes any leftward shift left behind by earlier drag events.
        _txtTransform.offsetMin = Vector2.zero;
        _icnTransform.offsetMin = Vector2.zero;
        if (_bgTransform != null) _bgTransform.offsetMin = Vector2.zero;

        if (_showAlways)
            Show ();
    }

    void EndGame () {
        // Tweens from the text's current left offset to 0 over 0.5 s, applying each value to all
        // elements through ResetPosition, then shrinks the counter to zero and deactivates it.
        if (_showAlways)
            LeanTween.value (_txtTransform.offsetMin.x, 0, 0.5f)
                .setOnUpdate (ResetPosition)
                .setEaseInCubic ().setOnComplete (() => {
                    LeanTween.scale (gameObject, Vector3.zero, 0.3f).setEaseOutElastic ().setOnComplete (Hide);
                });
        else
            gameObject.SetActive (false);
    }

    public void Show () {
        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive (true);

        LeanTween.scale (gameObject, Vector3.one, 2).setEaseOutElastic ();
    }

    public void ShowAndHide () {
        gameObject.SetActive (true);
        gameObject.transform.localScale = new Vector3 (0, 0, 0);
        
        LeanTween.scale (gameObject, Vector3.one, 1).setEaseOutElastic ()
            .setOnComplete (() => LeanTween.scale (gameObject, Vector3.zero, 0.4f).setEaseOutElastic ().setOnComplete (() => {
                gameObject.SetActive (false);
            }).setDelay (0.1f));

    }
    
    public void Hide () {
        gameObject.SetActive (false);
    }

    void UpdateText (ulong count) {
        string countString = count.ToString ();

        if (!_showAlways) {
            ShowAndHide ();
            _txt.text = countString;
        } else {
            // Only a changed string restarts the squash tween, so a repeated count such as 12
            // after 12 leaves the counter still.
            if (_txt.text != countString) {
                gameObject.transform.localScale = new Vector3 (1, 0.5f, 0.5f);
                LeanTween.scale (gameObject, Vector3.one, 0.3f).setEaseOutElastic ();

                _txt.text = countString;
            }
        }

        if (_getSprite != null)
            _icon.sprite = _getSprite ();
    }

    void DragOnHit (RectTransform rt, float distance, int life) {
        _icnTransform.offsetMin = new Vector2 (_icnTransform.offsetMin.x - distance, _icnTransform.offsetMin.y);
        // Tweens rt's left offset to -distance*(life+1) over 0.3 s; with distance 20 and life 2
        // the target is -60.
        LeanTween.value (rt.offsetMin.x, -distance * (life + 1), 0.3f).setOnUpdate (
            (float y) => rt.offsetMin = new Vector2 (y, rt.offsetMin.y)
        ).setEaseOutElastic ();
    }

    void ResetPosition (float x) {
        _txtTransform.offsetMin = new Vector2 (x, _txtTransform.offsetMin.y);
        _icnTransform.offsetMin = new Vector2 (x, _txtTransform.offsetMin.y);
        if (_bgTransform != null) _bgTransform.offsetMin = new Vector2 (x, _txtTransform.offsetMin.y);
    }

    void Awake () {

    }

}
