/*
 * End-of-run score card. Init subscribes it to the game state stream, so it hides when a run
 * starts and shows when a run ends. Show fills in the run and best scores and plays a staged
 * scale-in, and Hide scales the card out and then deactivates it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;

public class EndGameScore : MonoBehaviour {
#region exposed
    [SerializeField] private Text _gameScoreText;
    [SerializeField] private Text _gameBestScoreText;
    [SerializeField] private Text _gameBestScoreTitleText;
#endregion
    /// <summary>
    /// These are set only in Init and read by Show, so Show must not run before Init.
    /// </summary>
    private GameStats _gameStats;
    private PlayerGameData _playerGameData;


    public EndGameScore() {
    }

    void Start () {
	
	}

    void Update() {
    }

    public void Init(GameStats gameStats, PlayerGameData gameData, IObservable<bool> gameStateChanged) {
        _gameStats = gameStats;
        _playerGameData = gameData;

        gameStateChanged.Subscribe(x => {
            if(x) { // game start
                Hide();
            } else {
                Show();
            }
        });
    }

    public void Show() {
        gameObject.SetActive(true);

        _gameScoreText.text = _gameStats.ObstaclesClearedCount.ToString();
        
        // Every element starts at zero scale so the tweens below can grow it in, even if an
        // earlier Show left it at full size.
        gameObject.transform.localScale = Vector3.zero;

        // Reset objects for animation
        _gameScoreText.gameObject.transform.localScale = new Vector3(0,0,0);
        _gameBestScoreText.gameObject.transform.localScale = new Vector3(0,0,0);
        _gameBestScoreTitleText.gameObject.transform.localScale = new Vector3(0,0,0);

        // The card grows over 1 second after a 0.5 second wait. When that tween starts, the score
        // and title begin 0.25 seconds later and the best score 0.5 seconds later.
        LeanTween.scale(gameObject, Vector3.one, 1).setEaseOutElastic().setDelay(0.5f).setOnStart(() => {
            LeanTween.scale(_gameScoreText.gameObject, Vector3.one, 2).setEaseOutElastic().setDelay(0.25f);
            LeanTween.scale(_gameBestScoreTitleText.gameObject, Vector3.one, 1).setEaseOutElastic().setDelay(0.25f);
            LeanTween.scale(_gameBestScoreText.gameObject, Vector3.one, 2).setEaseOutElastic().setDelay(0.5f);
        });

        _gameBestScoreText.text = _playerGameData.BestScore.ToString();
    }

    public void Hide() {
        // Deactivation waits for the 0.3 second shrink to finish, so the card stays visible while
        // it scales out.
        LeanTween.scale(gameObject, Vector3.zero, 0.3f).setEaseOutElastic().setOnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
