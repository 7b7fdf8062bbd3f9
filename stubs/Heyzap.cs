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

    /// <summary>What each kind of ad has of its own: its display listener and whether one is loaded.</summary>
    public class HZAd<TKind>
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        protected static bool loaded;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static bool IsAvailable() => loaded;

        protected static void tell(params string[] states)
        {
            foreach (string state in states) listener?.Invoke(state, "default");
        }
    }

    public class HZInterstitialAd : HZAd<HZInterstitialAd>
    {
        internal static void load()
        {
            loaded = true;
            tell("available");
        }

        /// <summary>Shows a loaded interstitial, then loads the next; without one it does nothing.</summary>
        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Heyzap: interstitial shown");
            tell("show", "hide");
            load();
        }
    }

    public class HZIncentivizedAd : HZAd<HZIncentivizedAd>
    {
        public static void Fetch()
        {
            loaded = true;
            Debug.Log("Heyzap: rewarded ad fetched");
            tell("available");
        }

        /// <summary>Shows a fetched rewarded ad, watched to the end; without one it does nothing.</summary>
        public static void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Heyzap: rewarded ad shown");
            tell("show", "incentivized_result_complete", "hide");
        }
    }
}
