/*
 * Debug overlay that shows the current run's counters and the player's stored totals in UI text,
 * plus an OnGUI panel of maintenance buttons. Init wires it up: it stores the stats objects and
 * subscribes to their change streams, so the run fields update live. A game start zeroes the run
 * fields, and a game end or a cloud load re-reads the totals.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DebugStatsPanel : MonoBehaviour {

#region Exposed
    [SerializeField] private Text _gameDigsText;
    [SerializeField] private Text _gameJumpsText;
    [SerializeField] private Text _gameDistanceText;
    [SerializeField] private Text _gameHitsText;
    [SerializeField] private Text _gameSpeedText;

    [SerializeField] private Text _playerDigsText;
    [SerializeField] private Text _playerJumpsText;
    [SerializeField] private Text _playerDistanceText;
    [SerializeField] private Text _playerHitsText;

    [SerializeField] private LoginController _loginCtrl;

    [SerializeField] private GameObject _gameCollectablesPanel;
    [SerializeField] private Text[] _gameCollectables;

    [SerializeField] private GameObject _totalCollectablesPanel;
    [SerializeField] private Text[] _totalCollectables;

    [SerializeField] private PlayServicesStorage _googleStorage;

    [SerializeField] private PurchaseManager _purchaseMgr;

#endregion

    /// <summary>
    /// Both stay null until Init runs, and UpdatePlayerGameData and the OnGUI buttons read _pgd, so
    /// they need Init to have run first.
    /// </summary>
    private GameStats _gs;
    private PlayerGameData _pgd;
    private bool _showControlPanel;

    public DebugStatsPanel() {
    }

    /// <summary>
    /// Zeroes the run fields so they read 0 before any counter event arrives.
    /// </summary>
    void Start() {
        Reset();
    }

    public void Init(IObservable<bool> gameStateChanged, GameStats gs, PlayerGameData pd, IObservable<float> distanceChanged, IObservable<float> scrollSpeedChanged) {

        _gs = gs;
        _pgd = pd;

        // Fills in the totals at once rather than waiting for the first game end or cloud load.
        UpdatePlayerGameData();

        // The event value is ignored and digs and jumps are both re-read from the stats object, so
        // either kind of clear refreshes both fields.
        _gs.OnObstacleClearCountUpdated.Subscribe(x => {
            _gameDigsText.text = _gs.Digs.ToString();
            _gameJumpsText.text = _gs.Jumps.ToString();
        });

        _gs.OnPlayerHitCountUpdated.Subscribe(x => {
            _gameHitsText.text = x.ToString();
        });

        distanceChanged.Subscribe(d => {
            _gameDistanceText.text = Mathf.RoundToInt(d).ToString();
        });

        scrollSpeedChanged.Subscribe(d => {
            _gameSpeedText.text = Mathf.RoundToInt(d).ToString();
        });

        // True means a run has started, so the run fields go back to zero; false means it ended,
        // so the stored totals are re-read.
        gameStateChanged.Subscribe(x => {
            if(x) {
                Reset();
            } else {
                UpdatePlayerGameData();
            }
        });

        // The text slot is picked by the name of the last item collected, so LastCollectableName
        // must already hold the new item when this fires; x is that item's new run count.
        _gs.OnCollectionCountUpdated.Subscribe(x => {
            _gameCollectables[GameHelpers.GetCollectableIndexForName(_gs.LastCollectableName)].text = x.ToString();
        });

        _pgd.OnCloudDataLoaded.Subscribe(_ => {
            UpdatePlayerGameData();
        });
    }

    private void Reset() {
        _gameDigsText.text = "0";
        _gameJumpsText.text = "0";
        _gameDistanceText.text = "0";
        _gameHitsText.text = "0";
        _gameSpeedText.text = "0";

        foreach(Text text in _gameCollectables) {
            text.text = "0";
        }
    }

    private void UpdatePlayerGameData() {
        _playerDigsText.text = _pgd.TotalDigs.ToString();
        _playerJumpsText.text = _pgd.TotalJumps.ToString();
        _playerDistanceText.text = _pgd.TotalDistance.ToString();
        _playerHitsText.text = _pgd.TotalHits.ToString();

        // Slot i shows collectable index i, so the text array order must match the index order
        // GetCollectableCount uses.
        for(int i = 0; i < _totalCollectables.Length; i++) {
            _totalCollectables[i].text = _pgd.GetCollectableCount(i).ToString();
        }
    }

    void OnGUI() {
        if(_showControlPanel) {

            // Buttons are 120 by 100 pixels, stacked down the left edge in 100-pixel steps from y
            // 10.
            if (GUI.Button(new Rect(10, 10, 120, 100), "Clear Preferences")) {
                // Reloading local data right after wiping all preferences lets the totals show the
                // emptied state.
                PlayerPrefs.DeleteAll();
                _pgd.LoadLocal();
                UpdatePlayerGameData();
            }

            if (GUI.Button(new Rect(10, 110, 120, 100), "Services logout")) {
                _loginCtrl.Logout();
            }

            if(GUI.Button(new Rect(10, 210, 120, 100), "Delete Cloud Data")) {
                // Acts only when logged in. It clears local prefs, deletes the cloud blob and
                // reloads, then requests cloud data again; if that load raises OnCloudDataLoaded,
                // the subscription made in Init refreshes the totals.
                if(_loginCtrl.IsLoggedIn()) {
                    PlayerPrefs.DeleteAll();
                    _googleStorage.Delete("bunnyRunBlob1");
                    _pgd.LoadLocal();
                    UpdatePlayerGameData();
                    _googleStorage.LoadGameData();
                }
            }

            if(GUI.Button(new Rect(10, 310, 120, 100), "test\nBuy\nnon-consumable")) {
                _purchaseMgr.BuyTestNonConsumable();
            }

            if(GUI.Button(new Rect(10, 410, 120, 100), "test\nBuy\nconsumable")) {
                _purchaseMgr.BuyTestConsumable();
            }
        }
    }

    public void ToggleControlPanel() {
        // This only flips the flag; OnGUI draws the buttons on each GUI pass while it is true.
        _showControlPanel = !_showControlPanel;
    }

    public void ToggleCollectables() {
        // Each panel flips its own state, so if one starts shown and the other hidden, every call
        // swaps which set of counts is visible.
        _gameCollectablesPanel.SetActive(!_gameCollectablesPanel.activeSelf);
        _totalCollectablesPanel.SetActive(!_totalCollectablesPanel.activeSelf);
    }
}
