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
        // Base defaults: each show returns false, meaning nothing was shown, and the banner calls
        // do nothing. Network adapters override these.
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


}

/// <summary>
/// Created by GameEngineAds only when the config key Ads/Networks/Heyzap/Enabled is true. Its
/// return values feed the fallback and reward handling there.
/// </summary>
public class GameEngineAdsAdapterHeyzap : GameEngineAdsAdapter
{

    

    public float previousAudioVolume;
    public bool bannerVisible = false;

    HZBannerShowOptions showOptions;

    public GameEngineAdsAdapterHeyzap()
    {
        
    }

    public void PauseAudioListener()
    {
        
    }

    public void ResumeAudioListener()
    {
      
    }

    public void Fetch()
    {
        
    }

    public override bool ShowInterstitial()
    {
        
        return false;
    }

    public override bool ShowVideo()
    {
        return false;
    }

    public override bool ShowRewardedVideo()
    {
  
     return false;
    }


    public override void ShowBanner(bool showOnTop = true, bool forceReload = false)
    {
        
    }

    public override void HideBanner(bool destroy = false)
    {
       
    }

  
    private static HZBannerAd.AdDisplayListener bannerListener;

    public override bool GetCurrentBannerDimensions(out Rect banner)
    {
        banner = new Rect(0, 0, 0, 0);

        return false;
    }

    private void listenerForInterstitial(string adState, string adTag)
    {
    }

    private void listenerForIncentivized(string adState, string adTag)
    {
    }

    private static void listenerForBanner(string adState, string adTag)
    {
    }
}
