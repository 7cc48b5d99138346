/*
 * Holds the ad configuration as a ScriptableObject loaded from a Resources asset named
 * GoogleAdsSettings, along with serializable records for banners, interstitials and the rewarded
 * video. Static accessors go through a lazily loaded shared instance. Name lookups return null
 * when no entry matches, and GoogleAdsAgent then creates nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;

[System.Serializable]
public class BannerData
{
	/// <summary>
	/// Key GoogleAdsAgent uses to cache and look up this banner.
	/// </summary>
	public string m_name;
	public string m_iOSId;
	public string m_androidId;
	public AdPosition m_bannerPosition;
	/// <summary>
	/// When true, GoogleAdsAgent builds the banner with AdSize.SmartBanner instead of
	/// AdSize.Banner.
	/// </summary>
	public bool m_isSmartBanner;
	/// <summary>
	/// When true, the ad is requested as soon as the banner is built, before any showBanner call.
	/// </summary>
	public bool m_showOnLoad;

	/// Gets the ad unit ID for the banner.
	public string AdId
	{
		get
		{
			return m_androidId;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[BannerData: AdId={0} IsSmartBanner={1} BannerPosition={2} ShowOnLoad={3}]", AdId, m_isSmartBanner, m_bannerPosition, m_showOnLoad);
	}

}

[System.Serializable]
public class InterstitialData
{
	/// <summary>
	/// Key that showInterstitials and isInterstitialsAvailable look up.
	/// </summary>
	public string m_name;
	public string m_iOSId;
	public string m_androidId;

	/// Gets the ad unit ID for the interstitial.
	public string AdId
	{
		get
		{
			return m_androidId;
		}
	}
}

[System.Serializable]
public class VideoAdData
{
	public string m_iOSId;
	public string m_androidId;
	
	public string AdId
	{
		get
		{
			return m_androidId;
		}
	}
}

public class GoogleAdsSettings : ScriptableObject 
{
	#region Setting Data file descriptor

	private const string settingAssetsName = "GoogleAdsSettings";
	private const string settingPath = "EvmevanPlugin/GoogleAds/Resources";
	private const string settingExtension = ".asset";

	#endregion

	#region class variables

	static GoogleAdsSettings instance;

	[SerializeField]
	public bool isLoggingEnabled = false;
	[SerializeField]
	public List<BannerData> Banners;
	[SerializeField]
	public List<InterstitialData> Interstitials;
	[SerializeField]
	public VideoAdData Videos;

	
	
	#endregion
	
	private static GoogleAdsSettings Instance
	{
		get
		{
			// Loads the asset once and caches it. If the asset is missing, an in-memory instance
			// is created instead, so callers still get an object.
			if (instance == null) 
			{
				instance = Resources.Load(settingAssetsName) as GoogleAdsSettings;

				if (instance == null) 
				{
					instance = ScriptableObject.CreateInstance<GoogleAdsSettings>();
				}
			}
			
			return instance;
		}
	}

	protected BannerData getBannerData(string _name)
	{
		// Takes the first entry whose m_name matches exactly. A FindIndex result of -1 means no
		// match and yields null.
		int i = Instance.Banners.FindIndex(ni => ni.m_name == _name);
		if ( i != -1 )
		{
			return Instance.Banners[i];
		}
		return null;
	}

	protected string getInterstitialId(string _name)
	{
		int i = Instance.Interstitials.FindIndex(ni => ni.m_name == _name);
		if ( i != -1 )
		{
			return Instance.Interstitials[i].AdId;
		}
		return null;
	}

	protected string getVideoAdId()
	{
		// Supplies the ID for every rewarded video load request.
		return Instance.Videos.AdId;
	}

	public static List<BannerData> getBannersData()
	{
		return Instance.Banners;
	}

	public static List<InterstitialData> getInterstitialsData()
	{
		return Instance.Interstitials;
	}

	public static BannerData getBannerDataByName(string _name)
	{
		return Instance.getBannerData (_name);
	}

	public static string getInterstitialIdByName(string _name)
	{
		return Instance.getInterstitialId (_name);
	}

	public static string getVideoId()
	{
		return Instance.getVideoAdId ();
	}

	/// <summary>
	/// Enable/Disable debug logging for the demo
	/// </summary>
	public static void enableLogging(bool enabled)
	{
		// Changes the loaded instance, so every isLogging check in GoogleAdsAgent sees the new
		// value from its next call.
		Instance.isLoggingEnabled = enabled;
	}
	
	/// <summary>
	/// Returns whether logging is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if logging is enabled; otherwise, <c>false</c>.
	/// </value>
	public static bool isLogging
	{
		get
		{
			return Instance.isLoggingEnabled;
		}
	}
	
	private static void DirtyEditor()
	{
	}
}
