// Stand-in for the Chartboost SDK (ChartboostSDK): starts, but never has an ad cached.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
		public static CBLocation locationFromName(string _name) { return new CBLocation(); }
	}

	public enum CBImpressionError {}

	public static class CBExternal
	{
		internal static bool s_initialized;
		public static bool isInitialized() { return s_initialized; }
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didDismissMoreApps, didDismissRewardedVideo, didDismissInterstitial;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		public static void Create() { CBExternal.s_initialized = true; }
		public static void setShouldDisplayLoadingViewForMoreApps(bool _display) {}
		/// <summary>
		/// Always false in this stub, since caching does nothing, so no ad is ever shown; the real
		/// SDK returns true once an interstitial is cached.
		/// </summary>
		public static bool hasInterstitial(CBLocation _location) { return false; }
		public static void cacheInterstitial(CBLocation _location) {}
		public static void showInterstitial(CBLocation _location) {}
		public static bool hasRewardedVideo(CBLocation _location) { return false; }
		public static void cacheRewardedVideo(CBLocation _location) {}
		public static void showRewardedVideo(CBLocation _location) {}
		public static bool hasMoreApps(CBLocation _location) { return false; }
		public static void cacheMoreApps(CBLocation _location) {}
		public static void showMoreApps(CBLocation _location) {}
	}
}
