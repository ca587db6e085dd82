/*
 * Runs banner, interstitial and rewarded-video ads across Unity Ads, Chartboost, AdMob and
 * StartApp. Start reads per-platform ids from a JSON text resource, initializes Unity Ads, starts
 * preloads on the other networks and then requests the banner. Each network's load callbacks set a
 * readiness flag. ShowInterstitialAd and HasRewardVideo read these flags in a fixed priority order
 * to pick one network. The ad-removal choice is stored in PlayerPrefs under "AdRemoved".
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;
using ChartboostSDK;
using GoogleMobileAds.Api;
using StartApp;
using MiniJSON;

public class AdManager : MonoBehaviour, StartAppWrapper.AdEventListener
{
	/// <summary>
	/// Null until Start assigns it, so Instance() returns null before then.
	/// </summary>
	private static AdManager _Instance = null;
	
	/// <summary>
	/// Readiness flags set by the Chartboost and StartApp callbacks below and read when choosing
	/// which network shows an ad.
	/// </summary>
	private bool CBInterstitialIsReady = false;
	private bool CBRewardVideoIsReady = false;
	private bool StartAppInterstitialAdIsReady = false;
	
	private BannerView AdMob_BannerView = null;
	private InterstitialAd AdMob_InterstitialView = null;
	/// <summary>
	/// True from the AdMob AdLoaded event until the ad is shown or fails; gates both showing and
	/// re-preloading.
	/// </summary>
	private bool AdMobInterstitialLoaded = false;
	
	string AdMobBannerId = string.Empty;
	string AdMobInterstitialId = string.Empty;
	
	/// <summary>
	/// Tracks whether the banner is wanted, not whether it has loaded; AdMobAdLoaded uses it to
	/// re-hide a banner that finishes loading after HideBanner.
	/// </summary>
	private bool BannerIsShowed = false;
	
	public static AdManager Instance()
	{
		return _Instance;
	}

	/// <summary>
	/// Selects which top-level section of the JSON config Start reads ids from.
	/// </summary>
	public static string platformkey = "android";
	
	/// <summary>
	/// Persists the flag as 1 and hides the banner immediately, which needs Start to have set the
	/// instance.
	/// </summary>
	public static void RemoveAd ()
	{
		PlayerPrefs.SetInt ("AdRemoved", 1);
		
		Instance().HideBanner();
	}
	
	public static bool IsAdRemoved ()
	{
		// A missing key reads as 0, so ads count as enabled until RemoveAd runs.
		return PlayerPrefs.GetInt ("AdRemoved", 0) ==1;
	}
	
	#region Chartboost
	void CBdidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
	{
		Debug.Log("CBdidFailToLoadInterstitial " + error.ToString());
		CBInterstitialIsReady = false;
	}

	void CBdidCacheInterstitial(CBLocation location) 
	{
		CBInterstitialIsReady = true;
	}

	void CBdidFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
	{
		Debug.Log("CBdidFailToLoadRewardedVideo " + error.ToString());
		CBRewardVideoIsReady = false;
	}

	void CBdidCacheRewardedVideo(CBLocation location)
	{
		CBRewardVideoIsReady = true;
	}

	void CBdidDismissRewardedVideo(CBLocation location)
	{
    	// A dismissed Chartboost video reports false; only CBdidCompleteRewardedVideo reports
    	// true.
    	didCompleteRewardedVideo(false);
	}

	void CBdidCloseRewardedVideo(CBLocation location)
	{

	}

	void CBdidClickRewardedVideo(CBLocation location)
	{
	}

	/// <summary>
	/// ShowRewardVideo assigns this with =, so each call replaces the previous listener and only
	/// the latest callback receives the result.
	/// </summary>
	public static event Action<bool> didCompleteRewardedVideo;
	void CBdidCompleteRewardedVideo(CBLocation location, int reward)
	{
    	didCompleteRewardedVideo(true);
	}

	void CBdidDisplayRewardedVideo(CBLocation location)
	{
	}

	void OnDisable (){        
        // Mirrors OnEnable so a disabled manager stops receiving Chartboost events; the two lists
        // must stay in step.
        Chartboost.didFailToLoadInterstitial -= CBdidFailToLoadInterstitial;
        Chartboost.didCacheInterstitial -= CBdidCacheInterstitial;
        Chartboost.didFailToLoadRewardedVideo -= CBdidFailToLoadRewardedVideo;
        Chartboost.didCacheRewardedVideo -= CBdidCacheRewardedVideo;
        Chartboost.didDismissRewardedVideo -= CBdidDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= CBdidCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= CBdidClickRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= CBdidCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= CBdidDisplayRewardedVideo;
	}

	void OnEnable(){
		Chartboost.didFailToLoadInterstitial += CBdidFailToLoadInterstitial;
		Chartboost.didCacheInterstitial += CBdidCacheInterstitial;
		Chartboost.didFailToLoadRewardedVideo += CBdidFailToLoadRewardedVideo;
		Chartboost.didCacheRewardedVideo += CBdidCacheRewardedVideo;
		Chartboost.didDismissRewardedVideo += CBdidDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += CBdidCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += CBdidClickRewardedVideo;
		Chartboost.didCompleteRewardedVideo += CBdidCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += CBdidDisplayRewardedVideo;
	}
	
	#endregion Chartboost
	
	#region StartAppInterstitialAd
	public void onReceiveAd()
	{
        // StartApp listener callbacks; ShowInterstitialAd clears the flag again after showing.
        StartAppInterstitialAdIsReady = true;
	}
	
	public void onFailedToReceiveAd()	{
        StartAppInterstitialAdIsReady = false;
	}
	#endregion StartAppInterstitialAd

	// Use this for initialization
	void Start ()
	{
		_Instance = this;

        // The resource must parse to a JSON object whose keys are platform names such as the value
        // of platformkey.
        Dictionary<string , object> jsonObject = Json.Deserialize(Resources.Load<TextAsset>("Cytenex.data").text) as Dictionary<string , object>;
        Dictionary<string , object> currentPlatformSection = null ;

		string UnityADSiD = string.Empty;

		if (jsonObject.ContainsKey(platformkey)) {
			currentPlatformSection = jsonObject[platformkey] as Dictionary<string, object>;

			if (currentPlatformSection.ContainsKey("unityadsId")) {
				// The Unity Ads id is stored as a JSON number, read as a 64-bit integer and turned
				// into text.
				UnityADSiD =  ((Int64)currentPlatformSection["unityadsId"]).ToString();
			}

			if (currentPlatformSection.ContainsKey("admob_banner_Id")) {
				AdMobBannerId =  currentPlatformSection["admob_banner_Id"] as string;				
			}
			
			if (currentPlatformSection.ContainsKey("admob_interstitial_Id")) {
				AdMobInterstitialId =  currentPlatformSection["admob_interstitial_Id"] as string;				
			}
			// AdMob preloading starts only when the platform section exists; otherwise
			// ShowInterstitialAd retries when the id is non-empty.
			AdMobPreloadInterstitial();
		}
		
		// Unity Ads starts only on a supported platform with a non-empty id; otherwise only a log
		// line is written.
		if (UnityEngine.Advertisements.Advertisement.isSupported && UnityADSiD != null && UnityADSiD.Length > 0)
		{
	        UnityEngine.Advertisements.Advertisement.allowPrecache = true;
	        UnityEngine.Advertisements.Advertisement.Initialize (UnityADSiD, false);
		} else {
	        UnityEngine.Debug.Log ("UnityAds is not supported. UnityADSiD is " + (UnityADSiD == null? "null":UnityADSiD));
		}
		
    	// Caching results arrive later through the Chartboost handlers that set the ready flags.
    	Chartboost.cacheInterstitial(CBLocation.Default);
    	Chartboost.cacheRewardedVideo(CBLocation.Default);
		
		//startapp
    	StartAppWrapper.loadAd(this);
    	
    	// Runs last so AdMobBannerId has already been read from the config.
    	ShowBanner ();
    	
	}
	
	#region Admob
	void OnAdMobInterstitialLoaded(object sender, EventArgs args)
	{
		AdMobInterstitialLoaded = true;
	}
	
	
	/// <summary>
	/// A failed load drops the ad object, so the next ShowInterstitialAd requests a fresh one.
	/// </summary>
	void OnAdMobInterstitialFailed (object sender, AdFailedToLoadEventArgs args)
	{
		AdMobInterstitialLoaded = false;		
		AdMob_InterstitialView.Destroy();
		AdMob_InterstitialView = null;
	}
	
	/// <summary>
	/// Clears the flag before Show so a second call cannot show the same ad twice.
	/// </summary>
	void AdMobShowInterstitial()
	{
		if (AdMobInterstitialLoaded)
		{
			AdMobInterstitialLoaded = false;
			AdMob_InterstitialView.Show();
		}
	}
	
	void OnAdMobInsterstitialFinished(object sender, EventArgs args)
	{
		// After an interstitial closes, a new one is requested right away for the next break.
		AdMobPreloadInterstitial();
	}
	
	/// <summary>
	/// Skips when an ad is already loaded; otherwise destroys any old ad object and builds a new
	/// one with fresh event handlers before requesting.
	/// </summary>
	void AdMobPreloadInterstitial()
	{
		if (AdMobInterstitialLoaded )
		{
			return;
		}
				
		if (AdMob_InterstitialView != null)
		{
			AdMob_InterstitialView.Destroy();
		}
		
		AdMob_InterstitialView = new InterstitialAd(AdMobInterstitialId);
		AdMob_InterstitialView.AdFailedToLoad += OnAdMobInterstitialFailed;
		AdMob_InterstitialView.AdLoaded += OnAdMobInterstitialLoaded;
		AdMob_InterstitialView.AdClosed += OnAdMobInsterstitialFinished;
		AdRequest request = new AdRequest.Builder()
		  .Build();
		
		AdMob_InterstitialView.LoadAd(request);
	}
	#endregion Admob
	/// <summary>
	/// If HideBanner ran while the banner was still loading, hides it once it arrives.
	/// </summary>
	void AdMobAdLoaded (object sender, EventArgs args)
	{
		if (BannerIsShowed)
		{
			return;
		}
		if (AdMob_BannerView != null) {
			AdMob_BannerView.Hide ();
		}
	}
	
	public void ShowBanner ()
	{
		if (BannerIsShowed)
		{
			return;
		}		
		BannerIsShowed = true;
		// The view is created and loaded once; later calls only show it again.
		if(AdMob_BannerView == null)
		{
			AdMob_BannerView = new BannerView (AdMobBannerId, AdSize.Banner, AdPosition.Bottom);
			AdRequest request = new AdRequest.Builder().Build();

			AdMob_BannerView.LoadAd (request);
			
			AdMob_BannerView.AdLoaded += AdMobAdLoaded;
		} else
		{
			AdMob_BannerView.Show ();
		}
	}
	
	public void HideBanner ()
	{
		BannerIsShowed = false;
		if (AdMob_BannerView != null) {
			AdMob_BannerView.Hide ();
		}
	}
		
	/// <summary>
	/// Return codes: 1 means the Unity Ads "rewardedVideoZone" is ready, 2 means Chartboost has a
	/// cached video, 0 means none. ShowRewardVideo takes the same codes.
	/// </summary>
	public int HasRewardVideo()
	{
		if(Advertisement.isReady("rewardedVideoZone"))
		{
			return 1;
		}
    	if(CBRewardVideoIsReady && Chartboost.hasRewardedVideo(CBLocation.Default)) 
    	{
			return 2;
		}
		return 0;
	}
	
	public void ShowRewardVideo(int index, Action<bool> callback)
	{
		AdManager.didCompleteRewardedVideo = callback;
		// Indexes 1 and 0 go to Unity Ads and 2 to Chartboost, whose result comes back through the
		// Chartboost completion and dismiss handlers.
		if(index ==1 || index ==0)
		{
			//UnityAds
			Advertisement.Show("rewardedVideoZone", new ShowOptions {
				pause = true,
				resultCallback = result => {
					Debug.Log("rewarded " + result.ToString());
					// Only ShowResult.Finished counts as rewarded; skipped or failed views pass
					// false.
					didCompleteRewardedVideo (result == UnityEngine.Advertisements.ShowResult.Finished);
				}});
		}else if(index==2 || index == 0)
		{		
	    	Chartboost.showRewardedVideo(CBLocation.Default);
		}
	}
	
	/// <summary>
	/// Tries Unity Ads, then Chartboost, then AdMob, then StartApp, and returns true as soon as one
	/// shows.
	/// </summary>
	public bool ShowInterstitialAd()
	{
		if(UnityEngine.Advertisements.Advertisement.isSupported && Advertisement.isReady())
		{
			Advertisement.Show ();
			return true;
		}
		if(CBInterstitialIsReady && Chartboost.hasInterstitial(CBLocation.Default)) 
		{
    		Chartboost.showInterstitial(CBLocation.Default);
    		return true;
    	}
    	
    	// A failed AdMob load leaves the view null; this restarts the request, which loads in the
    	// background and serves a later call.
    	if (AdMob_InterstitialView == null && !string.IsNullOrEmpty(AdMobInterstitialId))
    	{
    		AdMobPreloadInterstitial();
    	}
    	if (AdMobInterstitialLoaded )
    	{    		
    		AdMobShowInterstitial();
			return true;
    	}
    	
		if (StartAppInterstitialAdIsReady && StartAppWrapper.showAd())
		{			
			// Once a StartApp ad is shown, the flag is cleared and the next ad is requested.
			StartAppInterstitialAdIsReady = false;
		    StartAppWrapper.loadAd(this);
			return true;
		}
		    	
		return false;
	}
	
}
