using System.Collections;

public interface IAchievements
{
	void ShowUI();
	IEnumerator UpdateAchievements(GameStats s, PlayerGameData data);
}
