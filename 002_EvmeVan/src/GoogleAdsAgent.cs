/*
 * Wraps AdMob banners, interstitials and rewarded video behind one component that is created on
 * demand on a "Plugins" GameObject, with Chartboost as a second source for interstitials, rewarded
 * video and its more-apps page. Ad unit IDs and options come from GoogleAdsSettings, and banners
 * and interstitials are cached by name in dictionaries. A rewarded video starts in showVideoAds,
 * which pauses the game. A close or dismiss handler then marks it done, and after a short
 * real-time delay Update hands the reward flag to the caller and restores the time scale. Off
 * Android and iOS, most methods return early or report false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using ChartboostSDK;

public class GoogleAdsAgent : MonoBehaviour
{
	
	#region PRIVATE MEMBERS

	protected static GoogleAdsAgent m_instance;

	protected bool m_runnable;
	/// <summary>
	/// Set by the AdMob or Chartboost reward handler while a video is up and passed to the caller's
	/// callback. It is cleared before each show and after the callback.
	/// </summary>
	protected bool m_isVideoAdsRewarding;
	/// <summary>
	/// True from a successful showVideoAds until returnVideoAdsCallback runs, which blocks a second
	/// video from starting in between.
	/// </summary>
	protected bool m_isVideoAdsPlaying;
	/// <summary>
	/// The Time.timeScale saved before a video sets it to 0, restored when the callback is
	/// delivered.
	/// </summary>
	protected float m_timeScaleNow;
	/// <summary>
	/// Real time, from Time.realtimeSinceStartup, at which the video was closed or dismissed.
	/// </summary>
	protected float m_startTime;
	protected bool m_isVideoAdsDone;
	/// <summary>
	/// Seconds of real time Update waits after a close before calling back. A reward event that
	/// arrives within this window still sets the flag.
	/// </summary>
	private const float VIDEO_DONE_TIME = 0.333f;

	/// <summary>
	/// While false, more-apps dismiss events are ignored; while true, a second showMoreApps is
	/// refused.
	/// </summary>
	protected bool m_isShowingMoreApps;

	protected Dictionary<string, BannerView > m_banners;
	protected Dictionary<string, InterstitialAd > m_interstitials;
	private RewardBasedVideoAd m_videoAds;
	private System.Action<bool> m_videoAdsCallback;
	private System.Action m_moreAppsCallback;

	#endregion

	#region GETTER/SETTER

	/// <summary>
	/// Creates the component on first access, so this getter does not return null.
	/// </summary>
	public static GoogleAdsAgent Instance
	{
		get{
			if (m_instance == null)
			{
				createInstanceIfNeed();
			}
			return m_instance;
		}
	}
	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// Reuses a GameObject named Plugins if one exists, otherwise makes one, then adds this
	/// component and runs init. The dictionaries only exist after init, so it must run before any
	/// other method.
	/// </summary>
	public static void createInstanceIfNeed()
	{
		if( m_instance == null )
		{
			GameObject plugin = GameObject.Find("Plugins");
			if (plugin == null) {
				plugin = new GameObject("Plugins");
			}
			m_instance = plugin.AddComponent<GoogleAdsAgent>();
			m_instance.init();
		}
	}
		
	/// <summary>
	/// Builds a BannerView for every entry in the settings. Dictionary.Add throws ArgumentException
	/// if a name is already present, so a repeated name in the list, or a second call without
	/// deleteAllBanner, raises it.
	/// </summary>
	public void initBanner () {

		if ( !m_runnable ) {
			return;
		}

		List<BannerData> data_array = GoogleAdsSettings.getBannersData();
		if ( data_array != null )
		{
			for (int i = 0; i < data_array.Count; i ++)
			{
				m_banners.Add(data_array[i].m_name, initBanner(data_array[i]));
			}
		}
		
	}

	public void hideBanner(string _name)
	{
		if ( !m_runnable )
		{
			return;
		}
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("hideBanner: " + _name);
		}
		if (m_banners.ContainsKey (_name)) {
			m_banners [_name].Hide ();
		} 
	}

	public void showBanner(string _name)
	{
		if ( !m_runnable )
		{
			return;
		}

		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("showBanner: " + _name);
		}

		if (m_banners.ContainsKey (_name)) {
			m_banners [_name].Show ();
			m_banners [_name].LoadAd (new AdRequest.Builder ().Build ());
		}
		else
		{
			// create new banner
			BannerData data_tmp = GoogleAdsSettings.getBannerDataByName(_name);
			// A name that is not yet cached is looked up in the settings and built on demand.
			// Names unknown to the settings are ignored.
			if ( data_tmp != null )
			{
				m_banners.Add(_name, initBanner(data_tmp));
				m_banners [_name].Show ();
				m_banners [_name].LoadAd (new AdRequest.Builder ().Build ());
			}
		}
	}

	public void deleteAllBanner()
	{
		if ( !m_runnable )
		{
			return;
		}

		if ( GoogleAdsSettings.isLogging )
		{
			Debug.Log("deleteAllBanner");
		}

		// Destroys every native banner and empties the cache. After this, showBanner rebuilds
		// banners from the settings by name.
		foreach( KeyValuePair<string, BannerView> v in m_banners )
		{
			v.Value.Destroy();
		}
		m_banners.Clear();

	}

	public void initInterstitials()
	{
		if ( !m_runnable )
		{
			return;
		}

		List<InterstitialData> interstitials_array = GoogleAdsSettings.getInterstitialsData();
		if ( interstitials_array != null )
		{
			for (int i = 0; i < interstitials_array.Count; i ++)
			{
				// Names already cached are skipped, so repeated calls neither throw nor replace
				// existing ads.
				if ( !m_interstitials.ContainsKey(interstitials_array[i].m_name) )
				{
					m_interstitials.Add(interstitials_array[i].m_name, CreateInterstitials(interstitials_array[i].AdId));
				}
			}
		}
	}

	public bool isInterstitialsAvailable( string _name )
	{
		if ( !m_runnable )
		{
			return false;
		}
		if ( m_interstitials.ContainsKey (_name) ) {
			return m_interstitials [_name].IsLoaded ();
		} 
		else
		{
			// A name with no cached AdMob ad falls back to whether Chartboost has an interstitial
			// cached at the AdNetwork location.
			return Chartboost.hasInterstitial(CBLocation.locationFromName ("AdNetwork"));
		}
	}

	public bool showInterstitials( string _name )
	{
		if ( !m_runnable )
		{
			return false;
		}

		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("showInterstitials: " + _name);
		}

		// Sources are tried in order: the named AdMob ad if loaded, then a cached Chartboost
		// interstitial, then a new AdMob load with a false result. An unknown name is created from
		// the settings and also returns false, so a later call can succeed once it has loaded.
		if (m_interstitials.ContainsKey (_name)) {
			if (m_interstitials [_name].IsLoaded ()) {
				m_interstitials [_name].Show ();
				string id_tmp = GoogleAdsSettings.getInterstitialIdByName(_name);
				if ( !string.IsNullOrEmpty(id_tmp) )
				{
					// The entry is replaced by a freshly loading ad so the next call has one
					// ready. The shown object is destroyed by onInterstitialsClosed when it
					// closes.
					m_interstitials[_name] = CreateInterstitials(id_tmp);
				}
				return true;
			} else if (Chartboost.hasInterstitial (CBLocation.locationFromName ("AdNetwork"))) {
				Chartboost.showInterstitial (CBLocation.locationFromName ("AdNetwork"));
				return true;
			}else {
				m_interstitials [_name].LoadAd (new AdRequest.Builder ().Build ());
			} 
		} else
		{
			string id_tmp = GoogleAdsSettings.getInterstitialIdByName(_name);
			if ( !string.IsNullOrEmpty(id_tmp) )
			{
				m_interstitials.Add(_name, CreateInterstitials(id_tmp));
			}
		}

		return false;
	}

	public void initVideoAds(  )
	{
		CreateVideoRequest();
	}


	/// <summary>
	/// Starts a new load whenever no AdMob video is ready, so polling this method keeps a request
	/// going.
	/// </summary>
	public bool isVideoAvailable()
	{
		if ( !m_runnable )
		{
			return false;
		}
		if( m_videoAds!=null && m_videoAds.IsLoaded () )
		{
			return true;
		}
		else
		{
			CreateVideoRequest();
			return false;
		}
	}

	public bool showVideoAds( System.Action<bool> _callback )
	{
		if ( !m_runnable )
		{
			return false;
		}

		// Refuses while a previous video's callback is still pending.
		if (m_isVideoAdsPlaying) {
			return false;
		}

		if (m_videoAds != null && m_videoAds.IsLoaded ()) {
			m_videoAdsCallback = _callback;
			m_isVideoAdsRewarding = false;
			m_isVideoAdsPlaying = true;
			m_videoAds.Show ();
			// The game is paused while the video shows. For example, a game running at 1 is set to
			// 0 here and back to 1 by returnVideoAdsCallback.
			m_timeScaleNow = Time.timeScale;
			Time.timeScale = 0;
			return true;
		} 
		else if (Chartboost.hasRewardedVideo (CBLocation.Default)) 
		{
			m_videoAdsCallback = _callback;
			m_isVideoAdsRewarding = false;
			m_isVideoAdsPlaying = true;
			Chartboost.showRewardedVideo (CBLocation.Default);
			m_timeScaleNow = Time.timeScale;
			Time.timeScale = 0;
			return true;
		} 
		else
		{
			// With no video from either source, a new AdMob load is started and the callback is
			// neither stored nor called.
			CreateVideoRequest();
			return false;
		}
	}

	#endregion

	#region PRIVATE METHODS

	private void init()
	{
		// Only Android and iOS set m_runnable and create the dictionaries. Elsewhere the
		// dictionaries stay null, and each public method that uses them returns before touching
		// them.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			m_runnable = true;

			m_isVideoAdsPlaying = false;
			m_isVideoAdsDone = false;
			m_isShowingMoreApps = false;
			m_banners = new Dictionary<string, BannerView> ();
			m_interstitials = new Dictionary<string, GoogleMobileAds.Api.InterstitialAd> ();
		} 
		else
		{
			m_runnable = false;
		}

	}


	protected BannerView initBanner( BannerData _data )
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("initBanner: " + _data.ToString ());
		}
		// Chooses smart or standard size from the settings. The ad is requested here only when
		// m_showOnLoad is set; otherwise the first request comes from showBanner.
		BannerView bannerView = new BannerView(_data.AdId, _data.m_isSmartBanner ? AdSize.SmartBanner : AdSize.Banner, _data.m_bannerPosition);
		if (_data.m_showOnLoad) {
			bannerView.LoadAd (new AdRequest.Builder ().Build ());
		}

		return bannerView;
	}


	private InterstitialAd CreateInterstitials( string _id )
	{
		InterstitialAd interstitial = new InterstitialAd (_id);
		// Every interstitial gets the close handler that destroys it after it is dismissed.
		interstitial.OnAdClosed += onInterstitialsClosed;
		// Load the interstitial with the request.
		interstitial.LoadAd(new AdRequest.Builder().Build());

		return interstitial;
	}


	private void CreateVideoRequest( )
	{
		if ( !m_runnable )
		{
			return;
		}

		// RewardBasedVideoAd.Instance is shared, so handlers are attached only once, on the first
		// request. The diagnostic handlers are attached only if logging is on at that moment.
		if (m_videoAds == null) {
			m_videoAds = RewardBasedVideoAd.Instance;
			m_videoAds.OnAdRewarded += onVideoAdRewarded;
			m_videoAds.OnAdClosed += onVideoAdClosed;
			if (GoogleAdsSettings.isLogging) {
				m_videoAds.OnAdLeavingApplication += onVideoAdLeftApp;
				m_videoAds.OnAdOpening += onVideoAdOpened;
				m_videoAds.OnAdStarted += onVideoAdStarted;
			}
		}

		m_videoAds.LoadAd(new AdRequest.Builder().Build(), GoogleAdsSettings.getVideoId());
	}

	#endregion


	/// <summary>
	/// Uses realtimeSinceStartup because scaled time does not advance while timeScale is 0 during
	/// the video. With a close at 10.0 s, the callback fires on the first frame after 10.333 s.
	/// </summary>
	void Update () {
		if (m_isVideoAdsDone) {
			if (Time.realtimeSinceStartup - m_startTime > VIDEO_DONE_TIME) {
				returnVideoAdsCallback ();
			}
		}
	}

	#region EVENT HANDLER

	private void onVideoAdRewarded(object sender, Reward reward)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("OnVideoAd Rewarded Now");
		}
		m_isVideoAdsRewarding = true;
	}

	private void onVideoAdClosed(object sender, EventArgs args)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("OnVideoAd Close Now");
		}
		// A close that arrives while a callback is already pending is ignored, so the delay is not
		// restarted. Otherwise the timer starts and the next video begins loading.
		if (m_isVideoAdsDone) {
			return;
		}

		m_isVideoAdsDone = true;
		m_startTime = Time.realtimeSinceStartup;
		CreateVideoRequest ();
	}

	private void onVideoAdStarted(object sender, EventArgs args)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("OnVideoAd Started");
		}
	}

	private void onVideoAdOpened(object sender, EventArgs args)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("OnVideoAd Opened");
		}
	}

	private void onVideoAdLeftApp(object sender, EventArgs args)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("OnVideoAd Leaving Game");
		}
	}


	/// <summary>
	/// Calls back at most once per video, then clears all video state and restores the saved time
	/// scale. With a null callback the state is still reset.
	/// </summary>
	private void returnVideoAdsCallback()
	{
		if ( m_videoAdsCallback != null )
		{
			m_videoAdsCallback(m_isVideoAdsRewarding);
			m_videoAdsCallback = null;
		}
		m_isVideoAdsRewarding = false;
		m_isVideoAdsPlaying = false;
		m_isVideoAdsDone = false;
		Time.timeScale = m_timeScaleNow;
	}


	/// <summary>
	/// The sender is the InterstitialAd that closed. After a successful show, showInterstitials has
	/// already put a new ad under that name whenever the settings give an ID.
	/// </summary>
	private void onInterstitialsClosed(object sender, EventArgs args)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("onInterstitialsClosed. ");
		}
		((InterstitialAd)sender).Destroy ();
	}

	#endregion
	#region Chartboost
	/// <summary>
	/// Runs only while Chartboost is uninitialized. It creates Chartboost, caches the more-apps
	/// page, a rewarded video and interstitials at both the AdNetwork and Default locations, then
	/// subscribes the handlers.
	/// </summary>
	public void initChartboost()
	{
		if (!CBExternal.isInitialized ()) {
			Chartboost.Create ();
			Chartboost.setShouldDisplayLoadingViewForMoreApps (true);

			if( !Chartboost.hasMoreApps(CBLocation.Default) )
			{
				Chartboost.cacheMoreApps (CBLocation.Default);
			}

			if( !Chartboost.hasRewardedVideo(CBLocation.Default) )
			{
				Chartboost.cacheRewardedVideo (CBLocation.Default);
			}

			if( !Chartboost.hasInterstitial(CBLocation.locationFromName ("AdNetwork")) )
			{
				Chartboost.cacheInterstitial (CBLocation.locationFromName ("AdNetwork"));
			}

			if( !Chartboost.hasInterstitial(CBLocation.Default) )
			{
				Chartboost.cacheInterstitial (CBLocation.Default);
			}

			Chartboost.didDismissMoreApps += CB_didDismissMoreApps;
			Chartboost.didCompleteRewardedVideo += CB_didCompleteRewardedVideo;
			Chartboost.didDismissRewardedVideo += CB_didDismissRewardedVideo;
			Chartboost.didDismissInterstitial += CB_didDismissInterstitial;
			Chartboost.didFailToLoadInterstitial += CB_didFailToLoadInterstitial;
		}
	}

	void CB_didFailToLoadInterstitial (CBLocation arg1, CBImpressionError arg2)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("CB_didFailToLoadInterstitial : " + arg2.ToString ());
		}
	}

	void CB_didDismissInterstitial (CBLocation obj)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("CB_didDismissInterstitial");
		}
		// Caches the next interstitial for the same location right after one is dismissed.
		Chartboost.cacheInterstitial (obj);
	}

	void CB_didDismissRewardedVideo (CBLocation obj)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("CB_didDismissRewardedVideo");
		}
		// A Chartboost dismissal feeds the same delayed callback path as an AdMob close, then
		// caches the next rewarded video.
		m_isVideoAdsDone = true;
		m_startTime = Time.realtimeSinceStartup;
		Chartboost.cacheRewardedVideo (obj);
	}

	void CB_didCompleteRewardedVideo (CBLocation arg1, int  arg2)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("CB_didCompleteRewardedVideo");
		}
		m_isVideoAdsRewarding = true;
	}

	void CB_didDismissMoreApps (CBLocation obj)
	{
		if (GoogleAdsSettings.isLogging) {
			Debug.Log ("CB_didDismissMoreApps");
		}
		// Dismissals not started by showMoreApps are ignored.
		if(!m_isShowingMoreApps)
		{
			return;
		}
		Chartboost.cacheMoreApps (obj);
		m_isShowingMoreApps = false;
		if (m_moreAppsCallback != null) {
			m_moreAppsCallback ();
			m_moreAppsCallback = null;
		}
	}

	public bool showCrossPromotion()
	{
		if ( !m_runnable )
		{
			return false;
		}

		// Uses the Default location, which is separate from the AdNetwork interstitial used as the
		// AdMob fallback. On a miss it starts caching and returns false.
		if( Chartboost.hasInterstitial(CBLocation.Default) )
		{
			Chartboost.showInterstitial(CBLocation.Default);
			return true;
		}
		Chartboost.cacheInterstitial (CBLocation.Default);
		return false;
	}
	public bool showMoreApps(System.Action _callback)
	{
		if ( !m_runnable )
		{
			return false;
		}

		// A second request while one is showing fails without replacing the stored callback.
		if(m_isShowingMoreApps)
		{
			return false;
		}

		if( Chartboost.hasMoreApps(CBLocation.Default) )
		{
			m_moreAppsCallback = _callback;
			m_isShowingMoreApps = true;
			Chartboost.showMoreApps(CBLocation.Default);
			return true;
		}
		Chartboost.cacheMoreApps (CBLocation.Default);
		return false;
	}
	#endregion
}
