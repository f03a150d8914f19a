/*
 * Builds one store entry per ambience from a prefab under a wrapper object, and keeps each entry's
 * locked state in step with the player's data. Entries are refreshed whenever the panel is about
 * to show and whenever the unlock panel reports an unlock. Choosing an entry hides the store and
 * switches the ambience, while trying to unlock opens the unlock panel for that ambience.
 * SetGameData has to be called before Start, because Start's UpdateItem reads _gameData for every
 * non-default ambience.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class UIStorePanel : UIPanel {

    [SerializeField]
    GameObject _itemPF;

    [SerializeField]
    GameObject _storeItemWrapperGO;

    [SerializeField]
    AmbienceManager _ambienceMgr;

    [SerializeField]
    UIUnlockPanel _unlockPanel;

    PlayerGameData _gameData;

    List<BunnyStoreItem> _items = new List<BunnyStoreItem>();

    void Start() {
        for(int i = 0; i < _ambienceMgr.AmbienceCount; ++i) {
            var go = Instantiate(_itemPF);
            go.transform.parent = _storeItemWrapperGO.transform;
            go.transform.localScale = Vector3.one;

            var amb = _ambienceMgr.GetAmbience(i);

            var item = go.GetComponent<BunnyStoreItem>();
            _items.Add(item);

            item.OnUnlockTried.Subscribe(OnUnlock);
            item.OnAmbienceSelected.Subscribe(OnAmbienceChosen);
            UpdateItem(item, amb);
        }

        WillShowPanel.Subscribe(x => {
            UpdateItems();
        });

        _unlockPanel.OnUnlocked.Subscribe(_ => {
            UpdateItems();
        });
    }

    void UpdateItems() {
        for(int i = 0; i < _ambienceMgr.AmbienceCount; ++i) {
            var amb = _ambienceMgr.GetAmbience(i);
            // Entry i matches ambience i because Start created them in that order.
            UpdateItem(_items[i], amb);
        }
    }

    void UpdateItem(BunnyStoreItem item, Ambience amb) {
        item.SetAmbience(amb);
        // Entries start locked and are unlocked if the ambience is the default one, which is
        // checked first, or if player data records it as unlocked.
        item.SetLocked(true);

        if(_ambienceMgr.IsDefaultAmbience(amb.Id)) {
            item.SetLocked(false);
        }
        else if(_gameData.IsAmbienceUnlocked(amb.Id)) {
            item.SetLocked(false);
        }
    }

    void OnAmbienceChosen(Ambience ambience) {
        Hide();
        _ambienceMgr.ChangeAmbience(ambience);
    }

    public void SetGameData(PlayerGameData data) {
        _gameData = data;
    }

    public void OnUnlock(Ambience amb) {
        _unlockPanel.Init(_gameData, amb);
        _unlockPanel.Show();
    }
}
