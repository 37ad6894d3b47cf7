/*
 * Defines the interface every ad network implements and one Heyzap implementation of it. The base
 * class returns false or a zero banner from every call, so GameEngineAds can drive any adapter
 * without checking its type, and a false result tells it that nothing was shown. The Heyzap
 * subclass registers SDK display listeners and preloads ads when it is constructed. Its show
 * methods either show an ad that is ready or start a fetch and return false. Its listeners mute
 * audio while a full-screen ad is up, record the time for interstitial pacing, pass reward
 * completion back to GameEngineAds and fetch again after an ad closes.
 */
using Heyzap;
using UnityEngine;


/// <summary>
/// An interface for interacting with Ads implemented by different ad providers
/// </summary>
public partial class GameEngineAdsAdapter
{
    /// <summary>
    /// Ask the adapter to show a interstitial
    /// </summary>
    public virtual bool ShowInterstitial()
    {
        return false;
    }

    /// <summary>
    /// Ask the adapter to show a video not tied to reward
    /// </summary>
    public virtual bool ShowVideo()
    {
        return false;
    }

    /// <summary>
    /// Ask the adapter to show a rewarded video interstitial
    /// </summary>
    public virtual bool ShowRewardedVideo()
    {
        // A false result makes GameEngineAds.ShowRewardedVideo clear the reward callback it has
        // just stored.
        return false;
    }

    public virtual void ShowBanner(bool showOnTop = true, bool forceReload = false)
    {
        return;
    }

    public virtual void HideBanner(bool destroy = false)
    {
        return;
    }

    public virtual bool GetCurrentBannerDimensions(out Rect banner)
    {
        // A zero rect with false means there is no banner, which GameEngineAds.MonitorBannerState
        // compares against the last rect it saw.
        banner = new Rect(0, 0, 0, 0);
        return false;
    }


}

public class GameEngineAdsAdapterHeyzap : GameEngineAdsAdapter
{

    

    /// <summary>
    /// Holds the volume saved by PauseAudioListener so that ResumeAudioListener can restore it, so
    /// the two must be called in that order.
    /// </summary>
    public float previousAudioVolume;
    /// <summary>
    /// Follows only this adapter's own show and hide calls, not what the SDK reports, and gates
    /// GetCurrentBannerDimensions.
    /// </summary>
    public bool bannerVisible = false;

    HZBannerShowOptions showOptions;

    public GameEngineAdsAdapterHeyzap()
    {
        // Interstitials and plain videos share one listener, so both kinds mute audio and update
        // lastInterstitialAd.
        HZInterstitialAd.SetDisplayListener(listenerForInterstitial);
        HZVideoAd.SetDisplayListener(listenerForInterstitial);
        HZIncentivizedAd.SetDisplayListener(listenerForIncentivized);
        bannerListener = listenerForBanner;
        HZBannerAd.SetDisplayListener(bannerListener);
        showOptions = new HZBannerShowOptions();
        // Preloads every full-screen ad type so the first show request can find one ready.
        Fetch();
    }

    public void PauseAudioListener()
    {
        previousAudioVolume = AudioListener.volume;
        AudioListener.volume = 0f;
        AudioListener.pause = true;
    }

    public void ResumeAudioListener()
    {
        AudioListener.pause = false;
        AudioListener.volume = previousAudioVolume;
    }

    public void Fetch()
    {
        HZInterstitialAd.Fetch();
        HZVideoAd.Fetch();
        HZIncentivizedAd.Fetch();
    }

    public override bool ShowInterstitial()
    {
        // When nothing is loaded, a fetch is started and false is returned, so a later call may
        // succeed; GameEngineAds may then try a rewarded video instead.
        if (!HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Fetch();
            return false;
        }
        HZInterstitialAd.Show();
        return true;
    }

    public override bool ShowVideo()
    {
        if (!HZVideoAd.IsAvailable())
        {
            HZVideoAd.Fetch();
            return false;
        }
        HZVideoAd.Show();
        return true;
    }

    public override bool ShowRewardedVideo()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
            return false;
        }
        HZIncentivizedAd.Show();
        return true;
    }


    public override void ShowBanner(bool showOnTop = true, bool forceReload = false)
    {
        // GameEngineAds passes forceReload after the screen properties change, and destroying the
        // old banner makes the SDK build a new one.
        if (forceReload)
        {
            HZBannerAd.Destroy();
        }
        showOptions.Position = showOnTop ? HZBannerShowOptions.POSITION_TOP : HZBannerShowOptions.POSITION_BOTTOM;
        HZBannerAd.ShowWithOptions(showOptions);
        bannerVisible = true;
    }

    public override void HideBanner(bool destroy = false)
    {
        if (destroy)
        {
            HZBannerAd.Destroy();
        }
        else
        {
            HZBannerAd.Hide();
        }
        bannerVisible = false;
    }

  
    private static HZBannerAd.AdDisplayListener bannerListener;

    public override bool GetCurrentBannerDimensions(out Rect banner)
    {
        banner = new Rect(0, 0, 0, 0);

        if (!bannerVisible)
        {
            return false;
        }
        return HZBannerAd.GetCurrentBannerDimensions(out banner);
    }

    private void listenerForInterstitial(string adState, string adTag)
    {
        if (adState == "show")
        {
            // ShouldPaceInterstitial adds pacingOneInterstitialAdPerMinute to this time, so with a
            // value of 3 an ad shown at minute 10 blocks the next one until minute 13.
            GameEngineAds.Instance.lastInterstitialAd = System.DateTime.Now;
            PauseAudioListener();
            GameEngineAds.Instance.WillShowInterstitial();
        }
        else if (adState == "hide")
        {
            ResumeAudioListener();
            GameEngineAds.Instance.WillHideInterstitial();
            // Fetches all three types again after any interstitial or video closes.
            Fetch();
        }
    }

    private void listenerForIncentivized(string adState, string adTag)
    {
        if (adState == "show")
        {
            PauseAudioListener();
            GameEngineAds.Instance.WillShowInterstitial();
        }
        else if (adState == "complete")
        {
            // This runs the callback that was passed to GameEngineAds.ShowRewardedVideo. This
            // listener never sets lastInterstitialAd, so rewarded videos do not count toward
            // interstitial pacing.
            GameEngineAds.Instance.RewardedInterstitialComplete();
        }
        else if (adState == "hide")
        {
            ResumeAudioListener();
            GameEngineAds.Instance.WillHideInterstitial();
            // After a rewarded video closes, only rewarded ads are fetched again.
            HZIncentivizedAd.Fetch();
        }
    }

    private static void listenerForBanner(string adState, string adTag)
    {
        // Banner events are only logged and change no state.
        Debug.Log("GameEngineAdsAdapterHeyzap: banner " + adState);
    }
}
