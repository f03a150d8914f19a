/*
 * Implements IAchievements with an empty ShowUI and an UpdateAchievements coroutine that waits one
 * frame and reports nothing.
 */
using UnityEngine;
using System.Collections;

public class FlixyAchievements : MonoBehaviour, IAchievements {
    public void ShowUI()
    {

    }

    public IEnumerator UpdateAchievements(GameStats s, PlayerGameData g)
    {
        yield return null;
    }
}
