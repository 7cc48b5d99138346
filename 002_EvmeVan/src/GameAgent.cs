/*
 * Gives one lasting access point to the game-service backend. The first use of Instance finds or
 * makes a "Plugins" object, keeps it across scene loads, adds this component and picks the backend
 * by platform. Every call after that forwards to that backend unchanged. Achievement results come
 * back through invokeAchievementLoaded, which raises m_onAchievementLoaded.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

public class GameAgent : MonoBehaviour
{
	protected static GameAgent m_instance;
	protected GServiceBase m_service;

	public event Action<iCloudDataChanged> m_onJCloudDataExternalChanged;
	public event Action<IAchievement[]> m_onAchievementLoaded;

	public static GameAgent Instance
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
			// IAPAgent uses the same "Plugins" object, so both agents can end up on one
			// GameObject.
			GameObject plugin = GameObject.Find("Plugins");
			if (plugin == null)
			{
				plugin = new GameObject("Plugins");
			}
			// Keeps the object, and so the agent and its backend, alive across scene changes.
			DontDestroyOnLoad(plugin);
			m_instance = plugin.AddComponent<GameAgent>();
			// init runs before Instance returns, so m_service is set for the first forwarded call.
			m_instance.init();
		}
	}

	private void init()
	{
		// Android gets GServiceAndroid; every other platform gets the GServiceBase class.
		if (Application.platform == RuntimePlatform.Android)
			m_service = new GServiceAndroid();
		else
			m_service = new GServiceBase();
	}

	public void setupClient()
	{
		m_service.setupClient();
	}

	/// <summary>
	/// _force is passed through as given; it defaults to false.
	/// </summary>
	public void connect(Action<GSCode> _callback, bool _force = false)
	{
		m_service.connect(_callback, _force);
	}

	public void logout(Action<GSCode> _callback)
	{
		m_service.logout(_callback);
	}

	public bool isLogined()
	{
		return m_service.isLogined;
	}

	public bool isLoggingIn()
	{
		return m_service.isLoggingIn;
	}

	public bool isSameAccount()
	{
		return m_service.isSameAccount;
	}

	public string getAccountId()
	{
		return m_service.getAccountId();
	}

	public string getAccountName()
	{
		return m_service.getAccountName();
	}

	public void showDefaultLeaderBoardUI()
	{
		m_service.showDefaultLeaderBoardUI();
	}

	public void showLeaderBoardUI(string _id)
	{
		m_service.showLeaderBoardUI(_id);
	}

	public void showAchievementUI()
	{
		m_service.showAchievementUI();
	}

	public void submitScore(string _id, long _score, Action<GSCode, string, long> _callback)
	{
		m_service.submitScore(_id, _score, _callback);
	}

	public void reportAchievement(string _id, double _percent, Action<GSCode, string> _callback)
	{
		m_service.reportAchievement(_id, _percent, _callback);
	}

	public void getAchievements()
	{
		m_service.getAchievements();
	}

	public void resetAchievement(Action<GSCode> _callback)
	{
		m_service.resetAchievement(_callback);
	}

	/// <summary>
	/// With no subscribers the loaded achievements are dropped.
	/// </summary>
	public void invokeAchievementLoaded(IAchievement[] _achievements)
	{
		if (m_onAchievementLoaded != null)
			m_onAchievementLoaded(_achievements);
	}

	public void saveCloudData(string _key, string _data, Action<GSCode> _callback)
	{
		m_service.saveCloudData(_key, _data, _callback);
	}

	public void loadCloudData(string _key, Action<GSCode, string> _callback)
	{
		m_service.loadCloudData(_key, _callback);
	}

	public void deleteAllCloudData(Action<GSCode> _callback)
	{
		m_service.deleteAllCloudData(_callback);
	}
}
