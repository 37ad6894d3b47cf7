/*
 * Each test starts from Begin, which resets the host and opens a save folder, and most then call
 * StartServices so that the engine loads the shipped app config before anything is asserted. Ad
 * settings, storage and the newsfeed are reached through their singletons. Assigning
 * GameEngine.Instance.location is what makes the ad rules run, and HZInterstitialAd reports
 * whether an interstitial went up. Persistence tests pass the folder returned by the first Begin
 * to the second one, so the later engine reads what the first wrote. The comma-list matcher and
 * bilinear-scale tests need no engine at all.
 */
using System;
using System.Collections;
using System.IO;
using Heyzap;
using UnityEngine;
using Xunit;

// GameEngine's services as the game joins them: the shipped app config, storage, the plist and
// the location rules, seen through GameEngineAds and GameEngineNewsfeed.
public class ServicesTests
{
    /// <summary>
    /// Returns the save folder so that a later Begin(dir) reopens the same storage instead of a new
    /// empty one.
    /// </summary>
    static string Begin(string dir = null)
    {
        return TestScene.Fresh(dir);
    }

    // As Game.Start does; the app config raises its event at its Start, in the first frame.
    static void StartServices()
    {
        GameEngineSingleton<GameEngine>.Initialize();
        Host.Step(1f / 60f);
    }

    [Fact]
    public void ShippedConfigIsReadAtStart()
    {
        Begin();
        StartServices();

        GameEngineAds ads = GameEngineAds.Instance;
        Assert.Equal(2, ads.adsRemoveVideosToWatchLeft);
        // 7200 seconds is the two hours named later in adsRemoveVideoText.
        Assert.Equal(7200, ads.adsRemoveWillRemoveForSeconds);
        Assert.Equal(3, ads.pacingOneInterstitialAdPerMinute);
        // These pacing values drive the ad test below: one interstitial per 3 minutes, and none
        // before 10 minutes after install.
        Assert.Equal(10, ads.pacingFirstInterstitialAfterMinutes);
        Assert.True(ads.bannerAdsEnabled);
        Assert.False(ads.bannerOnTop);
        Assert.True(ads.adsActive);
        // A first install with no earlier storage is recorded as FREE.
        Assert.Equal(GameEngineStorage.InstallType.FREE, GameEngineStorage.Instance.appFirstInstallType);
        Assert.Equal("UA-00000000-1", GameEngine.buildConfiguration.googleAnalyticsTrackingID);
    }

    [Fact]
    public void LocationChangeRunsTheAdRulesOfThatLocation()
    {
        Begin();
        StartServices();
        // Makes an interstitial ready, so only the location's rules decide whether one shows.
        HZInterstitialAd.MakeAvailable();

        // Shipped: first interstitial 10 minutes after the install.
        GameEngine.Instance.location = "HalfTime";
        // The install date is now, under the 10 minutes, so nothing shows.
        Assert.False(HZInterstitialAd.IsShowing());

        // Moving the install date back 11 minutes passes the 10-minute delay.
        GameEngineStorage.Instance.installDate = DateTime.Now.AddMinutes(-11);
        GameEngine.Instance.location = "Game";
        // With the delay past, "Game" still shows no ad, while "HalfTime" does.
        Assert.False(HZInterstitialAd.IsShowing());
        GameEngine.Instance.location = "HalfTime";
        Assert.True(HZInterstitialAd.IsShowing());
        HZInterstitialAd.Dismiss();

        // One interstitial per 3 minutes.
        HZInterstitialAd.MakeAvailable();
        GameEngine.Instance.location = "GameOver";
        // An interstitial was just shown, so the 3-minute pacing blocks this one.
        Assert.False(HZInterstitialAd.IsShowing());
        GameEngineAds.Instance.lastInterstitialAd = DateTime.Now.AddMinutes(-4);
        // The last interstitial is now 4 minutes back, and assigning the same location again
        // reruns the rules, so the ad shows.
        GameEngine.Instance.location = "GameOver";
        Assert.True(HZInterstitialAd.IsShowing());
    }

    [Fact]
    public void StorageValuesSurviveSaveAndAFreshLoad()
    {
        string dir = Begin();
        StartServices();
        DateTime installDate = GameEngineStorage.Instance.installDate;
        GameEnginePropertyList plist = GameEngineStorage.Instance.plist;
        plist.setString("QuickGame_LeftSeason", "Nations");
        plist.setInt("QuickGame_LeftTeam", 4);
        plist.setInt("Party/Goals", 2);
        int beforeSave = 0;
        // Counts saves through the beforeSave event; each of the two calls below is expected to
        // save once.
        GameEngineStorage.beforeSave += () => beforeSave++;
        GameEngineNewsfeed.Instance.SetNextShowDate();
        GameEngineAds.Instance.adsDisableTemporarlyForSeconds(600);
        Assert.Equal(2, beforeSave);

        // Same folder, fresh engine: every value below comes back from disk.
        Begin(dir);
        StartServices();
        plist = GameEngineStorage.Instance.plist;
        Assert.Equal("Nations", plist.getString("QuickGame_LeftSeason", ""));
        Assert.Equal(4, plist.getInt("QuickGame_LeftTeam", -1));
        Assert.Equal(2, plist.getInt("Party/Goals"));
        // The "s" format keeps whole seconds, so the comparison ignores sub-second parts.
        Assert.Equal(installDate.ToString("s"), GameEngineStorage.Instance.installDate.ToString("s"));
        Assert.False(GameEngineAds.Instance.adsActive);
        // 600 seconds is shown as 10 minutes.
        Assert.Equal("Ads disabled for 10 minutes", GameEngineAds.Instance.adsRemoveVideoText);
        // The newsfeed's next date lies about an hour after SetNextShowDate, and the 10-second
        // window allows for time spent in the test.
        Assert.InRange(plist.getDate("NewsfeedNextShownDate", DateTime.MinValue), DateTime.Now.AddSeconds(3590), DateTime.Now.AddSeconds(3600));
        Assert.Equal(GameEngineStorage.InstallType.FREE, GameEngineStorage.Instance.appFirstInstallType);
    }

    [Fact]
    public void PathsReachNestedValuesAndMissingKeysGiveTheDefaults()
    {
        Begin();
        StartServices();
        GameEnginePropertyList config = GameEngineAppConfig.Instance.appConfig;

        // Slash-separated paths walk nested dictionaries; Convert.ToInt32 is used because the raw
        // value is returned as object.
        Assert.Equal(3, Convert.ToInt32(config.GetValueForPath("Ads/Pacing/OneInterstitialPerMinutes")));
        Assert.True(config.getBool("Ads/Networks/Heyzap/Enabled", false));
        Assert.Equal(2000f, config.getFloat("Newsfeed/CloseButtonDelay", 0f));
        // An array in the config comes back as an ArrayList whose entries are property lists.
        GameEnginePropertyList feed = (GameEnginePropertyList)((ArrayList)config.GetValueForPath("Newsfeed/Feeds"))[0];
        Assert.Equal("Welcome", feed.getString("Name", null));

        // A missing key gives null when no default is passed, and a given default is returned for
        // a missing key at any depth.
        Assert.Null(config.GetValueForPath("Ads/Missing"));
        Assert.Equal(7, config.GetValueForPath("Ads/Pacing/Missing/Deeper", 7));
        Assert.Equal(9, config.getInt("Ads/ShowLocations/Deeper", 9));
        Assert.True(config.getBool("Missing", true));
        Assert.Equal("x", config.getString("Pricing/Missing", "x"));
        Assert.Equal(DateTime.MinValue, config.getDate("Pricing/VideoWatchAmountRequired", DateTime.MinValue));
    }

    [Fact]
    public void CommaSeparatedStringMatchesMembersAndAll()
    {
        // Members are compared whole, with the space after the comma ignored, so "Game" does not
        // match "GameOver".
        Assert.True(GameEngineMisc.CommaSeparatedStringMatches("HalfTime, GameOver", "GameOver"));
        Assert.False(GameEngineMisc.CommaSeparatedStringMatches("HalfTime, GameOver", "Game"));
        // "All" matches only when it is listed; a list without it does not match All.
        Assert.True(GameEngineMisc.CommaSeparatedStringMatches("Menu,All", "All"));
        Assert.False(GameEngineMisc.CommaSeparatedStringMatches("Menu", "All"));
        // Empty and null lists match nothing.
        Assert.False(GameEngineMisc.CommaSeparatedStringMatches(string.Empty, "Menu"));
        Assert.False(GameEngineMisc.CommaSeparatedStringMatches(null, "All"));
    }

    [Fact]
    public void WatchedVideosDisableAdsForTheConfiguredTime()
    {
        Begin();
        StartServices();
        GameEngineAds ads = GameEngineAds.Instance;
        // The text is built from the 2 videos and the 7200 seconds read from the config.
        Assert.Equal("Watch 2 videos to disable Ads for 2 hours", ads.adsRemoveVideoText);

        ads.AdsRemoveVideoWatched();
        Assert.Equal("Watch 1 video to disable Ads for 2 hours", ads.adsRemoveVideoText);
        // One video is not enough; the count left drops to 1.
        Assert.False(ads.adsDisabledTemporarly);

        ads.AdsRemoveVideoWatched();
        Assert.True(ads.adsDisabledTemporarly);
        Assert.False(ads.adsActive);
        Assert.Equal("Ads disabled for 2 hours", ads.adsRemoveVideoText);
        // The end of the disabled time is stored as AdsDisabledUntil, 7200 seconds ahead, with 10
        // seconds of slack.
        Assert.InRange(GameEngineStorage.Instance.plist.getDate("AdsDisabledUntil", DateTime.MinValue), DateTime.Now.AddSeconds(7190), DateTime.Now.AddSeconds(7200));

        // While disabled, videos do not count, and no interstitial is shown.
        ads.AdsRemoveVideoWatched();
        // The count of videos left is back at 2 and does not drop while ads are disabled.
        Assert.Equal(2, ads.adsRemoveVideosToWatchLeft);
        // The install is an hour back, so the 10-minute delay is not what blocks the interstitial.
        GameEngineStorage.Instance.installDate = DateTime.Now.AddHours(-1);
        HZInterstitialAd.MakeAvailable();
        GameEngine.Instance.location = "HalfTime";
        Assert.False(HZInterstitialAd.IsShowing());

        // Once the time is over, ads are back.
        GameEngineStorage.Instance.plist.setDate("AdsDisabledUntil", DateTime.Now.AddSeconds(-1));
        // adsActive and the text follow the stored AdsDisabledUntil, so moving it into the past
        // re-enables ads without any other call.
        Assert.True(ads.adsActive);
        Assert.Equal("Watch 2 videos to disable Ads for 2 hours", ads.adsRemoveVideoText);
    }

    [Fact]
    public void SingletonIsRemadeAfterItsObjectIsDestroyed()
    {
        Begin();
        GameEngineAds ads = GameEngineAds.Instance;
        // Instance creates the component on a GameObject once and then hands back the same one.
        Assert.Same(ads, GameEngineAds.Instance);
        Assert.NotNull(ads.gameObject.GetComponent<GameEngineAds>());
        Host.LoadScene();
        // The instance survives a scene load.
        Assert.Same(ads, GameEngineAds.Instance);

        Begin();
        // Begin resets the host and destroys the object; Unity's == reports a destroyed object as
        // null while the C# reference remains.
        Assert.True(ads == null);
        // Instance then builds a new one.
        Assert.NotSame(ads, GameEngineAds.Instance);
        Assert.True(GameEngineAds.Instance != null);
    }

    [Fact]
    public void ScreenChangesAndControllerDisconnectsAreAnnounced()
    {
        Begin();
        StartServices();
        int screenChanges = 0, disconnects = 0;
        Action onScreen = () => screenChanges++;
        Action onDisconnect = () => disconnects++;
        GameEngine.screenPropertiesChanged += onScreen;
        GameEngineInput.onControllerDisconnected += onDisconnect;

        Host.Step(1f / 60f);
        // A frame with no change raises nothing.
        Assert.Equal(0, screenChanges);
        Screen.SetResolution(Screen.width + 10, Screen.height);
        Host.Run(3);
        // The resolution change is announced once over the next three frames.
        Assert.Equal(1, screenChanges);
        Rewired.ReInput.DisconnectController(0);
        // A controller disconnect is announced at once, without a frame step.
        Assert.Equal(1, disconnects);

        // The handlers are removed because the events are static and would otherwise outlive this
        // test.
        GameEngine.screenPropertiesChanged -= onScreen;
        GameEngineInput.onControllerDisconnected -= onDisconnect;
    }

    [Fact]
    public void BilinearBlendsTheFourNearestPixels()
    {
        Texture2D tex = new Texture2D(2, 2);
        // SetPixels fills rows from the bottom, so (0,0) and (1,1) are black and (1,0) and (0,1)
        // are white.
        tex.SetPixels(new[] { Color.black, Color.white, Color.white, Color.black });
        GameEngineTextureScale.Bilinear(tex, 3, 3);
        Assert.Equal(3, tex.width);
        // The corners of the 3x3 result land on source pixels and keep their colours.
        Assert.Equal(Color.black, tex.GetPixel(0, 0));
        Assert.Equal(Color.white, tex.GetPixel(2, 0));
        // The centre lies midway between all four pixels, two black and two white, giving 0.5;
        // (1,0) lies midway between black and white, so each channel is also 0.5.
        Assert.Equal(0.5f, tex.GetPixel(1, 1).r, 3);
        Assert.Equal(0.5f, tex.GetPixel(1, 0).g, 3);
    }
}
