using System;
using UnityEngine;

/// <summary>
/// The app configuration (Ads, Pricing, Newsfeed). It is the default shipped in
/// Resources/GameEngine/AppConfig; appConfigDownloadedEvent is raised at Start, once appConfig
/// holds it, so the services that subscribed in their Awake hear it.
/// </summary>
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
    public static event Action appConfigDownloadedEvent;

    public GameEnginePropertyList appConfig;

    void Awake()
    {
        TextAsset defaultConfig = Resources.Load<TextAsset>("GameEngine/AppConfig");
        if (defaultConfig != null)
        {
            appConfig = GameEnginePropertyList.LoadFromString(defaultConfig.text);
        }
        else
        {
            Debug.LogWarning("GameEngineAppConfig: No default app config");
            appConfig = new GameEnginePropertyList();
        }
    }

    void Start()
    {
        Debug.Log("GameEngineAppConfig: App config ready");
        foreach (Action handler in LiveHandlers(appConfigDownloadedEvent))
        {
            handler();
        }
    }
}
