/*
 * Raises the game speed in steps as obstacles are cleared, using thresholds from
 * GameConstants.kSpeedIncrementTable. Each game start resets the step to 0 and loads the first
 * threshold. Reaching that threshold while speed is at most kBaseMaxSpeed adds 1 to the speed and
 * loads the next threshold.
 */
using UnityEngine;

using UniRx;

public class SpeedManager
{
    GameController _gameCtrl;
    int _speedStep;


	    float _nextSpeedIncMilestone = -1;


    public SpeedManager(GameController gameCtrl, IObservable<bool> gameStateChanged)
    {
        _gameCtrl = gameCtrl;

        _gameCtrl.GetGameStats().OnObstacleClearCountUpdated.Subscribe( clearCount =>
        {
		    // A milestone of -1 means there is no pending threshold, either before any game has
		    // started or once the table is used up.
		    if(GameConstants.kBaseMaxSpeed >= _gameCtrl.CurrentSpeed && _nextSpeedIncMilestone > 0 && clearCount >= _nextSpeedIncMilestone)
		    {
			    _gameCtrl.IncrementSpeed (1.0f);
			    _speedStep ++;
                OnSpeedIncMilestoneReached();
		    }
        });

        gameStateChanged.Subscribe(started =>{
		    if (started)
            {
			    _speedStep = 0;
                OnSpeedIncMilestoneReached();
		    }
        });
    }

    void OnSpeedIncMilestoneReached()
    {
		if(_speedStep < GameConstants.kSpeedIncrementTable.Length) {
			_nextSpeedIncMilestone = GameConstants.kSpeedIncrementTable [_speedStep];
		}
		else {
			_nextSpeedIncMilestone = -1;
		}
    } 
}
