/*
 * Shows what an ambience costs to unlock next to the player's collectables and performs the
 * unlock. Init fills a top bar with one item per collectable type, creating those items once and
 * reusing them. It also fills each requirement slot with a fruit sprite and the count required.
 * Onunlock checks every requirement against the player's counts: on success it records the unlock,
 * shows a toast, emits the ambience on OnUnlocked and hides, and otherwise it shows an error. Init
 * must run before Onunlock, since both read _ambience and _gameData.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class UIUnlockPanel : UIPanel
{
    [SerializeField]
    GameObject _collectableItemPF;

    [SerializeField]
    GameObject _topbarGO;

    [SerializeField]
    Text _subtitleText;

    [SerializeField]
    Image[] _reqImages;

    [SerializeField]
    Text[] _reqText;

    [SerializeField]
    UIToastPanel _toastPanel;

    Ambience _ambience;

    PlayerGameData _gameData;

    List<CollectablebarItem> _items = new List<CollectablebarItem>();

    Subject<Ambience> _onUnlocked = new Subject<Ambience>();
    public IObservable<Ambience> OnUnlocked { 
        get {
            return _onUnlocked;
        } 
        set {
        } 
    }

    public void Init(PlayerGameData data, Ambience amb)
    {
        _ambience = amb;
        _gameData = data;

        _subtitleText.text = amb.Title;

        // Top bar items are built on the first Init only; later calls just refresh their counts
        // and images.
        if(_items.Count == 0)
        {
            for(int i = 0; i < SpriteCache.CollectableCount(); ++i)
            {
                var go = GameObject.Instantiate(_collectableItemPF);
                var item = go.GetComponent<CollectablebarItem>();

                go.transform.SetParent(_topbarGO.transform);
                go.transform.localScale = Vector3.one;
                _items.Add(item);
            }
        }

        for(int i = 0; i < _items.Count; ++i)
        {
            var item = _items[i];
            item.SetCount(data.GetCollectableCount(i));
            item.SetImage(GameHelpers.GetCollectableImage(i));
        }

        // Requirement i goes into slot i, so an ambience may list no more requirements than there
        // are entries in _reqImages and _reqText.
        for(int i = 0; i < _ambience.ItemsToUnlockLength; ++i)
        {
            var req = _ambience.GetItemsToUnlock(i);
            AddRequirement(i, GameHelpers.GetCollectableImage(req.Fruit), req.Count);
        }

        // Slots past the requirement count are hidden, so no earlier ambience's requirement shows.
        for(int i = 0; i < _reqImages.Length; ++i)
        {
            _reqImages[i].gameObject.SetActive(i < _ambience.ItemsToUnlockLength);
            _reqText[i].gameObject.SetActive(i < _ambience.ItemsToUnlockLength);
        }
    }

    void AddRequirement(int index, Sprite image, ulong count)
    {
        _reqImages[index].sprite = image;
        _reqText[index].text = count.ToString();
    }

    bool CanBeUnlocked()
    {
        for(int i = 0; i < _ambience.ItemsToUnlockLength; ++i)
        {
            var req = _ambience.GetItemsToUnlock(i);
            // One short fruit is enough to fail: needing 5 while holding 3 returns false, and an
            // ambience with no requirements can always be unlocked.
            if(_gameData.GetCollectableCount(req.Fruit) < req.Count)
            {
                return false;
            }
        }

        return true;
    }

    public void Onunlock() 
    {
        if(CanBeUnlocked()) 
        {
            // The unlock is recorded before OnUnlocked fires, so the store's refresh on that event
            // already sees the ambience as unlocked.
            _gameData.UnlockAmbience(_ambience);
            GameHelpers.ShowUnlockToast(string.Format("Congrats! {0} unlocked...", _ambience.Title));

            _onUnlocked.OnNext(_ambience);
            Hide();
        }
        else
        {
            GameHelpers.ShowError(string.Format("You do not have enough items to unlock {0}.", _ambience.Title));
        }

    }
}
