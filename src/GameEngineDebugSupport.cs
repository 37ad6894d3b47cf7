using UnityEngine;

/// <summary>
/// Debug switches: log every analytics event, and send analytics from the editor too.
/// </summary>
public class GameEngineDebugSupport : GameEngineSingleton<GameEngineDebugSupport>
{
    public bool debugAnalytics = false;
    public bool sendAnalyticsInEditorMode = false;
}
