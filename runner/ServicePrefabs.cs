/*
 * Builds the service prefabs in code, each created through Host.NewPrefab under a Resources-style
 * path. Register makes the ads, tracker, analytics and newsfeed prefabs and links each component
 * to the one it needs. The analytics component gets the tracker's component, and the newsfeed gets
 * the menu that NewsfeedMenu assembles from child objects whose clicks go to the menu's handlers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs of the game's services, as Resources would hold them, in their plainest form:
/// GameEngineAds, GameEngineAnalytics with its tracker, and the newsfeed with its menu.
/// </summary>
public static class ServicePrefabs
{
    public static void Register()
    {
        GameObject ads = Host.NewPrefab("GameEngine/GameEngineAds");
        ads.AddComponent<GameEngineAds>();

        GameObject tracker = Host.NewPrefab("GameEngine/GoogleAnalyticsV4");
        // The tracker prefab is made first so that its component can be handed to the analytics
        // component as googleAnalyticsPrefab.
        GoogleAnalyticsV4 googleAnalytics = tracker.AddComponent<GoogleAnalyticsV4>();
        GameObject analytics = Host.NewPrefab("GameEngine/GameEngineAnalytics");
        analytics.AddComponent<GameEngineAnalytics>().googleAnalyticsPrefab = googleAnalytics;

        // GameEngineNewsfeed is marked [Prefab] without a path: it is found under its class name.
        GameObject newsfeed = Host.NewPrefab("GameEngineNewsfeed");
        newsfeed.AddComponent<GameEngineNewsfeed>().gameEngineNewsFeedMenuPrefab = NewsfeedMenu();
    }

    static GameObject NewsfeedMenu()
    {
        GameObject menu = Host.NewPrefab("GameEngine/GameEngineNewsfeedMenu");
        menu.AddComponent<AudioSource>();
        GameEngineNewsfeedMenu m = menu.AddComponent<GameEngineNewsfeedMenu>();
        m.newsFeedImage = Child<Image>(menu, "Image");
        // The Button sits on the image's own object, so a click anywhere on the image calls the
        // menu's OnImageClicked.
        m.newsFeedImage.gameObject.AddComponent<Button>().onClick.AddPersistentListener(m.OnImageClicked);
        m.imageHeaderLandscape = Child<Image>(menu, "HeaderLandscape");
        m.imageHeaderPortrait = Child<Image>(menu, "HeaderPortrait");

        m.buttonCloseButtonLeftLandscape = Child<Button>(menu, "CloseLeftLandscape");
        // Each close button gets a CanvasGroup on its own object, and the menu keeps the two in
        // paired fields.
        m.canvasGroupCloseButtonLeftLandscape = m.buttonCloseButtonLeftLandscape.gameObject.AddComponent<CanvasGroup>();
        m.buttonCloseButtonRightLandscape = Child<Button>(menu, "CloseRightLandscape");
        m.canvasGroupCloseButtonRightLandscape = m.buttonCloseButtonRightLandscape.gameObject.AddComponent<CanvasGroup>();
        m.buttonCloseButtonLeftPortrait = Child<Button>(menu, "CloseLeftPortrait");
        m.canvasGroupCloseButtonLeftPortrait = m.buttonCloseButtonLeftPortrait.gameObject.AddComponent<CanvasGroup>();
        m.buttonCloseButtonRightPortrait = Child<Button>(menu, "CloseRightPortrait");
        m.canvasGroupCloseButtonRightPortrait = m.buttonCloseButtonRightPortrait.gameObject.AddComponent<CanvasGroup>();

        // All four close buttons, one per side and orientation, share the OnCloseClicked handler.
        foreach (Button close in new[] { m.buttonCloseButtonLeftLandscape, m.buttonCloseButtonRightLandscape, m.buttonCloseButtonLeftPortrait, m.buttonCloseButtonRightPortrait })
        {
            close.onClick.AddPersistentListener(m.OnCloseClicked);
        }

        // Awake fades this one out before it picks the button for the orientation.
        m.buttonCloseButton = m.buttonCloseButtonLeftLandscape;
        m.canvasGroupCloseButton = m.canvasGroupCloseButtonLeftLandscape;
        return menu;
    }

    /// <summary>
    /// Returns the added component rather than the child object, so callers reach the object
    /// through its gameObject property.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        return SceneObjects.NewChild(name, parent.transform).AddComponent<T>();
    }
}
