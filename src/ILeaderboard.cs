using System;

public interface ILeaderboard
{
	void UpdateScore(UInt64 score);
	void ShowUI();
}
