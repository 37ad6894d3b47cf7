// Stand-in for the Heyzap ad network SDK (outside code). The network is not rebuilt: no ad is
// ever fetched from anywhere. An ad is there to show only after a test's own call to the
// stand-in-only MakeAvailable(), and a rewarded video completes only through the stand-in-only
// HZIncentivizedAd.Complete(). Everything is reported through the display listener that the
// caller registered, with these states:
//   full-screen ads: "available", "fetch_failed", "show", "failed" (nothing to show), "hide",
//                    and for incentivized videos "complete" / "incomplete" before "hide";
//   banner:          "show", "failed" (nothing to show), "hide".
// The static state clears on Host.resetting.
using System;
using UnityEngine;

namespace Heyzap
{
    /// <summary>The state shared by the three full-screen ad kinds (one instance per kind).</summary>
    class HZFullScreenAd
    {
        readonly string kind;
        public Action<string, string> listener;
        public int available;
        public bool showing;

        public HZFullScreenAd(string kind)
        {
            this.kind = kind;
            Host.resetting += Clear;
        }

        void Clear()
        {
            listener = null;
            available = 0;
            showing = false;
        }

        public void Report(string state)
        {
            if (listener != null)
                listener(state, "default");
        }

        public void Fetch()
        {
            Report(available > 0 ? "available" : "fetch_failed");
        }

        public bool IsAvailable()
        {
            return available > 0 && !showing;
        }

        public void Show()
        {
            if (!IsAvailable())
            {
                Debug.Log("Heyzap: no " + kind + " to show");
                Report("failed");
                return;
            }
            available--;
            showing = true;
            Debug.Log("Heyzap: showing " + kind);
            Report("show");
        }

        public void MakeAvailable()
        {
            available++;
            Report("available");
        }

        public void Close(string result)
        {
            if (!showing)
                return;
            showing = false;
            if (result != null)
                Report(result);
            Debug.Log("Heyzap: " + kind + " closed" + (result != null ? " (" + result + ")" : ""));
            Report("hide");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HZFullScreenAd ad = new HZFullScreenAd("interstitial");

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            ad.listener = listener == null ? null : new Action<string, string>(listener);
        }

        public static void Fetch() { ad.Fetch(); }
        public static bool IsAvailable() { return ad.IsAvailable(); }
        public static void Show() { ad.Show(); }

        /// <summary>Stand-in only: one interstitial is ready to show.</summary>
        public static void MakeAvailable() { ad.MakeAvailable(); }
        /// <summary>Stand-in only: the player closes the interstitial on screen.</summary>
        public static void Dismiss() { ad.Close(null); }
        /// <summary>Stand-in only: an interstitial is on screen.</summary>
        public static bool IsShowing() { return ad.showing; }
    }

    public static class HZVideoAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HZFullScreenAd ad = new HZFullScreenAd("video");

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            ad.listener = listener == null ? null : new Action<string, string>(listener);
        }

        public static void Fetch() { ad.Fetch(); }
        public static bool IsAvailable() { return ad.IsAvailable(); }
        public static void Show() { ad.Show(); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HZFullScreenAd ad = new HZFullScreenAd("incentivized video");

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            ad.listener = listener == null ? null : new Action<string, string>(listener);
        }

        public static void Fetch() { ad.Fetch(); }
        public static bool IsAvailable() { return ad.IsAvailable(); }
        public static void Show() { ad.Show(); }

        /// <summary>Stand-in only: one rewarded video is ready to show.</summary>
        public static void MakeAvailable() { ad.MakeAvailable(); }
        /// <summary>Stand-in only: the player watches the video on screen to its end ("complete", then "hide").</summary>
        public static void Complete() { ad.Close("complete"); }
        /// <summary>Stand-in only: the player closes the video early ("incomplete", then "hide").</summary>
        public static void Dismiss() { ad.Close("incomplete"); }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_TOP = "top";
        public const string POSITION_BOTTOM = "bottom";

        public string Position = POSITION_BOTTOM;
    }

    public class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        /// <summary>Height of a shown banner in screen pixels; it spans the screen width.</summary>
        public const float Height = 50f;

        static AdDisplayListener listener;
        static bool available;
        static bool visible;
        static string position = HZBannerShowOptions.POSITION_BOTTOM;

        static HZBannerAd()
        {
            Host.resetting += Clear;
        }

        static void Clear()
        {
            listener = null;
            available = false;
            visible = false;
            position = HZBannerShowOptions.POSITION_BOTTOM;
        }

        static void Report(string state)
        {
            if (listener != null)
                listener(state, "default");
        }

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            if (!available)
            {
                Debug.Log("Heyzap: no banner to show");
                Report("failed");
                return;
            }
            position = options.Position;
            if (visible)
                return;
            visible = true;
            Debug.Log("Heyzap: showing banner at the " + position);
            Report("show");
        }

        public static void Hide()
        {
            if (!visible)
                return;
            visible = false;
            Debug.Log("Heyzap: banner hidden");
            Report("hide");
        }

        public static void Destroy()
        {
            Hide();
        }

        /// <summary>
        /// The shown banner's rect in screen pixels, y from the top of the screen. False and an
        /// empty rect while no banner is shown.
        /// </summary>
        public static bool GetCurrentBannerDimensions(out Rect banner)
        {
            if (!visible)
            {
                banner = new Rect(0, 0, 0, 0);
                return false;
            }
            float y = position == HZBannerShowOptions.POSITION_TOP ? 0f : Screen.height - Height;
            banner = new Rect(0, y, Screen.width, Height);
            return true;
        }

        /// <summary>Stand-in only: the network has a banner to show from now on.</summary>
        public static void MakeAvailable()
        {
            available = true;
        }
    }
}
