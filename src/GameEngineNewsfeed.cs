/*
 * Reads the Newsfeed section of the downloaded app config into a list of feeds, loads each feed's
 * landscape and portrait images from a disk cache or downloads them, and shows a menu prefab for
 * the first feed when the rules allow. OnShowNewsfeed is the single gate. It runs after a config
 * load, after each download that yields a texture, and on every location change. It returns early
 * unless a location is known, no menu is showing, the first feed has an image for the current
 * orientation, pacing and nextShowDate have passed, and the location lists match.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;

// Connects to GameEngine's "Newsfeed" app config.

[Prefab]
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed>
{
    /// <summary>
    /// Holds GameEngineNewsfeedFeed objects built from the config. It is null until the first
    /// config load and is rebuilt from empty on each load.
    /// </summary>
    private ArrayList feeds;
    public GameObject gameEngineNewsFeedMenuPrefab;
    private GameEngineNewsfeedMenu gameEngineNewsFeedMenu;
    /// <summary>
    /// Earliest local time a newsfeed may show. Awake reads it from storage with DateTime.MinValue
    /// as the default, so a fresh install has no wait from this field.
    /// </summary>
    private DateTime nextShowDate;
    /// <summary>
    /// One hour by default and replaced by the config's ShowEverySeconds. It also serves as the
    /// fallback for the paid and no-ads intervals.
    /// </summary>
    private int showEverySeconds = 3600;
    private string showLocations;
    private string hideLocations;
    private int showEverySecondsPaid;
    private int showEverySecondsNoAds;
    [HideInInspector]
    public bool isShowing;
    /// <summary>
    /// Minutes after the install date before any newsfeed may show. Zero or less turns the check in
    /// ShouldPace off.
    /// </summary>
    public int pacingFirstInterstitialAfterMinutes;

    /// <summary>
    /// Set while a download coroutine for that orientation runs. OnShowNewsfeed uses it to skip the
    /// wrong-orientation analytics event for an image that is still on its way.
    /// </summary>
    public bool imageIsDownloadingPortrait = false;
    public bool imageIsDownloadingLandscape = false;

    void Awake()
    {
        // These subscriptions drive the class: a config load builds the feeds, a location change
        // retries showing, and an ad status change may move the next show date.
        GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
        GameEngine.locationChangedEvent += OnLocationChanged;
        GameEngineAds.OnAdStatusChanged += OnAdStatusChanged;
        nextShowDate = GameEngineStorage.Instance.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue);
    }

    public void OnLocationChanged(string location)
    {
        // The new location isn't passed on; OnShowNewsfeed reads the current location from
        // GameEngine instead.
        OnShowNewsfeed();
    }

    /// <summary>
    /// The 4x4 texture is a placeholder; LoadImage resizes it to the decoded image. The result is
    /// scaled to 1024x1024, written to the cache path, where the next config load reads it
    /// instead of downloading, and returned for showing now. A name containing ".jpg" selects JPG
    /// encoding, anything else PNG.
    /// </summary>
    public Texture2D DownloadNewsfeedImage(WWW www, string filename, string filepath)
    {
        var webTex = www.texture;
        var bytes = filename.Contains(".jpg") ? webTex.EncodeToJPG() : webTex.EncodeToPNG();
        // The downloaded texture is needed only for its encoded bytes, so it is destroyed before
        // the scaled copy is built.
        Destroy(webTex);
        var tex = new Texture2D(4, 4);
        tex.LoadImage(bytes);

        GameEngineTextureScale.Bilinear(tex, 1024, 1024);

        bytes = filename.Contains(".jpg") ? tex.EncodeToJPG() : tex.EncodeToPNG();

        File.WriteAllBytes(filepath, bytes);

        Debug.Log("下载图片？？？？----------");
        Debug.Log("GameEngineNewsfeed: Saving downloaded image " + filename + " to " + filepath);
        return tex;
    }
    /// <summary>
    /// Started by name from OnAppConfigDownloaded. It clears the downloading flag on both success
    /// and failure, and retries showing only when a texture came back.
    /// </summary>
    IEnumerator DownloadLandscapeNewsfeedImage(GameEngineNewsfeedFeed feed)
    {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Fetch");

        Debug.Log("GameEngineNewsfeed: Downloading landscape newsfeed image " + feed.imageUrlLandscape);

        var www = new WWW(feed.imageUrlLandscape);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            feed.imageTextureLandscape = DownloadNewsfeedImage(www, feed.imageLocalFileNameLandscape, feed.imageLocalFilePathLandscape);
            imageIsDownloadingLandscape = false;

            if (feed.imageTextureLandscape != null)
            {
                OnShowNewsfeed();
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", "Invalid Image Data" } });
            }
        }
        else
        {
            imageIsDownloadingLandscape = false;
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", www.error } });
            Debug.Log("GameEngineNewsfeed: Failed to download landscape image " + www.error);
        }
    }

    /// <summary>
    /// Mirrors the landscape coroutine, using the portrait URL, file name, path and flag.
    /// </summary>
    IEnumerator DownloadPortraitNewsfeedImage(GameEngineNewsfeedFeed feed)
    {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Fetch");

        Debug.Log("GameEngineNewsfeed: Downloading portrait newsfeed image " + feed.imageUrlPortrait);

        var www = new WWW(feed.imageUrlPortrait);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            feed.imageTexturePortrait = DownloadNewsfeedImage(www, feed.imageLocalFileNamePortrait, feed.imageLocalFilePathPortrait);
            imageIsDownloadingPortrait = false;

            if (feed.imageTexturePortrait != null)
            {
                OnShowNewsfeed();
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", "Invalid Image Data" } });
            }
        }
        else
        {
            imageIsDownloadingPortrait = false;
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object> { { "Reason", www.error } });
            Debug.Log("GameEngineNewsfeed: Failed to download portrait image " + www.error);
        }
    }

    /// <summary>
    /// Rebuilds the feed list each time a config arrives. With a null config, the previous list and
    /// settings stay as they were.
    /// </summary>
    void OnAppConfigDownloaded()
    {
        if (GameEngineAppConfig.Instance.appConfig == null)
        {
            return;
        }

        // Feeds are cleared even when the Newsfeed section is missing or disabled, which leaves
        // OnShowNewsfeed with nothing to show.
        feeds = new ArrayList();
        var newsfeed = (GameEnginePropertyList)GameEngineAppConfig.Instance.appConfig.GetValueForPath("Newsfeed");
        if ((newsfeed != null) && newsfeed.getBool("Enabled"))
        {
            // Each setting falls back to its current value, so a key missing from a later config
            // keeps the earlier value.
            this.showLocations = newsfeed.getString("ShowLocations", this.showLocations);
            this.hideLocations = newsfeed.getString("HideLocations", this.hideLocations);
            this.showEverySeconds = newsfeed.getInt("ShowEverySeconds", this.showEverySeconds);
            // The paid and no-ads intervals fall back to the general interval just read, not to
            // their own earlier values.
            this.showEverySecondsPaid = newsfeed.getInt("ShowEverySecondsPaid", this.showEverySeconds);
            this.showEverySecondsNoAds = newsfeed.getInt("ShowEverySecondsNoAds", this.showEverySeconds);

            // Pacing
            var pacing = (GameEnginePropertyList)GameEngineAppConfig.Instance.appConfig.GetValueForPath("Newsfeed/Pacing");
            if (pacing != null)
            {
                pacingFirstInterstitialAfterMinutes = pacing.getInt("FirstNewsfeedAfterMinutes");
            }

            var feedsLocal = newsfeed.GetValueForPath("Feeds") as ArrayList;
            foreach (GameEnginePropertyList feed in feedsLocal)
            {
                // Feeds that are disabled or have no Link are dropped, so every stored feed has
                // isEnabled true and a non-null linkUrl.
                if (!feed.getBool("Enabled"))
                {
                    continue;
                }

                var feedEngine = new GameEngineNewsfeedFeed();
                feedEngine.isEnabled = true;
                feedEngine.name = feed.getString("Name", "Unknown");
                feedEngine.linkUrl = feed.getString("Link", null);
                if (feedEngine.linkUrl == null)
                {
                    continue;
                }

                feedEngine.linkAnalyticsUrl = feed.getString("LinkAnalytics", null);
                feedEngine.imageLocalFileNameLandscape = feed.getString("ImageLocalFileNameLandscape", null);
                feedEngine.imageLocalFileNamePortrait = feed.getString("ImageLocalFileNamePortrait", null);
                // A file name becomes a path under persistentDataPath/Newsfeed, creating that
                // folder if needed, e.g. "banner.png" becomes
                // persistentDataPath/Newsfeed/banner.png. Without a name, that orientation has no
                // cache path and its image is never loaded or downloaded.
                if (feedEngine.imageLocalFileNameLandscape != null)
                {
                    var dir = Path.Combine(Application.persistentDataPath, "Newsfeed");
                    Directory.CreateDirectory(dir);
                    dir = Path.Combine(dir, feedEngine.imageLocalFileNameLandscape);
                    feedEngine.imageLocalFilePathLandscape = dir;
                }
                else
                {
                    feedEngine.imageLocalFilePathLandscape = null;
                }
                if (feedEngine.imageLocalFileNamePortrait != null)
                {
                    var dir = Path.Combine(Application.persistentDataPath, "Newsfeed");
                    Directory.CreateDirectory(dir);
                    dir = Path.Combine(dir, feedEngine.imageLocalFileNamePortrait);
                    feedEngine.imageLocalFilePathPortrait = dir;
                }
                else
                {
                    feedEngine.imageLocalFilePathPortrait = null;
                }
                feedEngine.imageUrlLandscape = feed.getString("ImageURLLandscape", null);
                feedEngine.imageUrlPortrait = feed.getString("ImageURLPortrait", null);
                // The feed is added before its images exist; the download coroutines fill its
                // textures later through this same object.
                feeds.Add(feedEngine);

                // A file already at the cache path is used as is, whatever the current URL says.
                // Otherwise a download runs and writes the file for next time.
                if (!string.IsNullOrEmpty(feedEngine.imageLocalFilePathLandscape))
                {
                    // See if this file is already on disk
                    if (File.Exists(feedEngine.imageLocalFilePathLandscape))
                    {
                        Debug.Log("GameEngineNewsfeed: Loading cached landscape image from " + feedEngine.imageLocalFilePathLandscape);
                        var filebytes = File.ReadAllBytes(feedEngine.imageLocalFilePathLandscape);
                        // LoadImage replaces the 4x4 size with the file's own size. Files saved by
                        // DownloadNewsfeedImage were already scaled to 1024x1024.
                        feedEngine.imageTextureLandscape = new Texture2D(4, 4);
                        feedEngine.imageTextureLandscape.LoadImage(filebytes);
                        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Cached");
                    }
                    else
                    {
                        // The flag is set before the coroutine starts, so a show attempt in the
                        // meantime knows the image is pending.
                        this.imageIsDownloadingLandscape = true;
                        StartCoroutine("DownloadLandscapeNewsfeedImage", feedEngine);
                    }
                }

                if (!string.IsNullOrEmpty(feedEngine.imageLocalFilePathPortrait))
                {
                    // See if this file is already on disk
                    if (File.Exists(feedEngine.imageLocalFilePathPortrait))
                    {
                        Debug.Log("GameEngineNewsfeed: Loading cached portrait image from " + feedEngine.imageLocalFilePathPortrait);
                        var filebytes = File.ReadAllBytes(feedEngine.imageLocalFilePathPortrait);
                        feedEngine.imageTexturePortrait = new Texture2D(4, 4);
                        feedEngine.imageTexturePortrait.LoadImage(filebytes);
                        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Cached");
                        continue;
                    }

                    this.imageIsDownloadingPortrait = true;
                    StartCoroutine("DownloadPortraitNewsfeedImage", feedEngine);
                    continue;
                }
            }
        }
        // Runs whether or not any feed was built. With cached images the first feed can show right
        // away, while pending downloads call this again when they finish.
        OnShowNewsfeed();
    }

    /// <summary>在线移动端广告数据显示&加载： 新闻推送  广告显示单张新闻推送。</summary>
    void ShowNewsfeed(GameEngineNewsfeedFeed feed)
    {
        // isShowing is set before the menu exists. Only OnCloseNewsfeed clears it, and the menu's
        // Close calls that.
        this.isShowing = true;
        var menuObject = Instantiate(gameEngineNewsFeedMenuPrefab);
        this.gameEngineNewsFeedMenu = menuObject.GetComponent<GameEngineNewsfeedMenu>();
        // The feed is assigned after Instantiate has already run the menu's Awake, which doesn't
        // use it. The menu's Start, which reads it, runs on a later frame.
        this.gameEngineNewsFeedMenu.feed = feed;
    }

    /// <summary>
    /// Only a switch to permanently disabled ads reschedules, so the no-ads interval is counted
    /// from now.
    /// </summary>
    public void OnAdStatusChanged()
    {
        if (GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently)
        {
            SetNextShowDate();
        }
    }

    /// <summary>
    /// A paid install takes priority over the no-ads case. For example, with ShowEverySeconds 3600
    /// and no paid or no-ads keys, every branch adds 3600 seconds. The date is saved at once, so
    /// the wait holds across restarts.
    /// </summary>
    public void SetNextShowDate()
    {
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID)
        {
            this.nextShowDate = DateTime.Now.AddSeconds(this.showEverySecondsPaid);
        }
        else if (GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently)
        {
            this.nextShowDate = DateTime.Now.AddSeconds(this.showEverySecondsNoAds);
        }
        else
        {
            this.nextShowDate = DateTime.Now.AddSeconds(this.showEverySeconds);
        }
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("NewsfeedNextShownDate", this.nextShowDate);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    public void OnCloseNewsfeed()
    {
        SetNextShowDate();
        isShowing = false;
    }

    /// <summary>
    /// Returns true while now is before installDate plus pacingFirstInterstitialAfterMinutes. For
    /// example, a value of 30 with an install at 10:00 blocks showing until 10:30.
    /// </summary>
    public bool ShouldPace()
    {
        // Pacing... do not show if the first ever interstitial must come after something has elapsed
        if (pacingFirstInterstitialAfterMinutes > 0)
        {
            var paceDate = GameEngineSingleton<GameEngineStorage>.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes);
            if (DateTime.Compare(paceDate, DateTime.Now) > 0) // earlier
            {
                Debug.Log("GameEngineNewsfeed: Pacing newsfeed, too early");
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each failed check simply returns and nothing is queued. Showing then waits for the next call
    /// from a location change, a config load or a finished download.
    /// </summary>
    public void OnShowNewsfeed(string location = null)
    {
        if (location == null)
        {
            location = GameEngineSingleton<GameEngine>.Instance.location;
        }
        if (location == null)
        {
            return;
        }

        // Don't show if a News Feed is already showing
        if (isShowing)
        {
            return;
        }

        if ((feeds == null) || (feeds.Count == 0))
        {
            return;
        }

        var feed = feeds[0] as GameEngineNewsfeedFeed; //这里只取第一个队列中第一个新闻推送用于展示
        if (!feed.isEnabled)
        {
            return;
        }

        // An Unknown orientation can't pick an image, so nothing shows. Orientations other than
        // the portrait and landscape values listed below skip both image checks.
        if (Screen.orientation == ScreenOrientation.Unknown)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> { { "Orientation", "Unknown" } });
            return;
        }

        if ((Screen.orientation == ScreenOrientation.Portrait) || (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
        {
            if (feed.imageTexturePortrait == null)
            {
                Debug.Log("GameEngineNewsfeed: No newsfeed image for portrait orientation");
                // While a download for this orientation is pending, the missing image isn't
                // logged, because that download will call back here.
                if (!imageIsDownloadingPortrait)
                {
                    GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> { { "Orientation", "Portrait" } });
                }
                return;
            }
        }
        if ((Screen.orientation == ScreenOrientation.LandscapeLeft) || (Screen.orientation == ScreenOrientation.LandscapeRight) || (Screen.orientation == ScreenOrientation.Landscape))
        {
            if (feed.imageTextureLandscape == null)
            {
                Debug.Log("GameEngineNewsfeed: No newsfeed image for landscape orientation");
                if (!imageIsDownloadingLandscape)
                {
                    GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object> { { "Orientation", "Landscape" } });
                }
                return;
            }
        }

        if (ShouldPace())
        {
            return;
        }

        // The hide list wins over the show list. A location matched on neither list, either by
        // name or by "All", shows nothing and leaves nextShowDate unchanged.
        if (DateTime.Now > nextShowDate)
        {
            if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, location) || GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All"))
            {
                // Don't show if the current location is on the hide list
            }
            else if (GameEngineMisc.CommaSeparatedStringMatches(showLocations, location) || GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All"))
            {
                // Show if the current location is on the show list
                ShowNewsfeed(feed);
            }
        }
    }
}
