using System;
using UnityEngine;

/// <summary>
/// Global app state: the current location (screen) with its change event, the screen change
/// event, the build configuration and the affiliate links. Made first by Game.Start, it brings up
/// the services that listen to its events.
/// </summary>
public class GameEngine : GameEngineSingleton<GameEngine>
{
    /// <summary>
    /// Raised after location has been stored; handlers read GameEngine.Instance.location.
    /// </summary>
    public static event Action<string> locationChangedEvent;

    /// <summary>
    /// Raised when the screen width, height or orientation has changed.
    /// </summary>
    public static event Action screenPropertiesChanged;

    static BuildConfiguration loadedBuildConfiguration;

    /// <summary>
    /// Build constants shipped in Resources/GameEngine/BuildConfiguration.
    /// </summary>
    public static BuildConfiguration buildConfiguration
    {
        get
        {
            if (loadedBuildConfiguration == null)
            {
                loadedBuildConfiguration = Resources.Load<BuildConfiguration>("GameEngine/BuildConfiguration");
            }
            return loadedBuildConfiguration;
        }
    }

    string currentLocation;

    public string location
    {
        get
        {
            return currentLocation;
        }
        set
        {
            currentLocation = value;
            Debug.Log("GameEngine: Location " + value);
            foreach (Action<string> handler in LiveHandlers(locationChangedEvent))
            {
                handler(value);
            }
        }
    }

    int lastScreenWidth;
    int lastScreenHeight;
    ScreenOrientation lastScreenOrientation;

    void Awake()
    {
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;
        lastScreenOrientation = Screen.orientation;

        // The services that hear the app config and location events are made before the app
        // config, which raises its event at its Start.
        GameEngineSingleton<GameEngineStorage>.Initialize();
        GameEngineSingleton<GameEngineInput>.Initialize();
        GameEngineSingleton<GameEngineAds>.Initialize();
        GameEngineSingleton<GameEngineNewsfeed>.Initialize();
        GameEngineSingleton<GameEngineAppConfig>.Initialize();
    }

    void Update()
    {
        if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight || Screen.orientation != lastScreenOrientation)
        {
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            lastScreenOrientation = Screen.orientation;
            Debug.Log("GameEngine: Screen changed to " + lastScreenWidth + "x" + lastScreenHeight + " " + lastScreenOrientation);
            foreach (Action handler in LiveHandlers(screenPropertiesChanged))
            {
                handler();
            }
        }
    }

    /// <summary>
    /// The URL to open for a link of the app; links are opened as they are given.
    /// </summary>
    public string MakeAffiliateLink(string url)
    {
        return url;
    }
}
