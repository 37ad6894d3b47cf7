/*
 * Runs one newsfeed menu that GameEngineNewsfeed instantiates for a single feed. Awake picks a
 * left or right close button for the current orientation, at random unless config fixes the side,
 * and makes all close buttons transparent and unclickable. Start sets the image, hides the banner
 * and tells ads an interstitial is showing. Update enables and fades in the chosen close button
 * after a delay. Clicking the image opens the feed link, while clicking close waits half a second,
 * undoes those changes, tells GameEngineNewsfeed and destroys the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class GameEngineNewsfeedMenu : MonoBehaviour
{
    private AudioSource audioSource;
    public Image newsFeedImage;
    public GameEngineNewsfeedFeed feed;
    public CanvasGroup canvasGroupCloseButtonLeftLandscape;
    public Button buttonCloseButtonLeftLandscape;
    public CanvasGroup canvasGroupCloseButtonRightLandscape;
    public Button buttonCloseButtonRightLandscape;
    public CanvasGroup canvasGroupCloseButtonLeftPortrait;
    public Button buttonCloseButtonLeftPortrait;
    public CanvasGroup canvasGroupCloseButtonRightPortrait;
    public Button buttonCloseButtonRightPortrait;
    public Image imageHeaderLandscape;
    public Image imageHeaderPortrait;
    public CanvasGroup canvasGroupCloseButton;
    public Button buttonCloseButton;
    /// <summary>
    /// Seconds before the close button becomes clickable; config supplies this value in
    /// milliseconds.
    /// </summary>
    public float timeCloseButtonDelay = 2f;
    public float timeCloseButtonFadeIn = 1f; // from 0 alpha to 1 alpha
    /// <summary>
    /// Unscaled seconds since Awake, so the delay still runs when game time is paused.
    /// </summary>
    public float time = 0;

    public GameEngineMenuManager menuManager;

    public void Awake()
    {
        // Navigation events stay off until Close turns them back on.
        GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(false);
        canvasGroupCloseButton.alpha = 0f;
        time = 0f;

        // A random value from 0 to 1 picks the side, with above 0.5 meaning right. A
        // CloseButtonPosition of Left or Right, in any case, fixes it at 0 or 1; any other text
        // keeps the random pick.
        float buttonpos = UnityEngine.Random.value;

        if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig != null)
        {
            // The current seconds are converted to milliseconds as the default and the result
            // divided back, so CloseButtonDelay 1500 gives 1.5 seconds and a missing key keeps 2.
            timeCloseButtonDelay = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonDelay", timeCloseButtonDelay * 1000.0f) / 1000.0f;
            timeCloseButtonFadeIn = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonFade", timeCloseButtonFadeIn * 1000.0f) / 1000.0f;
            string buttonpostype = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getString("Newsfeed/CloseButtonPosition", null);
            if (!string.IsNullOrEmpty(buttonpostype))
            {
                if (buttonpostype.Equals("Left", StringComparison.OrdinalIgnoreCase))
                {
                    buttonpos = 0.0f;
                }
                else if (buttonpostype.Equals("Right", StringComparison.OrdinalIgnoreCase))
                {
                    buttonpos = 1.0f;
                }
            }
        }

        // Every orientation that isn't portrait uses the landscape set of buttons and header.
        if ((Screen.orientation == ScreenOrientation.Portrait) || (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
        {
            if (buttonpos > 0.5f)
            {
                this.buttonCloseButton = this.buttonCloseButtonRightPortrait;
                this.canvasGroupCloseButton = this.canvasGroupCloseButtonRightPortrait;
            }
            else
            {
                this.buttonCloseButton = this.buttonCloseButtonLeftPortrait;
                this.canvasGroupCloseButton = this.canvasGroupCloseButtonLeftPortrait;
            }

            // Both buttons of the active orientation are shown but left unclickable and
            // transparent. Update enables and fades in only the chosen one, so the other stays
            // invisible.
            this.buttonCloseButtonRightLandscape.gameObject.SetActive(false);
            this.canvasGroupCloseButtonRightLandscape.gameObject.SetActive(false);
            this.buttonCloseButtonLeftLandscape.gameObject.SetActive(false);
            this.canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(false);

            this.buttonCloseButtonRightPortrait.gameObject.SetActive(true);
            this.canvasGroupCloseButtonRightPortrait.gameObject.SetActive(true);
            this.buttonCloseButtonLeftPortrait.gameObject.SetActive(true);
            this.canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(true);

            this.buttonCloseButtonRightPortrait.interactable = false;
            this.buttonCloseButtonLeftPortrait.interactable = false;
            this.canvasGroupCloseButtonRightPortrait.alpha = 0.0f;
            this.canvasGroupCloseButtonLeftPortrait.alpha = 0.0f;

            this.imageHeaderLandscape.gameObject.SetActive(false);
            this.imageHeaderPortrait.gameObject.SetActive(true);
        }
        else
        {
            if (buttonpos > 0.5f)
            {
                this.buttonCloseButton = this.buttonCloseButtonRightLandscape;
                this.canvasGroupCloseButton = this.canvasGroupCloseButtonRightLandscape;
            }
            else
            {
                this.buttonCloseButton = this.buttonCloseButtonLeftLandscape;
                this.canvasGroupCloseButton = this.canvasGroupCloseButtonLeftLandscape;
            }

            this.buttonCloseButtonRightLandscape.gameObject.SetActive(true);
            this.canvasGroupCloseButtonRightLandscape.gameObject.SetActive(true);
            this.buttonCloseButtonLeftLandscape.gameObject.SetActive(true);
            this.canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(true);

            this.buttonCloseButtonRightPortrait.gameObject.SetActive(false);
            this.canvasGroupCloseButtonRightPortrait.gameObject.SetActive(false);
            this.buttonCloseButtonLeftPortrait.gameObject.SetActive(false);
            this.canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(false);

            this.buttonCloseButtonRightLandscape.interactable = false;
            this.buttonCloseButtonLeftLandscape.interactable = false;
            this.canvasGroupCloseButtonRightLandscape.alpha = 0.0f;
            this.canvasGroupCloseButtonLeftLandscape.alpha = 0.0f;

            this.imageHeaderLandscape.gameObject.SetActive(true);
            this.imageHeaderPortrait.gameObject.SetActive(false);
        }
    }

    public void Start()
    {
        Debug.Log("GameEngineNewsfeedMenu.start----------");

        audioSource = GetComponent<AudioSource>();
        // The image is set here rather than in Awake, because feed is assigned only after
        // Instantiate returns.
        OnScreenPropertiesChanged();
        transform.SetAsLastSibling();

        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Show", new Dictionary<string, object>() { { "Campagin", feed.name } });

        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(true);
        // Subscribed so the image follows orientation changes; Close unsubscribes.
        GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;
        GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();
        // The menu stays open: Update enables and fades in the close button, and OnCloseClicked
        // closes it.
        this.buttonCloseButton.interactable = false;
    }

    /// <summary>
    /// Uses the portrait texture in portrait orientations and otherwise falls back to landscape.
    /// This includes portrait with no portrait texture. With neither texture, the sprite is left as
    /// it was.
    /// </summary>
    public void OnScreenPropertiesChanged()
    {
        if (feed != null)
        {
            if ((Screen.orientation == ScreenOrientation.Portrait) || (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
            {
                if (feed.imageTexturePortrait != null)
                {
                    newsFeedImage.sprite = Sprite.Create(feed.imageTexturePortrait, new Rect(0, 0, feed.imageTexturePortrait.width, feed.imageTexturePortrait.height), new Vector2(0.5f, 0.5f));
                    return;
                }
            }
            if (feed.imageTextureLandscape != null)
            {
                newsFeedImage.sprite = Sprite.Create(feed.imageTextureLandscape, new Rect(0, 0, feed.imageTextureLandscape.width, feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    public void Update()
    {
        time += Time.unscaledDeltaTime;
        if (time > timeCloseButtonDelay)
        {
            this.buttonCloseButton.interactable = true;
            // Alpha rises linearly from 0 at the delay to 1 after the fade time. For example,
            // delay 2, fade 1 and time 2.5 give 1 - (3 - 2.5) / 1 = 0.5; later values are capped
            // at 1.
            this.canvasGroupCloseButton.alpha = 1f - (this.timeCloseButtonDelay + this.timeCloseButtonFadeIn - this.time) / this.timeCloseButtonFadeIn;
            if (this.canvasGroupCloseButton.alpha > 1f)
            {
                this.canvasGroupCloseButton.alpha = 1f;
            }
        }
    }

    /// <summary>
    /// Undoes what Awake and Start set up. OnCloseNewsfeed sets the next show date and clears
    /// isShowing, which lets a later feed show.
    /// </summary>
    void Close()
    {
        GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
        GameEngineSingleton<GameEngineNewsfeed>.Instance.OnCloseNewsfeed();
        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(false);
        GameEngine.screenPropertiesChanged -= OnScreenPropertiesChanged;

        GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Waits 0.5 seconds of real time, unaffected by time scale, before closing. The sound started
    /// in OnCloseClicked plays meanwhile.
    /// </summary>
    IEnumerator callOnCloseDelayed()
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + 0.5f)
        {
            yield return null;
        }
        Close();
    }

    public void OnCloseClicked()
    {
        audioSource.Play();
        StartCoroutine(callOnCloseDelayed());
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Close");
    }

    /// <summary>
    /// Requests the analytics URL and ignores the response.
    /// </summary>
    IEnumerator OpenAnalyticsURL(string url)
    {
        var www = new WWW(url);
        yield return www;
    }

    public void OnImageClicked()
    {
        audioSource.Play();

        if (feed.linkAnalyticsUrl != null)
        {
            StartCoroutine(OpenAnalyticsURL(feed.linkAnalyticsUrl));
        }
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Click");
        // The link goes through MakeAffiliateLink before it is opened, and the menu stays open
        // after the click.
        Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(feed.linkUrl));
    }
}
