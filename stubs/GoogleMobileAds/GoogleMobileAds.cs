// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad ever loads, so there is nothing to show.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition {}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class Reward : EventArgs {}

	public class BannerView
	{
		public BannerView(string _adUnitId, AdSize _size, AdPosition _position) {}
		public void LoadAd(AdRequest _request) {}
		public void Show() {}
		public void Hide() {}
		public void Destroy() {}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string _adUnitId) {}
		/// <summary>
		/// Always false in this stub, since LoadAd does nothing; the real ad returns true once a
		/// load has succeeded.
		/// </summary>
		public bool IsLoaded() { return false; }
		public void LoadAd(AdRequest _request) {}
		public void Show() {}
		public void Destroy() {}
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed, OnAdLeavingApplication, OnAdOpening, OnAdStarted;

		public bool IsLoaded() { return false; }
		public void LoadAd(AdRequest _request, string _adUnitId) {}
		public void Show() {}
	}
}
