/*
 * Wraps the Heyzap ad SDK for the game: Start registers display listeners, fetches a rewarded ad,
 * shows a bottom banner and opens a cooldown before any interstitial may appear. The cooldown is
 * the timeCheck flag, which reklamAralariAyarlamasi clears and a delayed Invoke of
 * timeCheckActivate sets again, so showAd and canShowAd pass only once the delay has elapsed and
 * an interstitial is loaded. A completed rewarded ad restarts the same cooldown, runs the one-shot
 * adSuccess callback stored by ShowIncentivizedAdForDoubleXp, and fetches the next rewarded ad.
 */
using UnityEngine;
using GameAnalyticsSDK;
 

public class AdManager : MonoBehaviour
{
    [HideInInspector]
    public static AdManager instance;
    private bool timeCheck;
    /// <summary>
    /// One-shot reward callback, cleared after it runs so a later completion cannot grant the same
    /// reward twice.
    /// </summary>
    private System.Action adSuccess;
    /// <summary>
    /// Both delays are in seconds, passed to Invoke through reklamAralariAyarlamasi.
    /// </summary>
    private int startGameDelayTime = 45;
    private int ad2adDelayTime = 45;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Read and written straight through PlayerPrefs, so the value persists between sessions; 0
    /// means not yet recorded.
    /// </summary>
    private int HAS_ACCEPTED_GDPR {
		get { return PlayerPrefs.GetInt ("HAS_ACCEPTED_GDPR", 0); }
		set { PlayerPrefs.SetInt ("HAS_ACCEPTED_GDPR", value); }
	}

    void Start()
    {
        Heyzap.HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
        
        var incentivizedAdListener = new Heyzap.HZIncentivizedAd.AdDisplayListener(delegate (string adState, string adTag){
            if(adState.Equals("incentivized_result_complete")){
                onIncentivizedAdSuccess();
            }

            if(adState.Equals("available")){

            }
        });

        var interstitialAdListener = new Heyzap.HZInterstitialAd.AdDisplayListener(delegate (string adState, string adTag){
            if(adState.Equals("hide")){
                
            }

            if(adState.Equals("available")){

            }
        });

        Heyzap.HZInterstitialAd.SetDisplayListener(interstitialAdListener);
		Heyzap.HZIncentivizedAd.SetDisplayListener(incentivizedAdListener);

        fetchIncentivizedAd();
        Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions {
     Position = Heyzap.HZBannerShowOptions.POSITION_BOTTOM
    });
        reklamAralariAyarlamasi(startGameDelayTime);
        
        // On the first run the pref is 0, so it is set to 1 and consent is passed to Heyzap; on
        // later runs this block is skipped.
        if (HAS_ACCEPTED_GDPR == 0) {
			HAS_ACCEPTED_GDPR = 1; //tell users they have accepted the GDPR

			//show this to users within the GDPR, and is required to serve personalized ads to them
			Heyzap.HeyzapAds.SetGdprConsent (true);
		}
    }
    /// <summary>
    /// Cancelling any pending timeCheckActivate first means only the newest delay counts, e.g.
    /// calling with 45 ten seconds into an earlier 45 s wait unlocks ads 45 s from now, not 35.
    /// </summary>
    public void reklamAralariAyarlamasi(int delayTime){
        timeCheck = false;
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate",delayTime);
    }

    void timeCheckActivate(){
        timeCheck = true;
    }
    public void showAd()
    {
        if (timeCheck && isInterstitialAdAvailable())
        {
            Heyzap.HZInterstitialAd.Show();
            // Restarting the cooldown right after showing keeps interstitials at least
            // ad2adDelayTime seconds apart.
            reklamAralariAyarlamasi(ad2adDelayTime);
        }
    }
    public bool canShowAd(){
        return (timeCheck && isInterstitialAdAvailable());
    }    
    public void showIncentivizedAd()
    {
        if(Heyzap.HZIncentivizedAd.IsAvailable()){
            Heyzap.HZIncentivizedAd.Show();
        }
    }

    public void fetchIncentivizedAd()
    {
        if (!Heyzap.HZIncentivizedAd.IsAvailable())
        {
            Heyzap.HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }

    public bool isInterstitialAdAvailable()
    {
        return Heyzap.HZInterstitialAd.IsAvailable();
    }

    public void onIncentivizedAdSuccess()
    {
        reklamAralariAyarlamasi(ad2adDelayTime);
        if (adSuccess != null)
        {
            adSuccess.Invoke();
            adSuccess = null;
        }
        // Requests the next rewarded ad so one is ready for the following offer.
        Heyzap.HZIncentivizedAd.Fetch();
    }

    public void ShowIncentivizedAdForDoubleXp()
    {
        adSuccess = () =>
        {
            GameAnalytics.NewDesignEvent("MyMetaData:DoubleXpClicked", 1f);
            UIManager.instance.earnDoubleXp();
        };
        showIncentivizedAd();
    }
}
