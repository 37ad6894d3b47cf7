using UnityEngine;

/// <summary>
/// The graphics quality level.
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
    public int GetQualityLevel()
    {
        return QualitySettings.GetQualityLevel();
    }
}
