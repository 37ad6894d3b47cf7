using System;

using UnityEngine;
using Heyzap;


/// <summary>
/// Provides an interface for showing interstitials, banner ads and rewarded videos.
/// Each network can register to handle this functionality with the setAdsAdapter method.
/// </summary>
[Prefab("GameEngine/GameEngineAds")]
public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{

    /// <summary>
    /// Gets called when a rewarded video has been watched
    /// </summary>
    public static event System.Action OnRewardedInterstitialComplete;

    /// <summary>
    /// Gets called when status of ads (enable / disabled) changed 
    /// </summary>
    public static event System.Action OnAdStatusChanged;


    /// <summary>
    /// Gets called when status of banner changed
    /// </summary>
    public static event System.Action OnAdBannerChanged;

    /// <summary>
    /// Gets called when showing a interstitial. Useful for example to mute audio.
    /// </summary>
    public static event System.Action OnShowInterstitial;

    /// <summary>
    /// Gets called when hiding interstitial
    /// </summary>
    public static event System.Action OnHideInterstitial;


    public GameObject gameEngineBannerCanvasPrefab;
    public GameObject gameEngineInterstitialCanvasPrefab;
    public GameObject gameEngineRewardedInterstitialCanvasPrefab;


    /// <summary>
    /// Defaults of 3 videos and 10800 seconds (3 hours) hold until remote config overwrites them.
    /// videosWatched lives only in this field and is never stored, so progress toward removal
    /// starts at 0 on each run.
    /// </summary>
    int videosToWatch = 3;
    int videosWatchDisableForSeconds = 10800;
    int videosWatched = 0;

    /// <summary>
    /// Comma-separated location lists from config "Ads". A match in a hide list always wins over
    /// the show list, and "All" in either list matches every location or tag.
    /// </summary>
    string showLocations = string.Empty;
    string hideLocations = string.Empty;

    string showLocationsBanner = string.Empty;
    string hideLocationsBanner = string.Empty;

    GameEngineAdsAdapter adapter = null;

    [HideInInspector]
    public bool bannerOnTop = true;

    /// <summary>
    /// When an interstitital has last been shown
    /// </summary>
    [HideInInspector]
    public DateTime lastInterstitialAd = DateTime.MinValue;

    /// <summary>
    /// Ignore rewards for debugging and editor testing
    /// </summary>
    bool ignoreReward = false;

    /// <summary>
    /// Allow rewarded Ads to be shown as interstitital Ads
    /// </summary>
    bool allowRewardedAsIntersitial = false;

    /// <summary>
    /// One Interstitial per minutes (0 = no restriction) as defined in PList 'Ads/Pacing/OneInterstitialPerMinutes'
    /// </summary>
    [HideInInspector]
    public int pacingOneInterstitialAdPerMinute = 0;

    /// <summary>
    /// One Rewarded Video per minutes (0 = no restriction) as defined in PList 'Ads/Pacing/OneRewardedPerMinutes'
    /// </summary>
    [HideInInspector]
    public int pacingOneRewardedVideoPerMinute = 0;

    /// <summary>
    /// First interstitital after minutes (0 = no restriction) as defined in PList 'Ads/Pacing/FirstInterstitialAfterMinutes'
    /// </summary>
    [HideInInspector]
    public int pacingFirstInterstitialAfterMinutes = 0;

    /// <summary>
    /// After installation show no banner ads for minutes (0 = no restriction) as defined in PList 'Ads/Pacing/BannerHiddenUntilMinutes'
    /// </summary>
    [HideInInspector]
    public int pacingBannerHiddenUntilMinutes = 0;

    /// <summary>
    /// Reload banner each time banner is supposed to be shown. Needed for some networks (Chartboosts)
    /// </summary>
    [HideInInspector]
    public bool reloadBannerAfterHide = false;


    /// <summary>
    /// Subscribing to our own OnAdStatusChanged means any switch to disabled ads, whether permanent
    /// or timed, also takes the banner down.
    /// </summary>
    void Awake()
    {
        GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
        GameEngine.locationChangedEvent += OnLocationChanged;
        GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;

        GameEngineAds.OnAdStatusChanged += OnBannerAdStatusChanged;
    }

    /// <summary>
    /// Each config read falls back to the value already held, so a key missing from a later
    /// download keeps the earlier setting.
    /// </summary>
    void OnAppConfigDownloaded()
    {

        videosToWatch = Convert.ToInt32(GameEngineAppConfig.Instance.appConfig.GetValueForPath("Pricing/VideoWatchAmountRequired", videosToWatch));
        Debug.Log("videosToWatch " + videosToWatch);
        videosWatchDisableForSeconds = Convert.ToInt32(GameEngineAppConfig.Instance.appConfig.GetValueForPath("Pricing/VideoWatchRemoveAdsForSeconds", videosWatchDisableForSeconds));
        Debug.Log("videosWatchDisableForSeconds" + videosWatchDisableForSeconds);
        Debug.Log("GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool(, false)" + GameEngineAppConfig.Instance.appConfig.getBool("Ads/Networks/Heyzap/Enabled", false));
        if (GameEngineAppConfig.Instance.appConfig.getBool("Ads/Networks/Heyzap/Enabled", false))
        {
            // The adapter is created once and never replaced. If Heyzap is disabled in a later
            // config, an adapter that already exists stays active.
            if (adapter == null)
            {
                adapter = new GameEngineAdsAdapterHeyzap();
            }
        }
        else
        {
            Debug.Log("GameEngineAds: No Ad Adapter active");
        }

        GameEnginePropertyList plist = (GameEnginePropertyList)GameEngineAppConfig.Instance.appConfig.GetValueForPath("Ads", null);

        if (plist != null)
        {
            Debug.Log("this.showLocations" + plist.getString("ShowLocations", string.Empty));
            showLocations = plist.getString("ShowLocations", string.Empty);
            hideLocations = plist.getString("HideLocations", string.Empty);

            showLocationsBanner = plist.getString("ShowLocationsBanner", string.Empty);
            hideLocationsBanner = plist.getString("HideLocationsBanner", string.Empty);

            allowRewardedAsIntersitial = plist.getBool("AllowRewardedAsIntersitial", false);

            if (allowRewardedAsIntersitial)
                Debug.Log("GameEngineAds: Will allow rewarded as intersitital");

            // Read by full path, so the pacing values change only when "Ads" exists. Keys missing
            // inside it reset to 0, which means no restriction.
            GameEnginePropertyList pacingdict = (GameEnginePropertyList)GameEngineAppConfig.Instance.appConfig.GetValueForPath("Ads/Pacing", null);

            if (pacingdict != null)
            {
                pacingOneInterstitialAdPerMinute = pacingdict.getInt("OneInterstitialPerMinutes", 0);
                Debug.Log("this.pacingOneInterstitialAdPerMinute" + pacingdict.getInt("OneInterstitialPerMinutes", 0));
                pacingOneRewardedVideoPerMinute = pacingdict.getInt("OneRewardedPerMinutes", 0);
                pacingFirstInterstitialAfterMinutes = pacingdict.getInt("FirstInterstitialAfterMinutes", 0);
                pacingBannerHiddenUntilMinutes = pacingdict.getInt("BannerHiddenUntilMinutes", 0);
            }

            reloadBannerAfterHide = plist.getBool("ReloadBannerAfterHide", false);
            bannerOnTop = plist.getBool("BannerOnTop", true);


            bannerAdsEnabled = plist.getBool("BannerAdsEnabled", false);

        }
	
        // Re-run the location rules, because the adapter or the lists may only now exist for a
        // screen that was entered before the config arrived.
        if (!string.IsNullOrEmpty(GameEngine.Instance.location))
        {
            OnLocationChanged(GameEngine.Instance.location);
        }

    }

    /// <summary>
    /// Determines whether ads are active (shown).
    /// </summary>
    /// <value><c>true</c> if ads active; otherwise, <c>false</c>.</value>
    public bool adsActive
    {
        get
        {
            // Only apps first installed as FREE get ads. Any other install type counts as ad-free,
            // whatever the disable flags say.
            return GameEngineStorage.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE && !adsDisabled;
        }
    }

    /// <summary>
    /// Determines whether ads are disabled. Ads might be disabled for several reasons (for example due to a in-app purchase removing ads)
    /// </summary>
    /// <value><c>true</c> if ads disabled; otherwise, <c>false</c>.</value>
    public bool adsDisabled
    {
        get
        {
            Debug.Log("显示广告???:" + (adsDisabledPermanently || adsDisabledTemporarly));
             return adsDisabledPermanently || adsDisabledTemporarly;
        }
    }

    public bool adsDisabledPermanently
    {
        get
        {
            // Kept in the storage plist and saved at once, so it survives restarts. Raising
            // OnAdStatusChanged afterwards hides the banner through the handler wired up in Awake.
            return GameEngineStorage.Instance.plist.getBool("AdsDisabledPermanently", false);
        }
        set
        {
            Debug.Log("GameEngineAds: Disable Ads permanently");
            GameEngineStorage.Instance.plist.setBool("AdsDisabledPermanently", value);
            GameEngineStorage.Instance.Save();
            if (OnAdStatusChanged != null)
                OnAdStatusChanged();
        }
    }

    public void adsDisableTemporarlyForSeconds(int seconds)
    {
        // Stores an absolute local end time. A second call overwrites it and does not add to it.
        // For example, 10800 at 12:00 gives 15:00.
        DateTime dateUntil = DateTime.Now.AddSeconds(seconds);
        GameEngineStorage.Instance.plist.setDate("AdsDisabledUntil", dateUntil);
        GameEngineStorage.Instance.Save();
        if (OnAdStatusChanged != null)
            OnAdStatusChanged();
    }

    public void AdsRemoveVideoWatched()
    {
        // Videos count only while no timed disable is running. Once the count reaches
        // videosToWatch it resets. With 3 required, the third call disables ads for
        // videosWatchDisableForSeconds. A config value of 0 or less makes the first video enough.
        if (adsDisabledTemporarly == false)
        {
            videosWatched++;
            if (videosWatched >= videosToWatch)
            {
                videosWatched = 0;
                adsDisableTemporarlyForSeconds(videosWatchDisableForSeconds);
            }
        }
    }

    public int adsRemoveVideosToWatchLeft
    {
        get
        {
            int leftVideos = videosToWatch - videosWatched;
            // Clamped, because a later config can lower videosToWatch below the number already
            // watched.
            if (leftVideos < 0)
                leftVideos = 0;
            return leftVideos;
        }
    }

    public int adsRemoveWillRemoveForSeconds
    {
        get
        {
            return videosWatchDisableForSeconds;
        }
    }

    public bool adsDisabledTemporarly
    {
        get
        {
            // With no stored date, MinValue is used and reads as not disabled. The comparison uses
            // local wall-clock time, so changing the device clock shifts the end.
            return GameEngineStorage.Instance.plist.getDate("AdsDisabledUntil", DateTime.MinValue).CompareTo(DateTime.Now) > 0;
        }
    }

    /// <summary>
    /// Returns the given number of seconds as a rounded time string e.g. '2 hours'
    /// </summary>
    /// <value>The time string.</value>
    public string GetTimeStringFor(float seconds)
    {
        // Hours are rounded with Mathf.Round, which sends .5 to the even number: 5400 s gives "2
        // hours" and 9000 s also gives "2 hours". Just under an hour, 3599 s gives "60 minutes".
        if (seconds >= 60 * 60)
        {
            int hours = (int)Mathf.Round(seconds / (60 * 60));

            if (hours == 1)
                return "1 hour";
            else
                return hours + " hours";
        }
        // Anything under a minute, zero and negative values included, reads as "1 minute".
        if (seconds < 60)
            return "1 minute";

        int minutes = (int)Mathf.Round(seconds / 60);
        if (minutes == 1)
            return "1 minute";
        else
            return minutes + " minutes";
    }

    public string adsDisabledOfferedTime
    {
        get
        {
            return GetTimeStringFor(videosWatchDisableForSeconds);
        }
    }

    public string adsDisabledRemainingTime
    {
        get
        {
            // Past this check the stored end lies in the future, so the seconds below are
            // positive.
            if (adsDisabledTemporarly == false)
                return "0 hours";
            float seconds = (float)(GameEngineStorage.Instance.plist.getDate("AdsDisabledUntil", DateTime.MinValue) - DateTime.Now).TotalSeconds;
            return GetTimeStringFor(seconds);
        }
    }

    public string adsRemoveVideoText
    {
        get
        {
            // Order matters: paid installs and permanent removal come before the timed state, and
            // the video count is offered only when neither applies. Only exactly 1 left uses the
            // singular. Every other count, 0 included, uses the plural.
            if (GameEngineStorage.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID)
            {
                return "Ads disabled permanently";
            }
            else if (GameEngineAds.Instance.adsDisabledPermanently)
            {
                return "Ads disabled permanently";
            }
            else if (GameEngineAds.Instance.adsDisabledTemporarly)
            {
                return "Ads disabled for " + GameEngineAds.Instance.adsDisabledRemainingTime;
            }
            else if (GameEngineAds.Instance.adsRemoveVideosToWatchLeft == 1)
            {
                return "Watch " + GameEngineAds.Instance.adsRemoveVideosToWatchLeft + " video to disable Ads for " + GameEngineAds.Instance.adsDisabledOfferedTime;
            }
            else
            {
                return "Watch " + GameEngineAds.Instance.adsRemoveVideosToWatchLeft + " videos to disable Ads for " + GameEngineAds.Instance.adsDisabledOfferedTime;
            }
        }
    }

    bool ShouldPaceInterstitial()
    {
        // Check first interstitital
        if ((pacingFirstInterstitialAfterMinutes > 0) && (DateTime.Compare(GameEngineStorage.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes), DateTime.Now) > 0))
        {
            Debug.Log("GameEngineAds: Pacing first interstitial, too early");
            return true;
        }

        // Check max # interstitials
        if ((pacingOneInterstitialAdPerMinute != 0) && (DateTime.Compare(lastInterstitialAd.AddMinutes(pacingOneInterstitialAdPerMinute), DateTime.Now) > 0))
        {
            Debug.Log("GameEngineAds: Pacing interstitial, too early");
            return true;
        }

        // Do not pace
        return false;
    }

    bool ShouldPaceBanner()
    {
        // Check hoe long time until banner is shown for the first time
        if ((pacingBannerHiddenUntilMinutes > 0) && (DateTime.Compare(GameEngineStorage.Instance.installDate.AddMinutes(pacingBannerHiddenUntilMinutes), DateTime.Now) > 0))
        {
            Debug.Log("GameEngineAds: Pacing banner, too early");
            return true;
        }

        // Do not pace
        return false;
    }

    /// <summary>
    /// bannerShouldBeVisible records what the location rules want. forceBannerHidden overrides it
    /// for a while without erasing it, so lifting the override can restore the banner.
    /// </summary>
    [HideInInspector]
    public bool bannerAdsEnabled = false;
    [HideInInspector]
    public bool bannerShouldBeVisible = false;
    [HideInInspector]
    public bool forceBannerHidden = false;

    public void OnBannerAdStatusChanged()
    {
        // The event also fires when ads are switched on, but this handler acts only on disabling.
        if (GameEngineAds.Instance.adsDisabled)
        {
            // No ads left, prevent banner from showing immediately
            bannerShouldBeVisible = false;
            HideBanner();
        }
    }

    public void NotifyAddBannerChanged()
    {
        if (GameEngineAds.OnAdBannerChanged != null)
            GameEngineAds.OnAdBannerChanged();
    }

    public void ShowBanner()
    {
        if (GameEngineAds.Instance.adsDisabled)
        {
            // Don't show banner, we don't have any ads left!
            return;
        }

        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return;
        }

        // The intent is recorded before the forced-hidden check, so a banner requested while
        // forced hidden appears when ForceHideBanner(false) is called.
        bannerShouldBeVisible = true;

        if (forceBannerHidden)
        {
            // Postpone showing
            return;
        }

        // forceReload is used for one show only and then cleared. MonitorBannerState runs right
        // away so lastBannerRect and listeners catch up without waiting for Update.
        adapter.ShowBanner(bannerOnTop, forceReload);
        MonitorBannerState();
        NotifyAddBannerChanged();
        forceReload = false;
    }

    public void HideBanner(bool wasForced = false)
    {
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return;
        }

        // Passing true destroys the banner, so the next show has to load a new one.
        if (reloadBannerAfterHide)
        {
            adapter.HideBanner(true);
        }
        else
        {
            adapter.HideBanner();
        }
        NotifyAddBannerChanged();

        // A forced hide keeps the intent, so the banner can come back afterwards.
        if (!wasForced)
            bannerShouldBeVisible = false;
    }

    public void ForceHideBanner(bool force)
    {
        if (force)
        {
            forceBannerHidden = true;
            HideBanner(true);
        }
        else
        {
            forceBannerHidden = false;
            if (bannerShouldBeVisible)
                ShowBanner();
        }
    }

    /// <summary>
    /// Called when screen properties such as dimensions of banner ads has changed
    /// </summary>
    public void OnScreenPropertiesChanged()
    {
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return;
        }

        // Recreate banner give new screen properties
        forceReload = true;
        if (bannerShouldBeVisible)
        {
            // The banner is destroyed and, unless forced hidden, shown again at once so it is
            // rebuilt for the new dimensions.
            adapter.HideBanner(true);
            if (!forceBannerHidden)
                adapter.ShowBanner(bannerOnTop);
            NotifyAddBannerChanged();
        }

    }

    /// <summary>
    /// Call this method to show a interstitital ad.
    /// </summary>
    bool ShowInterstitial()
    {
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return false;
        }

        bool shown = adapter.ShowInterstitial();

        // The fallback passes a null action, which clears any reward callback still pending from
        // an earlier rewarded video.
        if (shown == false && allowRewardedAsIntersitial)
        {
            // no interstitial to show, try rewarded video
            return ShowRewardedVideo(null);
        }

        return shown;

    }

    public bool ShowVideo()
    {
        if (adapter == null)
        {
            return false;
        }

        return adapter.ShowVideo();

    }

    /// <summary>
    /// Call this method to show a rewarded interstitital ad.
    /// </summary>
    public bool ShowRewardedVideo(System.Action action)
    {
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return false;
        }

        // Assignment, not +=, so only one reward callback exists at a time and any other
        // subscribers are dropped. If the adapter cannot show, the callback is cleared, so no
        // reward can fire for a video that never played.
        GameEngineAds.OnRewardedInterstitialComplete = action;

        if (!adapter.ShowRewardedVideo())
        {
            GameEngineAds.OnRewardedInterstitialComplete = null;
            return false;
        }
        return true;
    }

    public void RewardedInterstitialComplete()
    {
        // The callback is not cleared after it runs. It stays until the next ShowRewardedVideo
        // replaces it.
        if (GameEngineAds.OnRewardedInterstitialComplete != null)
            GameEngineAds.OnRewardedInterstitialComplete();
    }

    bool forceReload = false;

    public void OnLocationChanged(string location)
    {
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return;
        }

        bool showInterstitial = true;
        bool showBanner = true;

        // Paid installs and disabled ads block both kinds before any location rule is checked.
        if (GameEngineStorage.Instance.appFirstInstallType != GameEngineStorage.InstallType.FREE)
        {
            // We have payed for this app, don't Ad it!
            showInterstitial = false;
            showBanner = false;
        }
        else if (adsDisabled)
        {
            // We don't have any ads left
            showInterstitial = false;
            showBanner = false;
        }

        // Check gloabl restrictions

        if (showInterstitial)
        {
            // See if ad should be shown anyway (or hidden)
            if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, GameEngine.Instance.location) || GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All"))
            {
                showInterstitial = false;
            }
            else if (!GameEngineMisc.CommaSeparatedStringMatches(showLocations, GameEngine.Instance.location) && !GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All"))
            {
                showInterstitial = false;
            }
        }

        if (showBanner)
        {
            // See if banner ad should be shown anyway (or hidden)
            if (GameEngineMisc.CommaSeparatedStringMatches(hideLocationsBanner, GameEngine.Instance.location) || GameEngineMisc.CommaSeparatedStringMatches(hideLocationsBanner, "All"))
            {
                showBanner = false;
            }
            else if (!GameEngineMisc.CommaSeparatedStringMatches(showLocationsBanner, GameEngine.Instance.location) && !GameEngineMisc.CommaSeparatedStringMatches(showLocationsBanner, "All"))
            {
                showBanner = false;
            }
        }


        // Show the interstitial
        if (showInterstitial && !ShouldPaceInterstitial())
        {
            Debug.Log("GameEngineAds: Show interstitial for location " + GameEngine.Instance.location);
            ShowInterstitial();
        }

        if (showBanner)
        {
            // The config switch BannerAdsEnabled applies only after the location rules, so it can
            // veto a banner but never force one.
            if (bannerAdsEnabled == false)
            {
                // Show no ads
                showBanner = false;
            }
           
        }

        // Show the banner
        if (showBanner && !ShouldPaceBanner() )
        {
            Debug.Log("GameEngineAds: Show banner ad for location " + GameEngine.Instance.location);
            ShowBanner();
        }
        else
        {
            // Every case without a banner calls HideBanner, which also clears
            // bannerShouldBeVisible.
            HideBanner();
        }
    }

    public void ShowInterstitial(string tag)
    {
        // The newsfeed hears about every tag, even when no adapter exists or ads are off.
        GameEngineNewsfeed.Instance.OnShowNewsfeed(tag);

        // Check wether interstitial ads are allowed for this tag
      
        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return;
        }

        bool showInterstitial = true;

        if (GameEngineStorage.Instance.appFirstInstallType != GameEngineStorage.InstallType.FREE)
        {
            // We have payed for this app, don't Ad it!
            Debug.Log("GameEngineAds: Don't show ads because of install type " + GameEngineStorage.Instance.appFirstInstallType);
            showInterstitial = false;
        }
        else if (adsDisabled)
        {
            Debug.Log("不显示广告--------");
            // We don't have any ads left
            Debug.Log("GameEngineAds: Don't show ads because of adsDisabled flag set");
            showInterstitial = false;
        }

        // Check gloabl restrictions
        if (showInterstitial)
        {
            // See if ad should be shown anyway. ("ShowLocations" to "" means hide all ads)
            if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, tag) || GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All"))
            {
                showInterstitial = false;
                Debug.Log("GameEngineAds: Don't show interstitial because tag " + tag + " is set to hide");
            }
            else if (!GameEngineMisc.CommaSeparatedStringMatches(showLocations, tag) && !GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All"))
            {
                showInterstitial = false;
                Debug.Log("GameEngineAds: Don't show interstitial because location " + tag + "  is not set to show");
            }
        }

        // Show the interstitial
        if (showInterstitial && !ShouldPaceInterstitial())
        {
            Debug.Log("GameEngineAds: Show interstitial for tag " + tag);
            ShowInterstitial();
        }
    }

    /// <summary>
    /// Starts at 0, so the first Update checks at once. After that the check runs every 0.25 s of
    /// unscaled time, which keeps it running while Time.timeScale is 0.
    /// </summary>
    float timeUntilBannerStateCheck;

    UnityEngine.Rect lastBannerRect = new UnityEngine.Rect(0, 0, 0, 0);

    public bool GetCurrentBannerDimensions(out UnityEngine.Rect banner)
    {
        // Zeroed first, so callers get an empty rect when there is no adapter.
        banner = new UnityEngine.Rect(0, 0, 0, 0);

        if (adapter == null)
        {
            // No Ad adapter, don't bother
            return false;
        }

        return adapter.GetCurrentBannerDimensions(out banner);
    }

    /// <summary>
    /// Mute game audio and hide UI prior to showing an interstitial
    /// </summary>
    public void WillShowInterstitial()
    {
        if (GameEngineAds.OnShowInterstitial != null)
            GameEngineAds.OnShowInterstitial();
    }

    public void WillHideInterstitial()
    {
        if (GameEngineAds.OnHideInterstitial != null)
            GameEngineAds.OnHideInterstitial();
    }

    public void Update()
    {
        timeUntilBannerStateCheck -= Time.unscaledDeltaTime;
        if (timeUntilBannerStateCheck < 0)
        {
            timeUntilBannerStateCheck = 0.25f;
            MonitorBannerState();
        }
    }

    public void MonitorBannerState()
    {
        // Monitor state of banner - if screen dimensions have changed, broadcast that
        UnityEngine.Rect banner;
        // While no banner is wanted, or it is forced hidden, an empty rect is reported so
        // listeners reserve no space for it.
        if ((bannerShouldBeVisible == false) || (forceBannerHidden == true))
        {
            banner = new UnityEngine.Rect(0, 0, 0, 0);
        }
        else
        {
            GetCurrentBannerDimensions(out banner);
        }

        // Listeners are notified only when the rect actually changes, not on every check.
        if (banner.Equals(lastBannerRect) == false)
        {
            lastBannerRect = banner;
            NotifyAddBannerChanged();
        }
    }
}
