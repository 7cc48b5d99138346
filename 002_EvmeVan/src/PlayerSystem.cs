using UnityEngine;

/// <summary>
/// Player system.
/// </summary>
public class PlayerSystem
{
	public PlayerSystem()
	{
	}

	/// <summary>
	/// Creates the instance and runs init on first call only; later calls return the same object.
	/// </summary>
	public static PlayerSystem getInstance()
	{
		if(m_instance == null)
		{
			m_instance = new PlayerSystem();
			// Assigned before init, so any getInstance call made while init runs gets this object
			// rather than building a second one.
			m_instance.init();
			
			return m_instance;
		}
		return m_instance;
	}
	
	public static bool isInstanceReady()
	{
		if(m_instance == null)
			return false;
		
		return true;
	}
	
	protected void init()
	{
		// PluginAgent
		PluginAgent.createInstanceIfNeed();
		
		// Making sure all language string is ready
		LocalizationSystem.init();

		// Making sure the font system is ready 
		FontSystem.getInstance().init();

		// Making sure the string table is ready
		StringTable.init();

		// Making sure the method of saving/loading is ready
		m_currentPlayer = "default";
		
		// Facebook system
		if(!FacebookActionManager.isInstanceReady())
			FacebookActionManager.getInstance();
		
		// Game agent
		GameAgent.createInstanceIfNeed();
		GameAgent.Instance.setupClient();
		
		// Making sure the Game system is ready
		if(!GameSystem.isInstanceReady())
			GameSystem.getInstance();
		GameSystem.initAdvertisement();
		
		MonoSingleton<AudioManager>.Instance.startLoadData(null);
				
		// Making sure system for drawing texture ready
		if(!EffectSystem.isInstanceReady())
			EffectSystem.getInstance();
		
		if(!PlayerSaveSystem.isInstanceReady())
			PlayerSaveSystem.getInstance();

		if(!ShopSystem.isInstanceReady())
			ShopSystem.getInstance();

		FastPacePowerUps.init();

		// These objects are only constructed here; their data is read in loadDataFromPrefs, which
		// must run after getInstance.
		m_pInv = new PlayerInventory();
		m_pHis = new PlayerHighScore();
		m_pUnl = new PlayerSetting();
		m_pMda = new PlayerMetaData();
		m_pPla = new PlayerInGameState();

        // loadDataFromPrefs calls BoostSystem.Instance.initBoosts, which relies on this instance
        // existing.
        BoostSystem.createInstance();
	}
	
	/// <summary>
	/// Initializes player data and system data.
	/// </summary>
	public void loadDataFromPrefs()
	{
		// == Load global data ==
		m_pInv.init();
		m_pHis.init();
		m_pUnl.init();
		m_pMda.init();
		BoostSystem.Instance.initBoosts();

		// == Load current game data ==
		m_pPla.init();

		// Needs m_pUnl.init above to have run. The basic tutorial is set up only if no
		// TutorialSystem exists yet.
		if(!m_pUnl.isBasicTutorialDone)
		{
			if(!TutorialSystem.isInstanceReady())
			{
				TutorialSystem.getInstance();
				TutorialSystem.getInstance().setupBasicTutorial();
			}
		}
	}
	
	public void saveEachTurn()
	{
		m_pInv.Save();
		m_pPla.Save();
		GameSystem.m_isNotificationSettable = true; // Reset the time if notification not been set
		PlayerSaveSystem.getInstance().Save();
	}
	
	public void saveAfterShop()
	{
		// While a tutorial is running nothing is written here.
		if(!TutorialSystem.hasTutorial)
		{
			m_pInv.Save();
			m_pUnl.Save();
			GameSystem.m_isNotificationSettable = true; // Reset the time if notification not been set
			PlayerSaveSystem.getInstance().Save();
		}
	}
	
	public void saveEndGame()
	{
		m_pInv.Save();
		m_pHis.Save();
		m_pUnl.Save();
		// In-game state is cleared, not saved, so a finished run is not resumed.
		m_pPla.clearSaveData();
		GameSystem.m_isNotificationSettable = true;
		PlayerSaveSystem.getInstance().Save();
	}

	/// <summary>
	/// Unlike saveEndGame, the in-game state is left as it is.
	/// </summary>
	public void saveEndBlitzMode()
	{
		m_pInv.Save();
		m_pHis.Save();
		m_pUnl.Save();
		GameSystem.m_isNotificationSettable = true;
		PlayerSaveSystem.getInstance().Save();
		
	}
	
	public void saveTutorial()
	{
		m_pInv.Save();
		m_pHis.Save();
		m_pUnl.Save();
		m_pPla.Save();
		m_pMda.Save();
		GameSystem.m_isNotificationSettable = true; // force to reset the time when notification not been set
		PlayerSaveSystem.getInstance().Save();
	}

	public void saveFPTutorial()
	{
		m_pUnl.Save();
		m_pInv.Save();
		GameSystem.m_isNotificationSettable = true; // force to reset the time when notification not been set
		PlayerSaveSystem.getInstance().Save();
	}

	public void quitGame()
	{
		GAAgent.Instance.sendEvent("HiveMode_AbandonGame", "Level", m_pPla.getLvlValue().ToString(), 1);
		// Score is reported as a 10000-wide range, e.g. 23456 gives value 2 and "20000-30000".
		int value = (int)(m_pPla.getScoreValue() / 10000u);
		GAAgent.Instance.sendEvent("HiveMode_AbandonGame", "Score", string.Format("{0}-{1}", value * 10000, (value + 1) * 10000), 1);

		m_pPla.clearSaveData();
		GameSystem.m_isNotificationSettable = true;
		PlayerSaveSystem.getInstance().Save();
	}

	public void onBuyServicesDone(ShopId _shopId)
	{
		if(_shopId == ShopId.ITEM_ENERGYAMP)
		{
			m_pUnl.turnOnEnergyBooster();
		}
		else if(_shopId == ShopId.ITEM_GOLDBOOST)
		{
			m_pUnl.turnOnGoldBooster();
            // While restoring, a gold boost returns before stopAdvertisement; every other path
            // stops ads.
            if (ShopSystem.getInstance().isRestoring)
                return;
		}
		else if(_shopId == ShopId.ITEM_MAGNET)
		{
			m_pUnl.setMagnetOn();
		}

		GameSystem.stopAdvertisement();
	}

	public bool isServiceOn(ShopId _shopId)
	{
		if(_shopId == ShopId.ITEM_ENERGYAMP)
		{
			return m_pUnl.isEnergyBoosterOn();
		}
		else if(_shopId == ShopId.ITEM_GOLDBOOST)
		{
			return m_pUnl.isGoldBoosterOn();
		}
		else if(_shopId == ShopId.ITEM_MAGNET)
		{
			return m_pUnl.isMagnetOn;
		}
		// Any other shop id reports off.
		return false;
	}
	
	public PlayerInventory getInventory()
	{
		return m_pInv;
	}
		
	public PlayerInGameState getGameData()
	{
		return m_pPla;
	}

	public PlayerSetting getSetting()
	{
		return m_pUnl;
	}
	
	public PlayerHighScore getHighScores()
	{
		return m_pHis;
	}

	public PlayerMetaData getMetaData()
	{
		return m_pMda;
	}

	public static string CurrentPlayer { get { return m_currentPlayer; } }

	protected static PlayerSystem m_instance;
	protected static string m_currentPlayer = "default";

	protected PlayerInventory m_pInv;
	protected PlayerHighScore m_pHis;
	protected PlayerInGameState m_pPla;
	protected PlayerSetting m_pUnl;
	protected PlayerMetaData m_pMda;
}
