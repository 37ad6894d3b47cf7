/*
 * Reports an achievement as fully earned through Unity's Social API, passing 100 percent progress,
 * and logs in the callback whether the report succeeded.
 */
using UnityEngine;

/// <summary>
/// Achievements through the platform's social service.
/// </summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
    public void UnlockAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, success =>
        {
            Debug.Log("GameEngineGameCenter: Achievement " + achievementId + (success ? " unlocked" : " not reported"));
        });
    }
}
