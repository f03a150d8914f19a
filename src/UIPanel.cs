/*
 * Modal panel that, on Show, fades its mask's alpha from 0 to 0.2 and grows its content from zero
 * scale over 0.3 s. On Hide it reverses both over 0.1 s and then deactivates. Will-events fire
 * synchronously when a transition starts, and did-events fire once the scale tween completes.
 * Listeners such as the navigation bar can therefore react after the panel is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIPanel : MonoBehaviour {

    [SerializeField]
    Image _panelMask;

    [SerializeField]
    GameObject _contentWrapper;

    Subject<bool> _didShowPanel = new Subject<bool>();
    Subject<bool> _willShowPanel = new Subject<bool>();

    Subject<bool> _willHidePanel = new Subject<bool>();
    Subject<bool> _didHidePanel = new Subject<bool>();

    public IObservable<bool> DidShowPanel { get { return _didShowPanel.AsObservable(); } set { } }
    public IObservable<bool> WillShowPanel { get { return _willShowPanel.AsObservable(); } set { } }

    public IObservable<bool> WillHidePanel { get { return _willHidePanel.AsObservable(); } set { } }
    public IObservable<bool> DidHidePanel { get { return _didHidePanel.AsObservable(); } set { } }

    void Start() {}

    public void Show() {
        _willShowPanel.OnNext(true);

        // Only the alpha is rewritten, here and in every tween update, so the mask keeps its
        // colour and just fades.
        _panelMask.color = new Color(_panelMask.color.r,
                                    _panelMask.color.g,
                                    _panelMask.color.b, 0);

        _contentWrapper.transform.localScale = Vector3.zero;

        gameObject.SetActive(true);
        
        LeanTween.value(0f, 0.2f, 0.3f)
            .setOnUpdate((float x) => {
            _panelMask.color = new Color(_panelMask.color.r,
                                         _panelMask.color.g,
                                         _panelMask.color.b, x);

        }).setEaseOutCirc();

        LeanTween.scale(_contentWrapper, Vector3.one, 0.3f).setEaseOutCirc().setOnComplete(__ => {
            _didShowPanel.OnNext(true);
        });
    }

    public void Hide() {
        _willHidePanel.OnNext(true);

        LeanTween.value(0.2f, 0f, 0.1f).setOnUpdate((float x) => {
            _panelMask.color = new Color(_panelMask.color.r,
                                         _panelMask.color.g,
                                         _panelMask.color.b, x);
        }).setEaseOutCirc();

        LeanTween.scale(_contentWrapper,  Vector3.zero, 0.1f).setOnComplete(_ => {
            gameObject.SetActive(false);
        }).setEaseOutCirc().setOnComplete(__ => {
            gameObject.SetActive(false);
            // Emitted after deactivation, so subscribers see the panel already inactive.
            _didHidePanel.OnNext(true);
        });
    }

    public void OnPlayerAction(PlayerActionState state) {

    }
}
