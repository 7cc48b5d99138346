/*
 * Keeps the current player's save values in PlayerPrefs and mirrors them to a cloud key-value
 * store through GameAgent, deciding which copy wins on login and when the cloud reports an outside
 * change. getPlayerData asks for cloud key "0", and onGameAgentReturnData parses the returned
 * "key=value$" string into m_gameDatas. The two copies are then compared with
 * analysisCloudConflict, which leads to either useCurrent (keep prefs) or useNew (write
 * m_gameDatas into prefs and reload the player). m_dataQuery blocks Save until one of those has
 * run. Save then stamps the time and uploads the whole dictionary as one string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * Save System will have 2 main function : in game's recall (m_gameDatas & m_androidDatas) 
 * , and other to feed to play's game player setting
 * main point 
 */
public class PlayerSaveSystem : MonoBehaviour
{
	// singleton instance!
	protected static PlayerSaveSystem m_instance;

	/// <summary>
	/// Lets callers check for the singleton without creating it as a side effect.
	/// </summary>
	public static bool isInstanceReady()
	{
		return m_instance != null;
	}

	/// <summary>
	/// On first use it creates a GameObject that survives scene loads, then runs init so the
	/// dictionary and the cloud-change handler exist before any other member is used.
	/// </summary>
	public static PlayerSaveSystem getInstance()
	{
		if(m_instance == null)
		{
			GameObject obj		= new GameObject("PlayerSaveSystem");
			m_instance			= obj.AddComponent<PlayerSaveSystem>();
			DontDestroyOnLoad(obj);
			
			// init
			m_instance.init();
		}
		
		return m_instance;
	}
	
	/// <summary>
	/// Holds the timestamp key plus five per-player keys from init, along with any key later
	/// written through setStringData. Its contents are exactly what Save uploads and what useNew
	/// writes into prefs.
	/// </summary>
	protected Dictionary<string, string> m_gameDatas;
	protected Dictionary<string, string> m_androidDatas;

	// query data 
	public bool m_dataQuery{ get; private set;}
	/// <summary>
	/// Set to true only after a successful cloud load, and cleared on failure or logout. Save
	/// uploads only while it is true.
	/// </summary>
	public bool m_isCloudSaveOn {get;private set;}
	/// <summary>
	/// True while the dialog opened by useNew is waiting for confirmation; onUseNewDiagDone clears
	/// it.
	/// </summary>
	public bool m_isChangingProgress {get;private set;}
	//-------------------------------------------------------------
	public void init()
	{
		m_dataQuery = false;
		// Subscribes once, because getInstance calls init only when it creates the instance.
		GameAgent.Instance.m_onJCloudDataExternalChanged += JCloudDataDidChangeExternally;
		m_gameDatas = new Dictionary<string, string>();
		m_isChangingProgress = false;
		m_isCloudSaveOn = false;
		m_gameDatas.Add("aDateh", string.Empty);
		// These keys take their CurrentPlayer prefix from its value at the moment init runs.
		m_gameDatas.Add(PlayerSystem.CurrentPlayer + "_hSI", string.Empty);
		m_gameDatas.Add(PlayerSystem.CurrentPlayer + "_hSU", string.Empty);
		m_gameDatas.Add(PlayerSystem.CurrentPlayer + "_hMD", string.Empty);
		m_gameDatas.Add(PlayerSystem.CurrentPlayer + "_hSS", string.Empty);
		m_gameDatas.Add(PlayerSystem.CurrentPlayer + "_hSP", string.Empty);
	}

	public  void JCloudDataDidChangeExternally(iCloudDataChanged change) 
	{
	    switch (change.Reason)
		{
	   		// Initial-sync and quota changes are ignored and leave both local and in-memory data
	   		// untouched.
	   		case JCloudDataChangeReason.JCloudDataInitialSyncChange:
	   		case JCloudDataChangeReason.JCloudDataQuotaViolationChange:
				break;
			// On an account change the local prefs are wiped and the new cloud values are applied
			// without any comparison.
			case JCloudDataChangeReason.JCloudDataAccountChange:
	        	Debug.Log("Account Changed!");
				clearAllSavePrefs();
				Dictionary<string ,string>leftD = new Dictionary<string, string>();
				Dictionary<string ,string>rightD = new Dictionary<string, string>();
				parseCloudChangeValueToDics(change.ChangedValues,out leftD,out rightD);
				m_gameDatas= rightD;
				useNew();
	      		break;
			case JCloudDataChangeReason.JCloudDataServerChange:
				Debug.Log( "Value Changed!" );
				Dictionary<string ,string>left = new Dictionary<string, string>();
				Dictionary<string ,string>right = new Dictionary<string, string>();
				parseCloudChangeValueToDics(change.ChangedValues,out left,out right);
				// A true result means the first argument wins. If the old cloud copy beats the new
				// one, local is compared against that old copy; otherwise local is compared
				// against the new copy. The loser is replaced by the winner through useNew, unless
				// local wins.
				if (analysisCloudConflict(left, right))
				{
					if(analysisCloudConflict(m_gameDatas, left))
					{
						useCurrent();
					}
					else
					{
						m_gameDatas = left;
						useNew();
					}
				}
				else if(analysisCloudConflict(m_gameDatas, right))
				{
					useCurrent();
				}
				else
				{
					m_gameDatas = right;
					useNew();
				}
				break;
		}
	}

	/// <summary>
	/// Both dictionaries start with the six tracked keys set to empty, so keys missing from the
	/// change stay empty. _left receives the old values and _right the new ones.
	/// </summary>
	private void parseCloudChangeValueToDics(iCloudString[]_datas,out Dictionary<string, string>_left,out Dictionary<string, string>_right)
	{
		_left = new Dictionary<string, string>();
		_left.Add("aDateh", string.Empty);
		_left.Add(PlayerSystem.CurrentPlayer + "_hSI", string.Empty);
		_left.Add(PlayerSystem.CurrentPlayer + "_hSU", string.Empty);
		_left.Add(PlayerSystem.CurrentPlayer + "_hMD", string.Empty);
		_left.Add(PlayerSystem.CurrentPlayer + "_hSS", string.Empty);
		_left.Add(PlayerSystem.CurrentPlayer + "_hSP", string.Empty);

		_right = new Dictionary<string, string>();
		_right.Add("aDateh", string.Empty);
		_right.Add(PlayerSystem.CurrentPlayer + "_hSI", string.Empty);
		_right.Add(PlayerSystem.CurrentPlayer + "_hSU", string.Empty);
		_right.Add(PlayerSystem.CurrentPlayer + "_hMD", string.Empty);
		_right.Add(PlayerSystem.CurrentPlayer + "_hSS", string.Empty);
		_right.Add(PlayerSystem.CurrentPlayer + "_hSP", string.Empty);

		// When Key Contain Combined String
		 string oldValue =string.Empty;
		string newValue = string.Empty;
		bool useWholeString = false;

		for (int i = 0; i < _datas.Length; i++)
		{
			// An entry with key "0" carries the whole combined save string. The first such entry
			// is used and every other entry is ignored.
			if (_datas[i].key == 0.ToString())
			{
				oldValue = _datas[i].oldValue;
				newValue =_datas[i].newValue;
				useWholeString =true;
				break;

			}
		}

		if(!useWholeString)
		{
			for (int i = 0; i < _datas.Length; i++)
			{
				// Without a combined entry, each changed key is matched directly, and keys outside
				// the six tracked ones are dropped.
				if(_left.ContainsKey(_datas[i].key))
				{
					_left[_datas[i].key] = _datas[i].oldValue;
					_right[_datas[i].key] = _datas[i].newValue;
				}
			}
		}
		else
		{
			string[] keyLookUp = null;
			string[] keyValueVessel = null;
			if(!string.IsNullOrEmpty(oldValue))
			{
				// For example, "aDateh=123$P_hSI=x$" splits into "aDateh=123", "P_hSI=x" and a
				// trailing "". The empty piece is skipped, and each remaining piece is split on
				// '=' into key and value.
				keyLookUp = oldValue.Split('$');
				
				for (int i = 0; i < keyLookUp.Length; i++)
				{
					if(keyLookUp[i] != string.Empty)
					{
						keyValueVessel = keyLookUp[i].Split('=');
						if(_left.ContainsKey(keyValueVessel[0]))
						{
							_left[keyValueVessel[0]] = keyValueVessel[1];
						}
					}
				}
			}

			if(!string.IsNullOrEmpty(newValue))
			{
				keyLookUp = newValue.Split('$');
				
				for (int i = 0; i < keyLookUp.Length; i++)
				{
					if(keyLookUp[i] != string.Empty)
					{
						keyValueVessel = keyLookUp[i].Split('=');
						if(_right.ContainsKey(keyValueVessel[0]))
						{
							_right[keyValueVessel[0]] = keyValueVessel[1];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads data whatever the login result is, because getPlayerData itself checks isLogined and
	/// falls back to local prefs.
	/// </summary>
	private void onGameLogined(GSCode _result)
	{
		UnityEngine.Debug.Log("success??? : " + _result);
		getPlayerData();
	}
	
	public void setConnect()
	{
		GameAgent.Instance.connect(onGameLogined, false);
	}
	
	public void getPlayerData()
	{
		m_dataQuery = false;
		if(GameAgent.Instance.isLogined())
		{
			// The whole save lives under cloud key "0"; the reply arrives in
			// onGameAgentReturnData.
			GameAgent.Instance.loadCloudData("0",onGameAgentReturnData);
			// NOTE : this invoke is insanely need, because of when they lost connection it is wait for the network to echo back or throw back
			// However if such situation occur ,such invoke can aid to download from local data to start game instantly and will allow sudden use cloud data like immediately if having good network.
			Invoke("setUseLocalDataFirst",10);
		}
		else
		{
			// When not logged in, local prefs are used immediately and Save is enabled.
			useCurrent();
		}
	} 

	/// <summary>
	/// Fired by the 10-second Invoke if no cloud reply has come. A reply that arrives later can
	/// still switch the game to the cloud data through useNew.
	/// </summary>
	public void setUseLocalDataFirst()
	{
		useCurrent();
	}

	public void setLogout()
	{
		GameAgent.Instance.logout(null);
		// Save keeps writing prefs but stops uploading.
		m_isCloudSaveOn = false;
	}

	public void clearAllSavePrefs()
	{
		// Keys are set to empty strings rather than deleted, so later reads return "" instead of a
		// caller's default.
		PlayerPrefs.SetString("aDateh", string.Empty);
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSI", string.Empty);
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSU", string.Empty);
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSS", string.Empty);
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hMD", string.Empty);
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSP", string.Empty);
		PlayerPrefs.Save();
	}
	
	public void setStringData(string _key, string _value)
	{
		// The value is recorded in m_gameDatas as well, so the next upload includes it; unknown
		// keys are added and will be uploaded from then on.
		PlayerPrefs.SetString(_key, _value);
		// record 
		if(m_gameDatas.ContainsKey(_key))
		{
			m_gameDatas[_key] = _value;
		}
		else
		{
			m_gameDatas.Add(_key, _value);
		}
	}

	public void deleteKey(string _key)
	{
		PlayerPrefs.DeleteKey(_key);
		// The key stays in the dictionary with an empty value, so the next upload still sends
		// "key=".
		if(m_gameDatas.ContainsKey(_key))
		{
			m_gameDatas[_key] = string.Empty;
		}
	}
	
	/// <summary>
	/// Reads only from prefs, never from m_gameDatas.
	/// </summary>
	public string getStringData(string _key, string _default = "")
	{
		return PlayerPrefs.GetString(_key, _default);			
	}
	
	// NOTE : need to call every connect moment when game did start
	public void Save()
	{
		// very dangerous to save first, max out for time
		if(!m_dataQuery)
		{
			// Until useCurrent or useNew has run, nothing is written or uploaded, so a save made
			// before loading finishes cannot replace the cloud copy.
			return;
		}
		// The timestamp is stored in DateTime ticks, which analysisCloudConflict parses back to
		// break ties.
		setStringData("aDateh", DateTime.Now.Ticks.ToString());			
		// save part
		PlayerPrefs.Save();
		
		// NOTE : cloud save will save any values as a hole without question
		if(m_isCloudSaveOn)
		{
			string saveData = string.Empty;
			foreach (KeyValuePair<string, string> pair in m_gameDatas)
			{
				// For example, aDateh "5" and P_hSI "x" give "aDateh=5$P_hSI=x$", the same format
				// the parsers read back.
				saveData += pair.Key + "=" + pair.Value + "$";
			}
			LogUtil.Log("SaveGame save Data:\n" + m_gameDatas["aDateh"]);
			GameAgent.Instance.saveCloudData("0", saveData,onSaveDataDone);
		}
	}

	private void onSaveDataDone(GSCode _code)
	{
		LogUtil.Log("SaveData Result: " + _code);
	}

	private void onGameAgentReturnData(GSCode _code, string _data)
	{
		// A reply has arrived, so the 10-second local fallback is cancelled.
		CancelInvoke("setUseLocalDataFirst");
		if(_code == GSCode.Success)
		{
			m_isCloudSaveOn = true;

			if(string.IsNullOrEmpty(_data))
			{

			}
			else
			{
				// Only keys already in m_gameDatas are filled; any other keys in the string are
				// ignored.
				string[] keyLookUp = _data.Split('$');
				for (int i = 0; i < keyLookUp.Length; i++)
				{
					if(keyLookUp[i] != string.Empty)
					{
						string[] keyValueVessel = keyLookUp[i].Split('=');
						if(m_gameDatas.ContainsKey(keyValueVessel[0]))
						{
							m_gameDatas[keyValueVessel[0]] = keyValueVessel[1];
						}
					}
				}
			}

			// When the cloud belongs to a different account, local prefs are cleared and the cloud
			// values win without comparison.
			if(!GameAgent.Instance.isSameAccount())
			{
				clearAllSavePrefs();
				useNew();
			}
			else
			{
				// get local data
				Dictionary<string, string> leftData = new Dictionary<string, string>();
				leftData.Add("aDateh", 	PlayerPrefs.GetString("aDateh", string.Empty));
				leftData.Add(PlayerSystem.CurrentPlayer + "_hSI", 	PlayerPrefs.GetString(PlayerSystem.CurrentPlayer + "_hSI", string.Empty));
				leftData.Add(PlayerSystem.CurrentPlayer + "_hSU", 	PlayerPrefs.GetString(PlayerSystem.CurrentPlayer + "_hSU", string.Empty));
				leftData.Add(PlayerSystem.CurrentPlayer + "_hMD", 	PlayerPrefs.GetString(PlayerSystem.CurrentPlayer + "_hMD", string.Empty));
				leftData.Add(PlayerSystem.CurrentPlayer + "_hSS", 	PlayerPrefs.GetString(PlayerSystem.CurrentPlayer + "_hSS", string.Empty));
				leftData.Add(PlayerSystem.CurrentPlayer + "_hSP", 	PlayerPrefs.GetString(PlayerSystem.CurrentPlayer + "_hSP", string.Empty));

				// If local wins, m_gameDatas is replaced with the local values so that the next
				// Save uploads them over the cloud copy.
				if (analysisCloudConflict(leftData, m_gameDatas))
				{
					m_gameDatas= leftData;
					useCurrent();
				}
				else
				{
					useNew();
				}
			}

		}
		else
		{
			// we fail. use local data
			m_isCloudSaveOn = false;
			// On failure the game continues on local prefs with uploads disabled.
			useCurrent();
		}
	}

	/// <summary>
	/// Copies five per-player values from m_gameDatas into prefs, then stamps and flushes them.
	/// Indexing throws if any of those keys is absent from m_gameDatas.
	/// </summary>
	private void loadDataFromCloudService()
	{
		string data = string.Empty;
		data =  m_gameDatas[PlayerSystem.CurrentPlayer + "_hSS"];
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSS", data);
		data =  m_gameDatas[PlayerSystem.CurrentPlayer + "_hMD"];
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hMD", data);
		data =  m_gameDatas[PlayerSystem.CurrentPlayer + "_hSP"];
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSP", data);
		data =	m_gameDatas[PlayerSystem.CurrentPlayer + "_hSU"];
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSU", data);
		data =	m_gameDatas[PlayerSystem.CurrentPlayer + "_hSI"];
		PlayerPrefs.SetString(PlayerSystem.CurrentPlayer + "_hSI", data);

		setStringData("aDateh", DateTime.Now.Ticks.ToString());			
		// save part
		PlayerPrefs.Save();
	}
	
	private void useCurrent()
	{
		// Reloads the player from prefs as they are and enables Save.
		PlayerSystem.getInstance().loadDataFromPrefs();
		m_dataQuery = true;
	}
	
	private void useNew()
	{
		// if is tutorial then kill it fist
		TutorialSystem.killTutorialIfAny();
		
		// kill hidden map
		PlayerPrefs.DeleteKey(PlayerSystem.CurrentPlayer + "_hSP");

		// This loop writes every tracked value, including _hSP when m_gameDatas holds it, so the
		// delete above only sticks when that key is absent from m_gameDatas.
		foreach (KeyValuePair<string, string> pair in m_gameDatas)
		{
			PlayerPrefs.SetString(pair.Key, pair.Value);
		}
		PlayerPrefs.Save();
		
		PlayerSystem.getInstance().loadDataFromPrefs();
		m_dataQuery = true;
		// In any scene other than GAME_OTW_MAIN the player is shown a dialog, and onUseNewDiagDone
		// runs when it is confirmed.
		if (GameSystem.CurrentScene != GlobalDefination.Scene.GAME_OTW_MAIN) 
		{
			m_isChangingProgress = true;
			PluginAgent.Instance.callDialogBox(StringTable.getString (323), StringTable.getString (324), StringTable.getString (StringTableKey.OK), this.onUseNewDiagDone, false); 
		}
	}

	/// <summary>
	/// Closes open popups and stops ads. It then refreshes the main menu buttons if the menu
	/// exists, or otherwise loads the main menu scene.
	/// </summary>
	private void onUseNewDiagDone()
	{
		if (MonoSingleton<PopUpManager>.Instance.hasAnyPopAppear())
		{
			MonoSingleton<PopUpManager>.Instance.terminateAllPop();
		}
		GameSystem.stopAdvertisement();
		m_isChangingProgress = false;
		if (MainMenu.m_instance != null) 
		{
			MainMenu.m_instance.refreshFastPaceButton();
			MainMenu.m_instance.refreshStoreButton();	
		}
		else
		{
			GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
		}		
	}
	
	/// <summary>
	/// Returns true when _left should win. The counter read from _hMD decides first; on equal
	/// counters, the larger or equal timestamp wins. A missing or unparsable timestamp counts as 0
	/// because TryParse yields 0. For example, counters 5 and 3 give true, and equal counters with
	/// times 100 and 200 give false.
	/// </summary>
	private bool analysisCloudConflict(Dictionary<string, string>_left, Dictionary<string, string>_right)
	{
		string	tempData =	string.Empty;
		long	dataTimePre = 0;
		long	dataTimeNew = 0;
		
		int		pointPre	= 0;
		int		pointNew	= 0;
		
		if(_left.ContainsKey("aDateh"))
		{
			tempData = _left["aDateh"];
			long.TryParse(tempData, out dataTimePre);
		}	
		
		if(_right.ContainsKey("aDateh"))
		{
			tempData = _right["aDateh"];
			long.TryParse(tempData, out dataTimeNew);
		}	
		
		if(_left.ContainsKey(PlayerSystem.CurrentPlayer + "_hMD"))
		{
			pointPre =  PlayerMetaData.getHiveGameCounter(_left[PlayerSystem.CurrentPlayer + "_hMD"]);
		}	
		
		if(_right.ContainsKey(PlayerSystem.CurrentPlayer + "_hMD"))
		{
			pointNew  =  PlayerMetaData.getHiveGameCounter(_right[PlayerSystem.CurrentPlayer + "_hMD"]);
		}	
		
		// if playing in two stage
		if(pointPre == pointNew)
		{
			if (dataTimePre >= dataTimeNew)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			// all local will over write clound because taking upper bound.
			if(pointPre >= pointNew)
			{
				return true;
			}
			return false;
		}
	}
}
