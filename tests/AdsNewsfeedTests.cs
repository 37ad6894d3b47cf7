using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Ads (Heyzap adapter), analytics and the newsfeed through GameEngine's services, each test with
// its own app config.
public class AdsNewsfeedTests
{
    /// <summary>
    /// ShowLocations and HideLocations drive the interstitial test: Menu shows, Game never does.
    /// ShowLocationsBanner lists only Menu, and BannerOnTop false puts the banner at the bottom.
    /// </summary>
    const string AdsConfig =
        "<key>Ads</key><dict>" +
        "<key>Networks</key><dict><key>Heyzap</key><dict><key>Enabled</key><true/></dict></dict>" +
        "<key>ShowLocations</key><string>Menu,HalfTime</string>" +
        "<key>HideLocations</key><string>Game</string>" +
        "<key>ShowLocationsBanner</key><string>Menu</string>" +
        "<key>BannerAdsEnabled</key><true/><key>BannerOnTop</key><false/>" +
        "<key>Pacing</key><dict><key>OneInterstitialPerMinutes</key><integer>5</integer></dict>" +
        "</dict>";

    /// <summary>
    /// The image URL is a parameter so one test can point it at the local server and the other at a
    /// port nothing answers on. ShowEverySeconds 3600 is the delay the close test reads back from
    /// Storage.plist. The 2000 ms delay and 1000 ms fade make the close button interactable at 2 s
    /// and fully opaque at 3 s, and Left means only the left close button takes input.
    /// </summary>
    static string NewsfeedConfig(string imageUrl)
    {
        return "<key>Newsfeed</key><dict><key>Enabled</key><true/>" +
            "<key>ShowLocations</key><string>Menu</string><key>HideLocations</key><string>Game</string>" +
            "<key>ShowEverySeconds</key><integer>3600</integer>" +
            "<key>CloseButtonDelay</key><integer>2000</integer><key>CloseButtonFade</key><integer>1000</integer>" +
            "<key>CloseButtonPosition</key><string>Left</string>" +
            "<key>Feeds</key><array><dict><key>Enabled</key><true/><key>Name</key><string>Cup</string>" +
            "<key>Link</key><string>https://example.com/cup</string>" +
            "<key>ImageLocalFileNameLandscape</key><string>cup.png</string>" +
            "<key>ImageURLLandscape</key><string>" + imageUrl + "</string></dict></array></dict>";
    }

    /// <summary>
    /// A null dir gives a new directory, while passing the one from an earlier call lets a restart
    /// see the files saved there, which the cached-image check needs.
    /// </summary>
    static string Begin(string dir = null)
    {
        return TestScene.Fresh(dir);
    }

    // Brings up the services, gives the app config its test content and lets its Start raise
    // appConfigDownloadedEvent.
    static void StartServices(string config, string location)
    {
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineAppConfig.Instance.appConfig = GameEnginePropertyList.LoadFromString("<plist><dict>" + config + "</dict></plist>");
        GameEngine.Instance.location = location;
        Host.Step(1f / 60f);
    }

    /// <summary>
    /// A 64 by 32 gradient, so the 1024 by 1024 size asserted later can only come from the newsfeed
    /// scaling it.
    /// </summary>
    static byte[] MakePng()
    {
        Texture2D tex = new Texture2D(64, 32);
        for (int y = 0; y < 32; y++)
            for (int x = 0; x < 64; x++)
                tex.SetPixel(x, y, new Color(x / 64f, y / 32f, 0.5f, 1f));
        tex.Apply();
        return tex.EncodeToPNG();
    }

    // Serves one PNG on 127.0.0.1 and counts the requests.
    sealed class PngServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string url;
        public int requests;

        public PngServer(byte[] png)
        {
            // Port 0 lets the OS pick a free port, and the probe is stopped again so HttpListener
            // can bind to that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/cup.png";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // A background thread never keeps the test process alive. Closing the listener in
            // Dispose makes GetContext throw, and the empty catch turns that into the end of the
            // loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Interlocked is used because the test thread reads requests while this
                        // thread writes it.
                        Interlocked.Increment(ref requests);
                        context.Response.ContentType = "image/png";
                        context.Response.OutputStream.Write(png, 0, png.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }
    }

    /// <summary>
    /// The download runs beside the game loop, so this waits on wall-clock time: up to 10 s of
    /// frames with short sleeps between them, then the final assert fails if done is still false.
    /// </summary>
    static void StepUntil(Func<bool> done)
    {
        DateTime until = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < until)
        {
            Host.Step(1f / 60f);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Steps 0.05 s frames until the menu's own clock reaches time, at most 200 frames. A destroyed
    /// menu compares equal to null, which the check after closing relies on as well.
    /// </summary>
    static void StepFor(GameEngineNewsfeedMenu menu, float time)
    {
        for (int i = 0; i < 200 && menu != null && menu.time < time; i++)
            Host.Step(0.05f);
        Assert.True(menu != null && menu.time >= time);
    }

    /// <summary>
    /// The app starts at Game, a hide location, so the image is fetched and saved but no menu opens
    /// until the location becomes Menu, which opens it at once. The restart on the same directory
    /// must use the saved file, logging Newsfeed Image Cached and opening the menu with no second
    /// request.
    /// </summary>
    [Fact]
    public void NewsfeedImageIsDownloadedScaledSavedAndShownAtAListedLocationOnly()
    {
        string dir = Begin();
        string file = Path.Combine(dir, "Newsfeed", "cup.png");
        using (PngServer server = new PngServer(MakePng()))
        {
            StartServices(NewsfeedConfig(server.url), "Game");
            StepUntil(() => File.Exists(file));
            Assert.Equal(1, server.requests);
            Texture2D saved = new Texture2D(4, 4);
            saved.LoadImage(File.ReadAllBytes(file));
            Assert.Equal(new[] { 1024, 1024 }, new[] { saved.width, saved.height });
            Assert.Null(UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>());

            GameEngine.Instance.location = "Menu";
            GameEngineNewsfeedMenu menu = UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>();
            Assert.NotNull(menu);
            Host.Run(10);
            Assert.True(menu != null);
            Assert.Equal(1024, menu.newsFeedImage.sprite.texture.width);

            // A second start reads the saved file and downloads nothing.
            Begin(dir);
            StartServices(NewsfeedConfig(server.url), "Menu");
            Host.Run(10);
            Assert.Equal(1, server.requests);
            Assert.Contains(GoogleAnalyticsV4.loggedEvents, e => e.GetEventCategory() == "Newsfeed Image Cached");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>());
            Assert.Empty(Host.exceptions);
        }
    }

    /// <summary>
    /// The image is written first, so nothing is fetched and port 9 only has to be present. With
    /// Time.timeScale at 0, StepFor still needs menu.time to advance, so the menu's clock cannot
    /// run on scaled time.
    /// </summary>
    [Fact]
    public void NewsfeedMenuFadesInItsCloseButtonOpensTheLinkAndClosingSavesTheNextShowDate()
    {
        string dir = Begin();
        Directory.CreateDirectory(Path.Combine(dir, "Newsfeed"));
        File.WriteAllBytes(Path.Combine(dir, "Newsfeed", "cup.png"), MakePng());
        Time.timeScale = 0f;
        StartServices(NewsfeedConfig("http://127.0.0.1:9/unused.png"), "Menu");
        GameEngineNewsfeedMenu menu = UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>();
        Button close = menu.buttonCloseButtonLeftLandscape;

        // At 1.9 s the button is hidden and inert. At 2.5 s it is halfway through its 1 s fade, so
        // alpha is near 0.5. From 3 s on it is fully shown, while the right-side button never
        // takes input.
        StepFor(menu, 1.9f);
        Assert.False(close.interactable);
        Assert.Equal(0f, menu.canvasGroupCloseButtonLeftLandscape.alpha);
        StepFor(menu, 2.5f);
        Assert.True(close.interactable);
        Assert.InRange(menu.canvasGroupCloseButtonLeftLandscape.alpha, 0.4f, 0.6f);
        StepFor(menu, 3.2f);
        Assert.Equal(1f, menu.canvasGroupCloseButtonLeftLandscape.alpha);
        Assert.False(menu.buttonCloseButtonRightLandscape.interactable);

        // Tapping the image must open exactly one URL: the feed link passed through
        // MakeAffiliateLink.
        menu.newsFeedImage.GetComponent<Button>().OnSubmit(null);
        Assert.Equal(new[] { GameEngine.Instance.MakeAffiliateLink("https://example.com/cup") }, Application.openedURLs.ToArray());

        // After closing, the saved next-show date must lie about 3600 s ahead, and the 3500 lower
        // bound allows for the time the test itself took. Going back to Menu then opens nothing.
        close.OnSubmit(null);
        Host.Run(40);
        Assert.True(menu == null);
        DateTime next = GameEnginePropertyList.LoadFromFile(Path.Combine(dir, "Storage.plist")).getDate("NewsfeedNextShownDate", DateTime.MinValue);
        Assert.InRange((next - DateTime.Now).TotalSeconds, 3500, 3601);
        GameEngine.Instance.location = "Menu";
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>());

        // Without an app config the menu keeps its own close button timing.
        GameEngineAppConfig.Instance.appConfig = null;
        menu = UnityEngine.Object.Instantiate(GameEngineNewsfeed.Instance.gameEngineNewsFeedMenuPrefab).GetComponent<GameEngineNewsfeedMenu>();
        Assert.Equal(2f, menu.timeCloseButtonDelay);
        Assert.Empty(Host.exceptions);
    }

    /// <summary>
    /// With no ad available the call returns false, and a stray completion rewards nothing. A
    /// dismissed ad also rewards nothing, and only Complete runs the reward, once. While the ad
    /// shows, the audio is paused and muted, and afterwards the earlier volume of 0.8 comes back.
    /// </summary>
    [Fact]
    public void RewardedVideoRewardsOnlyWhenWatchedToTheEnd()
    {
        Begin();
        StartServices(AdsConfig, "Menu");
        int rewards = 0;
        Action reward = () => rewards++;

        Assert.False(GameEngineAds.Instance.ShowRewardedVideo(reward));
        GameEngineAds.Instance.RewardedInterstitialComplete();
        Assert.Equal(0, rewards);

        HZIncentivizedAd.MakeAvailable();
        Assert.True(GameEngineAds.Instance.ShowRewardedVideo(reward));
        HZIncentivizedAd.Dismiss();
        Assert.Equal(0, rewards);

        AudioListener.volume = 0.8f;
        HZIncentivizedAd.MakeAvailable();
        Assert.True(GameEngineAds.Instance.ShowRewardedVideo(reward));
        Assert.True(AudioListener.pause);
        Assert.Equal(0f, AudioListener.volume);
        HZIncentivizedAd.Complete();
        Assert.Equal(1, rewards);
        Assert.False(AudioListener.pause);
        Assert.Equal(0.8f, AudioListener.volume);
    }

    /// <summary>
    /// The ad is made available first, so only the location decides. Game is a hide location and
    /// Options is in neither list, so neither shows it, while Menu shows it and pauses the audio
    /// until Dismiss.
    /// </summary>
    [Fact]
    public void InterstitialsFollowTheShowAndHideListsAndPauseTheAudio()
    {
        Begin();
        StartServices(AdsConfig, "Game");
        HZInterstitialAd.MakeAvailable();

        GameEngine.Instance.location = "Game";
        GameEngine.Instance.location = "Options";
        Assert.False(HZInterstitialAd.IsShowing());

        GameEngine.Instance.location = "Menu";
        Assert.True(HZInterstitialAd.IsShowing());
        Assert.True(AudioListener.pause);
        HZInterstitialAd.Dismiss();
        Assert.False(AudioListener.pause);
    }

    /// <summary>
    /// Starting at Menu with no banner available shows nothing. After MakeAvailable, the location
    /// is set to Menu again so the service reacts. The expected Rect spans the full width, is
    /// HZBannerAd.Height tall and sits at y = Screen.height - Height.
    /// </summary>
    [Fact]
    public void BannerShowsAtTheBottomOnListedLocationsAndHidesElsewhere()
    {
        Begin();
        StartServices(AdsConfig, "Menu");
        Rect banner;
        Assert.False(GameEngineAds.Instance.GetCurrentBannerDimensions(out banner));

        HZBannerAd.MakeAvailable();
        GameEngine.Instance.location = "Menu";
        Assert.True(GameEngineAds.Instance.GetCurrentBannerDimensions(out banner));
        Assert.Equal(new Rect(0, Screen.height - HZBannerAd.Height, Screen.width, HZBannerAd.Height), banner);

        GameEngine.Instance.location = "Game";
        Assert.False(GameEngineAds.Instance.GetCurrentBannerDimensions(out banner));
    }

    /// <summary>
    /// Each LogEvent overload is checked through the fields it fills: a missing action reads
    /// undefined, a missing label reads empty and a missing value reads 0. PurchaseFailed with a
    /// null reason sends label Unknown and value 0 to Google Analytics, while its Unity Analytics
    /// event carries coins, Unknown and 42.
    /// </summary>
    [Fact]
    public void AnalyticsEventsReachBothTrackersWithCategoryActionLabelAndValue()
    {
        Begin();
        GameEngineAnalytics analytics = GameEngineAnalytics.Instance;
        Dictionary<string, object> data = new Dictionary<string, object> { { "k", 1 } };
        analytics.LogEvent("E0");
        analytics.LogEvent("E1", data);
        analytics.LogEvent("E2", data, "act");
        analytics.LogEvent("E3", data, "act", "lab");
        analytics.LogEvent("E4", data, "act", 7);
        analytics.LogEvent("E5", data, "act", "lab", 9);
        analytics.PurchaseSuccess("coins");
        analytics.PurchaseFailed("coins", null, 42);

        Assert.Equal(new[] { "E0|undefined||0", "E1|undefined||0", "E2|act||0", "E3|act|lab|0", "E4|act||7", "E5|act|lab|9",
            "Purchase Success|coins||0", "Purchase Failed|Purchase Failed|Unknown|0" },
            GoogleAnalyticsV4.loggedEvents.Select(e => e.GetEventCategory() + "|" + e.GetEventAction() + "|" + e.GetEventLabel() + "|" + e.GetEventValue()));
        // The GoogleAnalyticsV4 object in the scene must carry the build configuration's tracking
        // ID as otherTrackingCode.
        Assert.Equal(GameEngine.buildConfiguration.googleAnalyticsTrackingID, UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV4>().otherTrackingCode);
        Assert.Equal(new[] { "E0", "E1", "E2", "E3", "E4", "E5", "Purchase Success", "Purchase Failed" },
            UnityEngine.Analytics.Analytics.customEvents.Select(e => e.name));
        Assert.Equal("coins|Unknown|42", string.Join("|", UnityEngine.Analytics.Analytics.customEvents[7].data.Values));
    }
}
