/*
 * Gives one lasting access point to in-app purchases. The first use of Instance finds or makes the
 * "Plugins" object, keeps it across scenes and attaches this component with an IAPAndroid backend,
 * whatever the platform. Each later call is forwarded unchanged. The user id is written straight
 * onto the backend's field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPAgent : MonoBehaviour
{
	protected static IAPAgent m_instance;
	protected IAPBase m_iap;

	public static IAPAgent Instance
	{
		get
		{
			if (m_instance == null)
			{
				CreateInstanceIfNeeded();
			}
			return m_instance;
		}
	}

	public static void CreateInstanceIfNeeded()
	{
		if (m_instance == null)
		{
			GameObject plugin = GameObject.Find("Plugins");
			if (plugin == null)
			{
				plugin = new GameObject("Plugins");
			}
			DontDestroyOnLoad(plugin);
			m_instance = plugin.AddComponent<IAPAgent>();
			// The backend is set here, before Instance returns, so forwarded calls always find it.
			m_instance.m_iap = new IAPAndroid();
		}
	}

	public void setUserId(string _userId)
	{
		m_iap.m_userId = _userId;
	}

	public void clearUserId()
	{
		// Clears the id to an empty string rather than null.
		m_iap.m_userId = string.Empty;
	}

	public void init(Action<IAPCode, string> _callback)
	{
		m_iap.init(_callback);
	}

	public void requestIAPProduct(string[] _identifiers, Action<IAPCode, string, List<IAPProduct>, List<string>> _callback)
	{
		m_iap.requestIAPProduct(_identifiers, _callback);
	}

	public void purchaseComsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> _callback)
	{
		m_iap.purchaseComsumableItem(_identifier, _callback);
	}

	public void purchaseNonConsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> _callback)
	{
		m_iap.purchaseNonConsumableItem(_identifier, _callback);
	}

	public void consumeConsumableItems(string _identifier, Action<IAPCode, string, string, string, string[]> _callback)
	{
		// Forwards to the backend's singular consumeConsumableItem.
		m_iap.consumeConsumableItem(_identifier, _callback);
	}

	public void restorePurchases(Action<IAPCode, string, List<string>> _callback)
	{
		m_iap.restorePurchases(_callback);
	}
}
