/*
 * Shows a timed revive offer: each time the panel appears, a two-second LeanTween fills a progress
 * image, and if it runs to the end the panel hides and emits false on OnRevivalAttempted.
 * AttemptRevive stops that countdown and plays a video through AdsManager, whose result comes back
 * to ReviveVideoResult. A finished video emits true and then flies the life icon toward a
 * destination object, shrinking it before hiding. WillShowPanel resets the fill, scale and
 * position on every showing, so the panel can be reused after the icon has been moved.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UniRx;
using System;

public class UIRevivePanel : UIPanel
{
    enum ReviveState
    {
        kNone,
        kWaitingForTap,
        kPlayingAD,
        kRevived
    }

    [SerializeField]
    Image _progressImg;

    [SerializeField]
    GameObject _destGO;

    [SerializeField]
    GameObject _lifeGO;

    Vector3 _lifePos;

    LTDescr _progressTween;

    ReviveState _state = ReviveState.kNone;

    Subject<bool> _onAttemptRevival = new Subject<bool>();

    public IObservable<bool> OnRevivalAttempted
    {
        get { return _onAttemptRevival.AsObservable(); }
        set { }
    }

    const float kReviveTimeOut = 2.0f;

    void Start()
    {
        var rt = _lifeGO.GetComponent<RectTransform>();
        // Keeps the icon's starting world position so each new showing can undo the move made by
        // OnRevived.
        _lifePos = rt.position;

        WillShowPanel
            .Subscribe(_ =>
            {
                _state = ReviveState.kNone;
                _progressImg.fillAmount = 0;
                _lifeGO.transform.localScale = Vector3.one;
                rt.position = _lifePos;

                _lifeGO.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                _lifeGO.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            });

        // Each showing starts a fresh tween and stores it in _progressTween, the handle
        // AttemptRevive cancels.
        DidShowPanel
            .Select(_ => LeanTween.value(this.gameObject, Vector2.zero, Vector2.one, kReviveTimeOut))
            .Do(x => _progressTween = x)
            .Do(x => _state = ReviveState.kWaitingForTap)
            .Do(x => x.setOnUpdate((Vector2 v) =>
            {
                _progressImg.fillAmount = v.x;
            })
            .setOnComplete(__ =>
            {
                Hide();
                // The tween runs from (0,0) to (1,1), so on a normal finish v.x reaches 1 and the
                // fill is full, which counts as a declined revive.
                if (_progressImg.fillAmount >= 1.0f)
                {
                    _onAttemptRevival.OnNext(false);
                }
            }))
            .Subscribe();
    }

    public void AttemptRevive()
    {
        // Cancelling the countdown keeps its completion from hiding the panel and emitting false
        // while the video plays.
        LeanTween.cancel(_progressTween.id);
        _state = ReviveState.kPlayingAD;
        AdsManager.ShowReviveVideo(ReviveVideoResult);
    }

    public void OnRevived()
    {
        _state = ReviveState.kRevived;
        // The move and the scale both last 0.5 seconds, and Hide waits for the scale to finish.
        LeanTween.move(_lifeGO, _destGO.transform.position, 0.5f).setEaseInCubic();
        LeanTween.scale(_lifeGO, Vector3.zero, 0.5f).setEaseInCubic().setOnComplete(() =>
        {
            Hide();
        });
    }

    public void ReviveVideoResult(ShowResult res)
    {
        switch(res)
        {
            case ShowResult.Failed:
            case ShowResult.Skipped:
                _onAttemptRevival.OnNext(false);
                break;
            case ShowResult.Finished:
                // True is emitted before the fly-away animation starts, not after it ends.
                _onAttemptRevival.OnNext(true);
                OnRevived();
                break;
        }
    }
}
