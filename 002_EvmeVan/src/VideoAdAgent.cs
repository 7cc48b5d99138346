/*
 * Lazily created singleton that passes video-ad setup and display on to GoogleAdsAgent; Initialize
 * ignores its version, and ShowVideoAds ignores its zone and returns whatever showVideoAds
 * reports.
 */
using System;

public class VideoAdAgent
{
	protected static VideoAdAgent m_instance;

	public static VideoAdAgent Instance
	{
		get
		{
			if (m_instance == null)
			{
				createInstanceIfNeed();
			}
			return m_instance;
		}
	}

	public static void createInstanceIfNeed()
	{
		if (m_instance == null)
		{
			m_instance = new VideoAdAgent();
		}
	}

	public void Initialize(string _version)
	{
		GoogleAdsAgent.Instance.initVideoAds();
	}

	public bool ShowVideoAds(string _zone, Action<bool> _callback)
	{
		return GoogleAdsAgent.Instance.showVideoAds(_callback);
	}
}
