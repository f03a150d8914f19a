/*
 * Navigation bar that slides below the screen and back, and opens the leaderboard, achievements,
 * settings and store. Opening a panel hides the bar and emits false on OnHideShowNavbarPanel. It
 * then subscribes once to that panel's DidHidePanel to slide the bar back and emit true. Awake
 * stores the resting position that Hide and Show work from, and Init must supply the game data
 * before ShowSettings is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UINavigationBar : MonoBehaviour {

    Transform _transform;
    ILeaderboard _leaderboard;
    IAchievements _achievements;
    PlayerGameData _gameData;

    [SerializeField]
    UIPanel _settingsPanel;

    [SerializeField]
    LoginController _loginCtrl;

    [SerializeField]
    UILoginPanel _loginPanel;

    [SerializeField]
    UIStorePanel _storePanel;

    [SerializeField]
    GameObject _removeAdsMaskGO;

    Vector3 _startPos = Vector3.zero;

    Subject<bool> _hideShowScreenNavbar = new Subject<bool>();

    public IObservable<bool> OnHideShowNavbarPanel { get { return _hideShowScreenNavbar.AsObservable(); } set { } }

    void Awake() {
        _transform = gameObject.transform;
        _startPos = _transform.position;
    }

    public void Init(ILeaderboard lb, IAchievements ac, PlayerGameData gameData) {
        _leaderboard = lb;
        _achievements = ac;
        _gameData = gameData;

        _storePanel.SetGameData(_gameData);
    }

    public void Hide(bool activateOnHide = false) {
        // Moves to the negated double of the resting Y, so a bar resting at y 50 goes to -100,
        // then deactivates; with activateOnHide it also reactivates every child afterwards.
        LeanTween.moveY(gameObject, -_startPos.y*2, 0.3f).setOnComplete(_=>{
            gameObject.SetActive(false);

            for(var i = 0; i < transform.childCount; i++) {
                if (activateOnHide)
                    transform.GetChild(i).gameObject.SetActive(true);
            }
        }).setEaseInCirc();
    }

    public void Show() {
        gameObject.SetActive(true);

        // Starts from the same off-screen point Hide uses, so the 0.5 s tween rises back to the
        // resting Y.
        _transform.position = new Vector3(_startPos.x, -_startPos.y*2, _startPos.z);

        LeanTween.moveY(gameObject, _startPos.y, 0.5f).setEaseOutCirc();
    }

    public void ShowLeaderboard() {
        if (_loginCtrl.IsLoggedIn()) {
            _leaderboard.ShowUI();
        } else {
            // Without a login the bar gives way to the login panel, whose text names the feature
            // being requested.
            Hide(false);
            _hideShowScreenNavbar.OnNext(false);
            _loginPanel.Show();
            _loginPanel.SetDescription("Login to Google Play Games to access leaderboard.");
            
            // Only the next hide of the login panel brings the bar back.
            _loginPanel.DidHidePanel.First().Subscribe(_ => {
                Show();
                _hideShowScreenNavbar.OnNext(true);
            });
        }
    }

    public void ShowAchievements() {
        if (_loginCtrl.IsLoggedIn()) {
            _achievements.ShowUI();
        } else {
            Hide(false);
            _hideShowScreenNavbar.OnNext(false);
            _loginPanel.Show();
            _loginPanel.SetDescription("Login to Google Play Games to access Achievements.");
            
            _loginPanel.DidHidePanel.First().Subscribe(_ => {
                Show();
                _hideShowScreenNavbar.OnNext(true);
            });
        }
    }

    public void ShowSettings() {
        // The remove-ads mask in settings is shown exactly when ads are blocked.
        if (_gameData.BlockAds) {
             _removeAdsMaskGO.gameObject.SetActive(true);
        } else {
            _removeAdsMaskGO.gameObject.SetActive(false);
        }

        _settingsPanel.Show();
        Hide(false);
        _hideShowScreenNavbar.OnNext(false);
        _settingsPanel.DidHidePanel.First().Subscribe(_ => {
            // During the tutorial, closing settings leaves the bar hidden and emits nothing.
            if (!GlobalGameState.isTutorial) {
                Show();
                _hideShowScreenNavbar.OnNext(true);
            }
        });
    }
    public void ShowStore() {
        _storePanel.Show();
        Hide(false);
        _hideShowScreenNavbar.OnNext(false);
        _storePanel.DidHidePanel.First().Subscribe(_ => {
            Show();
            _hideShowScreenNavbar.OnNext(true);
        });
    }
}
