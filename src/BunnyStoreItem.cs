/*
 * A store tile that shows one ambience's background preview, rabbit picture and title, and reports
 * its buttons as ambience events. SetAmbience must come before Start, or SetupPreview must be
 * called again, because nothing is drawn without an ambience. ChooseAmbience and TryUnlock push
 * the stored ambience to OnAmbienceSelected and OnUnlockTried. SetLocked chooses whether the lock
 * or the play button is visible.
 */
#region

using UniRx;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.UI;

#endregion

public class BunnyStoreItem : MonoBehaviour
{
    [SerializeField]
    private ScrollRect _bgPreview;

    [SerializeField] private Image _previewImage;
    [SerializeField] private Image _rabbitImage;
    [SerializeField] private Text _titleText;
    [SerializeField] private Button _lockButton;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _debugButton;

    private Ambience _ambience;

    public IObservable<Ambience> OnAmbienceSelected
    {
        get { return _onAmbienceSelected.AsObservable(); }
        set { }
    }

    public IObservable<Ambience> OnUnlockTried
    {
        get { return _tryUnlock.AsObservable(); }
        set { }
    }

    private readonly Subject<Ambience> _onAmbienceSelected =
        new Subject<Ambience>();

    private readonly Subject<Ambience> _tryUnlock = new Subject<Ambience>();

    private void Start()
    {
        SetupPreview();
    }

    public void SetAmbience(Ambience amb)
    {
        _ambience = amb;
    }

    public void SetupPreview()
    {
        // Without an ambience the preview keeps whatever it showed before.
        if (_ambience == null)
            return;

        var envSprite = SpriteCache.LoadPreview(_ambience.Environment);
        var previewRT = _previewImage.gameObject.GetComponent<RectTransform>();

        var parentRect = gameObject.GetComponent<RectTransform>().rect;
        var envSize = envSprite.rect;
        // newHeight is the sprite's width once scaled to the tile height, and ratio is that scale.
        // Example: tile 300x200, sprite 400x100 gives newHeight 800, ratio 2, diff (800-300)/2 =
        // 250.
        var newHeight = parentRect.height / envSize.height * envSize.width;
        var ratio = newHeight / envSize.width;

        var diff = (newHeight - parentRect.width) / 2.0f;

        // The image keeps the sprite's native size and is enlarged through localScale, then
        // shifted left by diff.
        previewRT.sizeDelta = new Vector2(envSize.width, envSize.height);
        _previewImage.sprite = envSprite;
        previewRT.localScale = new Vector3(ratio, ratio, ratio);
        previewRT.localPosition = new Vector3(-diff, 0, 0);

        // change rabbit
        _rabbitImage.sprite = SpriteCache.LoadRabbitPreview(_ambience.Rabbit);

        _titleText.text = _ambience.Title;
    }

    public void ChooseAmbience()
    {
        _onAmbienceSelected.OnNext(_ambience);
    }

    public void SetLocked(bool isLock)
    {
        // Exactly one of the two buttons is active at a time.
        _lockButton.gameObject.SetActive(isLock);
        _playButton.gameObject.SetActive(!isLock);
    }

    public void TryUnlock()
    {
        // Only reports the attempt; unlocking itself is left to subscribers.
        _tryUnlock.OnNext(_ambience);
    }
}
