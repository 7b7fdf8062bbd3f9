// Stand-in for the Heyzap ads SDK: no ad network is reached. Interstitials are ready once the SDK
// starts and again after each show; a rewarded ad is ready after Fetch and, when shown, is watched to
// the end. Each step is printed through Debug.Log.
using UnityEngine;

namespace Heyzap
{
    public class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap: started for " + publisherId);
            HZInterstitialAd.load();
        }

        public static void SetGdprConsent(bool consent) => Debug.Log("Heyzap: GDPR consent " + consent);
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Debug.Log("Heyzap: banner shown at the " + options.Position);
    }

    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool loaded;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static bool IsAvailable() => loaded;

        internal static void load()
        {
            loaded = true;
            listener?.Invoke("available", "default");
        }

        /// <summary>Shows a loaded interstitial, then loads the next; without one it does nothing.</summary>
        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Heyzap: interstitial shown");
            listener?.Invoke("show", "default");
            listener?.Invoke("hide", "default");
            load();
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool loaded;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static bool IsAvailable() => loaded;

        public static void Fetch()
        {
            loaded = true;
            Debug.Log("Heyzap: rewarded ad fetched");
            listener?.Invoke("available", "default");
        }

        /// <summary>Shows a fetched rewarded ad, watched to the end; without one it does nothing.</summary>
        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Heyzap: rewarded ad shown");
            listener?.Invoke("show", "default");
            listener?.Invoke("incentivized_result_complete", "default");
            listener?.Invoke("hide", "default");
        }
    }
}
