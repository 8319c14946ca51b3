/*
 * Loads and shows AdMob interstitial and rewarded video ads, and turns a granted reward into a
 * game action. Start initializes the SDK, requests an interstitial and loads a rewarded video, and
 * each Show call requests the next ad. The reward callback only logs and sets a flag chosen by
 * adCode. Update acts on that flag on the next frame, calling GameManager to continue the run or
 * to double the coins.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdmobService : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later copy destroys only its own component, not its GameObject.
    /// </summary>
    public static AdmobService instance;

    public bool debugMode;
    public int adCode;

    [SerializeField]
    private string appId;
    [SerializeField]
    private string RewardAdId;
    [SerializeField]
    private string doubleCoinsAd;
    [SerializeField]
    private float interRepeatTime;
    [SerializeField]
    private string interstitialAdId;

    /// <summary>
    /// Inverted flag: false means a continue reward is waiting for Update, which sets it back to
    /// true.
    /// </summary>
    private bool keepPlayingReward = true;
    private bool DoubledCoins;


    private RewardBasedVideoAd RewardAd;
    private RewardBasedVideoAd DoubleCoinsRewardAd;
    private InterstitialAd InterstitialAd;
    private GameManager gm;

    public event System.EventHandler<System.EventArgs> OnAdLoaded;
    public event System.EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public event System.EventHandler<System.EventArgs> OnAdOpening;
    public event System.EventHandler<System.EventArgs> OnAdStarted;
    public event System.EventHandler<Reward> OnAdRewarded;
    public event System.EventHandler<System.EventArgs> OnAdClosed;
    public event System.EventHandler<System.EventArgs> OnAdLeavingApplication;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another admobservice on :" + this.gameObject.name);
            Destroy(this);
        }
    }

    // Use this for initialization
    private void Start()
    {
        gm = GameManager.instance;
        InitAdmob();
    }

    // Update is called once per frame
    private void Update()
    {
        // The two rewards sit in an else-if chain, so when both are pending the continue is
        // handled this frame and the doubling on the next.
        if (!keepPlayingReward)
        {
            keepPlayingReward = true;
            gm.KeepPlaying();
        }
        else if (DoubledCoins)
        {
            DoubledCoins = false;
            gm.DoubleCoins();
            // After doubling, the lose screen's button is hidden and a fresh rewarded video is
            // loaded.
            LoseScreenScript.instance.doubleCoinsBtnGo.SetActive(false);
            GetRewardAd();
        }
    }

    public void InitAdmob()
    {
        // With debugMode on, a fixed id overwrites the configured app id in the field itself.
        appId = (debugMode) ? "ca-app-pub-3940256099942544~3347511713" : appId;
        MobileAds.Initialize(appId);

        RequestInterstitial();
        RewardAd = RewardBasedVideoAd.Instance;
        DoubleCoinsRewardAd = RewardBasedVideoAd.Instance;

        // Both fields hold the one shared instance, so the handler is taken off before it is added:
        // it runs once a reward.
        DoubleCoinsRewardAd.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        RewardAd.OnAdRewarded += HandleRewardBasedVideoRewarded;

        GetRewardAd();
    }

    

    private void RequestInterstitial()
    {
        InterstitialAd = new InterstitialAd(interstitialAdId);
        AdRequest request = new AdRequest.Builder().Build();
        InterstitialAd.LoadAd(request);
    }

    public void ShowInterstitialAd()
    {
		if (InterstitialAd.IsLoaded())
		{
			InterstitialAd.Show();
			// A new InterstitialAd replaces the one just shown, so the field always points at the
			// latest request.
			RequestInterstitial();
			AnalyticsManager.LogEventString("watch_ad", "Interstitial_ad", "retry_screen");
		}
		else
		{
			RequestInterstitial();
		}
    }

    public void GetRewardAd()
    {
        // Same swap for the rewarded unit id, again overwriting the field.
        RewardAdId = (debugMode) ? "ca-app-pub-3940256099942544/5224354917" : RewardAdId;

        AdRequest request = new AdRequest.Builder().Build();
        RewardAd.LoadAd(request, RewardAdId);
    }

    public void ShowRewardAd()
    {
        if (RewardAd.IsLoaded())
        {
            RewardAd.Show();
            // The next video is requested one second after Show, through Invoke by method name.
            Invoke("GetRewardAd", 1f);
        }
        else
        {
            GetRewardAd();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        UiManager.instance.DebugMsg(adCode.ToString());

        // adCode 1 grants a continue and 2 doubles coins; any other value is only logged.
        if (adCode == 1)
        {
            AnalyticsManager.LogEventString("watch_ad", "rewarded_ad", "continue");
            keepPlayingReward = false;
        }
        else if (adCode == 2)
        {
			AnalyticsManager.LogEventString("watch_ad", "rewarded_ad", "doublecoins");

            DoubledCoins = true;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        UiManager.instance.DebugMsg("HandleRewardBasedVideoLeftApplication");
        print(
            "HandleRewardBasedVideoLeftApplication event received");
    }
}
