/*
 * Central ad controller that lives across scenes as a single instance. At start it copies the
 * AdColony and Unity Ads ids for the chosen store, then sends interstitial and rewarded requests
 * to AdColony, Unity Ads or Chartboost. A countdown gates interstitials: it starts at 12 seconds,
 * and after an ad shows it restarts from delayBetweenAds. Menu interstitials try the network in
 * curAdsId first and fall back to the others, while rewarded requests rotate curAdsV4VCId on every
 * call. A completed reward from any network ends in RewardUser, which raises OnPlayerReward and
 * calls FuelReward on the main GameController3.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using ChartboostSDK;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys itself in Awake.
    /// </summary>
    public static AdsManager Instance { get; private set; }

    /// <summary>
    /// Stored in PlayerPrefs under "ads_enabled". A missing key reads as 1, so ads are on until
    /// this is set to false. ShowAds does not read this flag itself; AdsPeriodically and
    /// AdsRunAtStart check it before calling.
    /// </summary>
    public static bool AdsEnabled
    {
        get { return PlayerPrefs.GetInt("ads_enabled", 1) == 1; }
        set { PlayerPrefs.SetInt("ads_enabled", value ? 1 : 0); }
    }

    /// <summary>
    /// Raised by RewardUser after a rewarded video completes on any of the three networks.
    /// </summary>
    public event RewardDelegate OnPlayerReward;

    /// <summary>
    /// Chooses which per-store ids Start copies into the private fields, and which links MarketUrl
    /// and DeveloperProfileUrl return.
    /// </summary>
    public Market market;

    /// <summary>
    /// AdColony ids per store: the V4VC zone serves rewarded videos and the plain zone serves the
    /// menu video ads.
    /// </summary>
    [Space]
    public string adcolonyAppId_GP;
    public string adcolonyZone_GP;
    public string adcolonyZoneV4VC_GP;
    public string adcolonyAppId_Amazon;
    public string adcolonyZone_Amazon;
    public string adcolonyZoneV4VC_Amazon;
    public string adcolonyAppId_AppStore;
    public string adcolonyZone_AppStore;
    public string adcolonyZoneV4VC_AppStore;

    /// <summary>
    /// Unity Ads ids exist only for Google Play and the App Store, because MarketUsingUnityAds
    /// excludes Amazon.
    /// </summary>
    [Space(5)]
    public string unityadsGameId_GP;
    public string unityadsZoneV4VC_GP;
    public string unityadsGameId_AppStore;
    public string unityadsZoneV4VC_AppStore;

    /// <summary>
    /// Per-location switches read by ShowAds. MainMenu and Garage use the three-network path in
    /// ShowThreeAdsType; the other locations show a Chartboost interstitial.
    /// </summary>
    [Space(5)]
    public bool adsInMainMenu;
    public bool adsInGarage;
    public bool adsInLoading;
    public bool adsAtPause;
    public bool adsAtMissionEnd;
    public bool adsInGame;

    /// <summary>
    /// Seconds ShowAds stays locked after an ad is shown; applied by ResetAdsTimer and
    /// didDisplayInterstitial.
    /// </summary>
    public float delayBetweenAds;
    /// <summary>
    /// When set, Start loads levelName right after setting up the networks, so this object can sit
    /// in a first scene and persist into the next.
    /// </summary>
    public bool autoLoadNextScene;
    public string levelName;

    /// <summary>
    /// Preferred network for menu interstitials. ResetAdsTimer advances it, and so do three
    /// MainMenu load failures in a row.
    /// </summary>
    private Ads curAdsId;
    /// <summary>
    /// Preferred rewarded network; advanced after every ShowAdsReward call, whether or not a video
    /// was started.
    /// </summary>
    private Ads curAdsV4VCId;

    /// <summary>
    /// Active ids for the current market, filled in Start from the matching public fields.
    /// </summary>
    private string adcolonyAppId;
    private string adcolonyZone;
    private string adcolonyZoneV4VC;
    private string unityadsGameId;
    private string unityadsZoneV4VC;

    /// <summary>
    /// False while the countdown runs; ShowAds returns at once until Update sets it.
    /// </summary>
    private bool itsTimeToShowAds;
    private float timeToShowAdsDelay;
    /// <summary>
    /// Chartboost interstitial load failures at CBLocation.MainMenu. It resets to 0 when it reaches
    /// 3 or when ResetAdsTimer runs.
    /// </summary>
    private int fail;

    [Header("Links")]
    public string googlePlayUrl = "https://play.google.com/store/apps/developer?id=Calbetor%20Games";
    public string amazonUrl     = string.Empty;
    public string appstoreUrl   = string.Empty;

    [Space]
    public string profileGooglePlayUrl = string.Empty;
    public string profileAmazonUrl     = string.Empty;
    public string profileAppStoreUrl   = string.Empty;

    /// <summary>
    /// Returns the store link for the current market, or an empty string for any other Market
    /// value.
    /// </summary>
    public string MarketUrl
    {
        get
        { 
            switch(market)
            {
                case Market.Amazon:
                    return amazonUrl;
                case Market.AppStore:
                    return appstoreUrl;
                case Market.GooglePlay:
                    return googlePlayUrl;
                default:
                    return string.Empty;
            }
        }
    }

    public string DeveloperProfileUrl
    {
        get
        {
            switch(market)
            {
                case Market.Amazon:
                    return profileAmazonUrl;
                case Market.AppStore:
                    return profileAppStoreUrl;
                case Market.GooglePlay:
                    return profileGooglePlayUrl;
                default:
                    return string.Empty;
            }
        }
    }

	/// <summary>
	/// The first instance is kept across scene loads; any later copy is destroyed at once, so
	/// handlers and timers are never duplicated.
	/// </summary>
	private void Awake ()
    {
	    if(Instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
	}

    /// <summary>
    /// Paired with the removals in OnDisable, so the static Chartboost events never call into a
    /// disabled component.
    /// </summary>
    void OnEnable()
    {
        // Listen to all impression-related events
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
    }

    void OnDisable()
    {
        // Remove event handlers
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
    }

    void Start()
    {
        AdColony.OnV4VCResult = OnV4VCResult;

        // Amazon sets only the AdColony ids and leaves the Unity Ads ids null. Any other market
        // leaves all five null, so neither network is set up below.
        switch (market)
        {
            case Market.GooglePlay:
                adcolonyAppId = adcolonyAppId_GP;
                adcolonyZone = adcolonyZone_GP;
                adcolonyZoneV4VC = adcolonyZoneV4VC_GP;
                unityadsGameId = unityadsGameId_GP;
                unityadsZoneV4VC = unityadsZoneV4VC_GP;
                break;
            case Market.Amazon:
                adcolonyAppId = adcolonyAppId_Amazon;
                adcolonyZone = adcolonyZone_Amazon;
                adcolonyZoneV4VC = adcolonyZoneV4VC_Amazon;
                break;
            case Market.AppStore:
                adcolonyAppId = adcolonyAppId_AppStore;
                adcolonyZone = adcolonyZone_AppStore;
                adcolonyZoneV4VC = adcolonyZoneV4VC_AppStore;
                unityadsGameId = unityadsGameId_AppStore;
                unityadsZoneV4VC = unityadsZoneV4VC_AppStore;
                break;
        }

        // Unity Ads is initialized only for Google Play or the App Store, and only with a
        // non-empty game id.
        if (MarketUsingUnityAds() && !string.IsNullOrEmpty(unityadsGameId))
        {
            Advertisement.Initialize(unityadsGameId);
        }

        if (!string.IsNullOrEmpty(adcolonyAppId))
        {
            // The interstitial zone and the rewarded zone are registered in the same Configure
            // call.
            AdColony.Configure(Application.bundleIdentifier, adcolonyAppId, new string[] { adcolonyZone, adcolonyZoneV4VC });
        }

        // The first interstitial can appear no sooner than 12 seconds after start, whatever
        // delayBetweenAds is.
        timeToShowAdsDelay = 12f;

        if (autoLoadNextScene)
        {
            Application.LoadLevel(levelName);
        }

        Chartboost.cacheMoreApps(CBLocation.Default);
    }

    /// <summary>
    /// Counts down only while ads are locked. Once the delay goes negative the gate opens and stays
    /// open until a shown ad locks it again. Example: with delayBetweenAds 60, the gate reopens
    /// about 60 seconds after the last ad.
    /// </summary>
    void Update()
    {
        if (!itsTimeToShowAds)
        {
            timeToShowAdsDelay -= Time.deltaTime;
            if (timeToShowAdsDelay < 0)
            {
                itsTimeToShowAds = true;
            }
        }
    }

    /// <summary>
    /// Does nothing while the countdown runs or when the location's switch is off. The countdown
    /// restarts only when an ad actually shows, so a call where no ad appears leaves the gate open
    /// for the next call.
    /// </summary>
    public void ShowAds(Location loc)
    {
        Debug.Log("AdsManager : Show ad - " + loc.ToString());

        if (!itsTimeToShowAds)
            return;

        switch (loc)
        {
            case Location.MainMenu:
                if (adsInMainMenu)
                    ShowThreeAdsType();
                break;
            case Location.Garage:
                if (adsInGarage)
                    ShowThreeAdsType();
                break;
            case Location.Loading:
                if (adsInLoading)
                    Chartboost.showInterstitial(CBLocation.Default);
                break;
            case Location.Pause:
                if (adsAtPause)
                    Chartboost.showInterstitial(CBLocation.Default);
                break;
            case Location.MissionEnd:
                if (adsAtMissionEnd)
                    Chartboost.showInterstitial(CBLocation.Default);
                break;
            case Location.InGame:
                if (adsInGame)
                    Chartboost.showInterstitial(CBLocation.Default);
                break;
        }
    }

    /// <summary>
    /// Tries the preferred network from curAdsId first, then the other video network. AdColony and
    /// Unity Ads reset the timer here. The Chartboost fallback uses CBLocation.MainMenu, so
    /// didDisplayInterstitial resets the timer only if it appears, and didFailToLoadInterstitial
    /// counts its failures.
    /// </summary>
    void ShowThreeAdsType()
    {
        switch (curAdsId)
        {
            case Ads.AdColony:
                if (AdColony.IsVideoAvailable(adcolonyZone))
                {
                    AdColony.ShowVideoAd(adcolonyZone);
                    ResetAdsTimer();
                }
                else if (MarketUsingUnityAds() && Advertisement.IsReady())
                {
                    Advertisement.Show();
                    ResetAdsTimer();
                }
                else
                {
                    Chartboost.showInterstitial(CBLocation.MainMenu);
                }
                break;
            case Ads.UnityAds:
                if (MarketUsingUnityAds() && Advertisement.IsReady())
                {
                    Advertisement.Show();
                    ResetAdsTimer();
                }
                else if (AdColony.IsVideoAvailable(adcolonyZone))
                {
                    AdColony.ShowVideoAd(adcolonyZone);
                    ResetAdsTimer();
                }
                else
                {
                    Chartboost.showInterstitial(CBLocation.MainMenu);
                }
                break;
            case Ads.Chartboost:
                Chartboost.showInterstitial(CBLocation.MainMenu);
                break;
        }
    }

    public void ShowMoreGames()
    {
        Application.OpenURL(DeveloperProfileUrl);
    }

    public void OpenMarketPage()
    {
        Application.OpenURL(MarketUrl);
    }

    /// <summary>
    /// Returns true if a rewarded video was started and false if no network had one ready. The
    /// reward arrives later through OnV4VCResult, HandleShowResult or didCompleteRewardedVideo, not
    /// through this return value. When another network is used, or nothing is ready, a Chartboost
    /// rewarded video is cached for later calls if none is held.
    /// </summary>
    public bool ShowAdsReward()
    {
        bool shown = false;

        switch (curAdsV4VCId)
        {
            case Ads.AdColony:
                if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC))
                {
                    shown = true;
                    AdColony.OfferV4VC(true, adcolonyZoneV4VC);
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC))
                {
                    shown = true;
                    Advertisement.Show(unityadsZoneV4VC, new ShowOptions { resultCallback = HandleShowResult });
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else if (Chartboost.hasRewardedVideo(CBLocation.Default))
                {
                    shown = true;
                    Chartboost.showRewardedVideo(CBLocation.Default);
                }
                else
                {
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                    shown = false;
                }
                break;
            case Ads.UnityAds:
                if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC))
                {
                    shown = true;
                    Advertisement.Show(unityadsZoneV4VC, new ShowOptions { resultCallback = HandleShowResult });
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC))
                {
                    shown = true;
                    AdColony.OfferV4VC(true, adcolonyZoneV4VC);
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else if (Chartboost.hasRewardedVideo(CBLocation.Default))
                {
                    shown = true;
                    Chartboost.showRewardedVideo(CBLocation.Default);
                }
                else
                {
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                    shown = false;
                }
                break;
            case Ads.Chartboost:
                if (Chartboost.hasRewardedVideo(CBLocation.Default))
                {
                    shown = true;
                    Chartboost.showRewardedVideo(CBLocation.Default);
                }
                else if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC))
                {
                    shown = true;
                    Advertisement.Show(unityadsZoneV4VC, new ShowOptions { resultCallback = HandleShowResult });
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC))
                {
                    shown = true;
                    AdColony.OfferV4VC(true, adcolonyZoneV4VC);
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                else
                {
                    if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                        Chartboost.cacheRewardedVideo(CBLocation.Default);
                    shown = false;
                }
                break;
        }

        // Rotates the starting network on every call, so the next call begins with a different
        // provider even after a success.
        curAdsV4VCId++;
        if (curAdsV4VCId > Ads.Chartboost)
            curAdsV4VCId = Ads.UnityAds;

        return shown;
    }

    /// <summary>
    /// Every completed reward notifies subscribers first, then rewards fuel through the
    /// GameController3 on the object tagged Constants.MAIN_TAG.
    /// </summary>
    void RewardUser()
    {
        if (OnPlayerReward != null)
            OnPlayerReward();

        if (GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>())
        {
            GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().gasoline.FuelReward();
        }
    }

    /// <summary>
    /// AdColony passes success false for an offer that gives no reward, and nothing is granted.
    /// </summary>
    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
            RewardUser();
    }

    /// <summary>
    /// Closing the interstitial releases the LevelLoader wait that didDisplayInterstitial set.
    /// </summary>
    void didCloseInterstitial(CBLocation location)
    {
        WaitAds(false);
    }

    /// <summary>
    /// Holds the LevelLoader while the interstitial is on screen. Menu interstitials
    /// (CBLocation.MainMenu) also advance curAdsId and clear failures; other locations only restart
    /// the countdown.
    /// </summary>
    void didDisplayInterstitial(CBLocation location)
    {
        WaitAds(true);

        if (location == CBLocation.MainMenu)
        {
            ResetAdsTimer();
        }
        else
        {
            itsTimeToShowAds = false;
            timeToShowAdsDelay = delayBetweenAds;
        }
    }

    /// <summary>
    /// Clicking an interstitial releases the LevelLoader wait in the same way as closing it.
    /// </summary>
    void didClickInterstitial(CBLocation location)
    {
        WaitAds(false);
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        RewardUser();
    }

    /// <summary>
    /// Only menu failures count. Example: fail goes 1, 2, then 3, which resets it to 0 and advances
    /// curAdsId, so the next menu call starts with a different network.
    /// </summary>
    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        if (location == CBLocation.MainMenu)
        {
            fail++;
            if (fail == 3)
            {
                fail = 0;
                curAdsId++;
                if (curAdsId > Ads.Chartboost)
                    curAdsId = Ads.UnityAds;
            }
        }
    }

    /// <summary>
    /// Sends the wait flag to a LevelLoader if the scene has one; scenes without one are left
    /// alone.
    /// </summary>
    void WaitAds(bool wait)
    {
        LevelLoader loader = null;
        try
        {
            loader = FindObjectOfType<LevelLoader>();
        }
        catch
        {
        }

        if (loader != null)
            loader.WaitAds(wait);
    }

    /// <summary>
    /// Runs after an ad shows. It advances the menu rotation, wrapping to Ads.UnityAds after
    /// Ads.Chartboost, locks ads for delayBetweenAds seconds and clears the failure count.
    /// </summary>
    void ResetAdsTimer()
    {
        curAdsId++;
        if (curAdsId > Ads.Chartboost)
            curAdsId = Ads.UnityAds;

        itsTimeToShowAds = false;
        timeToShowAdsDelay = delayBetweenAds;
        fail = 0;
    }

    /// <summary>
    /// Start assigns Unity Ads ids only for these two markets.
    /// </summary>
    bool MarketUsingUnityAds()
    {
        return market == Market.GooglePlay || market == Market.AppStore;
    }

    /// <summary>
    /// Only a finished Unity Ads video pays out; skipped and failed results are only logged.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                RewardUser();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
