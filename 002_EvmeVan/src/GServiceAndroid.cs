/*
 * Connects Unity's Social API to Google Play Games on Android and adds cloud save through the Play
 * Games saved-game client, plus a sign-in attempt counter kept in PlayerPrefs. setupClient builds
 * and activates the platform, enabling saved games when configured, and may connect at once. A
 * cloud load and a cloud save each keep one pending callback in a field, and a new request of that
 * kind is dropped while its field is set. returnReadData and returnSaveData map the platform
 * status to a GSCode, call that callback and clear it. Both paths open the slot with manual
 * conflict resolution; reads decrypt or convert the bytes to a string, and writes encrypt or
 * convert before committing with an updated play time.
 */
using UnityEngine;
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;


public class GServiceAndroid : GServiceBase
{
    /// <summary>
    /// PlayerPrefs key for the number of non-forced sign-in attempts since the counter was last
    /// reset; only checkMaxAttemptLimit reads and writes it.
    /// </summary>
    const string SIGN_IN_ATTEMPT = "GplaySignInAttemptCount";
	/// <summary>
	/// PlayerPrefs key holding 1 after a successful sign-in and 0 after a failed one, so the
	/// attempt limit does not apply when the last sign-in succeeded.
	/// </summary>
	const string SIGN_IN_STATE = "GplayNowSignIn";

	/// <summary>
	/// Pending save callback. While it is non-null, saveCloudData drops new requests without
	/// calling them back, until returnSaveData or the commit failure path clears it.
	/// </summary>
	protected System.Action<GSCode> m_onCloudSavedReturn;
	/// <summary>
	/// Pending load callback under the same one-at-a-time rule for loadCloudData; returnReadData or
	/// the decryption-failure path clears it.
	/// </summary>
	protected System.Action<GSCode, string> m_onCloudDataReturn;

    public GServiceAndroid()
        :base()
    {   
		
	}
	
    /// <summary>
    /// Saved games must be enabled in the configuration before InitializeInstance. Activate must
    /// run before connect so that Social.localUser is served by Play Games.
    /// </summary>
    public override void setupClient()
    {
		PlayGamesClientConfiguration.Builder _builder = new PlayGamesClientConfiguration.Builder(); 
		if(GServiceSetting.isCloudSave)
			_builder.EnableSavedGames();
		
		PlayGamesPlatform.InitializeInstance(_builder.Build());
		PlayGamesPlatform.DebugLogEnabled = GServiceSetting.isLogging;
        PlayGamesPlatform.Activate();
		
		if(GServiceSetting.isAutoLogin)
			connect(null, false);
    }
	
	public override void showLeaderBoardUI( string _id )
	{
		if(isLogined)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(_id);
		}
		else
		{
			// Forces a sign-in and records action 2 with the id; the base onLoginResult reopens
			// this leaderboard after a successful login.
			connect(null, true);
			m_loginAction = 2;
			m_leaderboardId = _id;
		}
	}

    protected override void onLoginResult(bool _success)
    {
        base.onLoginResult(_success);
        // Stored after the base handling so the next checkMaxAttemptLimit call knows whether the
        // last attempt succeeded.
        PlayerPrefs.SetInt(SIGN_IN_STATE, _success ? 1 : 0);
    }

    /// <summary>
    /// Returns whether a sign-in may start. A forced call, or a last state of success, resets the
    /// counter to 0. Otherwise the counter is compared with GServiceSetting.loginAttempt and then
    /// incremented. Example with loginAttempt 3 after a failed sign-in: stored counts 0, 1 and 2
    /// allow attempts and become 1, 2 and 3; at 3 it returns false and writes nothing.
    /// </summary>
    protected override bool checkMaxAttemptLimit(bool _force)
    {
        int signInState = PlayerPrefs.GetInt(SIGN_IN_STATE, 0);
        int tryCount = PlayerPrefs.GetInt(SIGN_IN_ATTEMPT, 0);
        
		if(GServiceSetting.isLogging)
			Debug.Log(" _tryCount: " + tryCount);
		
        if (_force || signInState == 1)
        {
            tryCount = 0;
        }
        else
        {
			if(tryCount >= GServiceSetting.loginAttempt)
				return false;
			else
				++tryCount;
        }
		
        PlayerPrefs.SetInt(SIGN_IN_ATTEMPT, tryCount);
		
		return true;
    }
	
	public override void resetAchievement(Action<GSCode> _callback)
	{
		//No Function in GPGS
		if(_callback != null)
			_callback(GSCode.NOT_SUPPORTED);
	}

  
	/// <summary>
	/// Signs out of Play Games, clears the base login state and drops any pending cloud callbacks,
	/// so a load or save that finishes later has no callback to call. It always reports SUCCESS.
	/// </summary>
	public override void logout(Action<GSCode> _callback)
	{
		PlayGamesPlatform.Instance.SignOut();
		resetLogin();
		
		m_onCloudDataReturn = null;
		m_onCloudSavedReturn = null;
		
		if(_callback != null)
			_callback(GSCode.SUCCESS);		
	}
	
	/// <summary>
	/// While a load is pending, it returns without calling _callback. When signed in, the callback
	/// is stored before the open starts so the read path can reach it; otherwise _callback gets
	/// NOT_LOGINED and an empty string at once.
	/// </summary>
	public override void loadCloudData(string _key, Action<GSCode, string> _callback)
	{
		if(m_onCloudDataReturn != null)
			return;
		
		if(isLogined)
		{
			m_onCloudDataReturn = _callback;
			OpenSavedGame(_key.ToString());
		}
		else 
		{
			if(_callback != null)
				_callback(GSCode.NOT_LOGINED, string.Empty);
		}
	}
	
	 public void OpenSavedGame(string filename) 
	{
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Opens the named slot, or creates it because the third argument is true, preferring
        // cached data. Any conflict goes to resolveConflictCallback before OnSavedGameOpened gets
        // the result.
        savedGameClient.OpenWithManualConflictResolution(filename, DataSource.ReadCacheOrNetwork, 
		                                                 true, resolveConflictCallback, OnSavedGameOpened);
    }
	
	/// <summary>
	/// After a successful open it reads the slot bytes. A failed open or a failed read reaches
	/// returnReadData with null data.
	/// </summary>
	void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) 
	{
        if(status == SavedGameRequestStatus.Success) 
		{
            // handle reading of saved game.
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.ReadBinaryData(game, 
			                               (SavedGameRequestStatus readStatus, byte[] data) =>
											{
											 	if(readStatus == SavedGameRequestStatus.Success)
												{
													string _out = string.Empty;
													if(GServiceSetting.isCloudSaveEncrypted)
													{
														// An encrypted payload that fails to decrypt gives
														// the pending callback ENCRYPTION_ERROR and clears
														// it. The lambda then returns before the normal
														// reply.
														if(!m_isec.TryDecrypt(data, out _out))
														{
															if(m_onCloudDataReturn != null)
															{
																 m_onCloudDataReturn(GSCode.ENCRYPTION_ERROR, _out);
																 m_onCloudDataReturn = null;
																 return;
															}
														}
													}
													else
													{
														_out = EvmevanUtils.GetString(data);
													}
													
													if(GServiceSetting.isLogging) 
														Debug.Log( "onReadDataDone: " + _out );
													returnReadData(readStatus, _out);	
												}
												else
												{
													if(GServiceSetting.isLogging) 
														Debug.Log( "error happens : " + readStatus.ToString() );
													returnReadData(readStatus, null);
												}
											});
        }
		else
		{
			returnReadData(status, null);
		}
    }

    /// <summary>
    /// Statuses not listed in the switch stay FAIL. It calls the pending load callback and clears
    /// it, so the next loadCloudData is accepted.
    /// </summary>
    void returnReadData(SavedGameRequestStatus readStatus, string data) 
	{
		if(GServiceSetting.isLogging) 
       		Debug.Log("returnReadData : " + readStatus.ToString());
		
		GSCode _gsCode = GSCode.FAIL;
		switch(readStatus)
		{
		case SavedGameRequestStatus.Success:
			_gsCode = GSCode.SUCCESS;
			break;
		case SavedGameRequestStatus.AuthenticationError:
			_gsCode = GSCode.NOT_LOGINED;
			break;
		case SavedGameRequestStatus.BadInputError:
			_gsCode = GSCode.BAD_INPUT;
			break;
		case SavedGameRequestStatus.TimeoutError:
			_gsCode = GSCode.TIME_OUT;
			break;
		case SavedGameRequestStatus.InternalError:
			_gsCode = GSCode.FAIL;
			break;		
		}

		if(m_onCloudDataReturn != null)
		{
			m_onCloudDataReturn(_gsCode, data);
			m_onCloudDataReturn = null;
		}
    }
	
	/// <summary>
	/// Checks run in this order: empty data gives BAD_INPUT, not being signed in gives NOT_LOGINED,
	/// and a save already pending makes it return without calling _callback. The data is turned
	/// into bytes before the callback is stored.
	/// </summary>
	public override void saveCloudData(string _slotKey, string _data, Action<GSCode> _callback)
	{
		if(string.IsNullOrEmpty(_data))
		{
			if(_callback != null)
				_callback(GSCode.BAD_INPUT);
			return;
		}
		
		if(!isLogined)
		{
			if(_callback != null)
				_callback(GSCode.NOT_LOGINED);			
			return;
		}
		
		if(m_onCloudSavedReturn != null)
			return;
		
		byte[] _saveData = null;
		if(GServiceSetting.isCloudSaveEncrypted)
			_saveData = m_isec.Encrypt(_data);
		else
			_saveData = EvmevanUtils.GetBytes(_data);
		
		m_onCloudSavedReturn = _callback;
		
		// perform the save game logic now
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithManualConflictResolution(_slotKey, DataSource.ReadCacheOrNetwork, 
		                                                 true, resolveConflictCallback, 
		                                                 (SavedGameRequestStatus status, ISavedGameMetadata game) =>
		                                                 {
                                                            if (status == SavedGameRequestStatus.Success) 
                                                            {
                                                                TimeSpan _tempTimeSpan = game.TotalTimePlayed;
                                                                // The new played time is the slot's stored total
                                                                // plus Time.time, the seconds since this run
                                                                // started. For example, 2 h stored plus 600 s of run
                                                                // time commits 2 h 10 min.
                                                                _tempTimeSpan = _tempTimeSpan.Add(TimeSpan.FromSeconds(Time.time)); 		
                                                                SaveGame(game, _saveData, _tempTimeSpan);
                                                                _saveData = null;
                                                            } 
                                                            else
                                                            {
                                                                if(GServiceSetting.isLogging) 
                                                                    Debug.Log( "error happens : " + status.ToString() );
                                                                returnSaveData(status);
                                                            }
                                                         });
	}

    /// <summary>
    /// Picks the version that wins a conflict. Empty original data is tested first, so if both are
    /// empty, unmerged wins. An empty side loses to the other. Equal modification ticks keep
    /// original and delete unmerged. Otherwise the later LastModifiedTimestamp wins.
    /// </summary>
    void resolveConflictCallback(IConflictResolver resolver, ISavedGameMetadata original,
                                byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData) 
	{
        // Resolves conflicts
        if (originalData.Length == 0)
        {
            resolver.ChooseMetadata(unmerged);
        } 
		else if (unmergedData.Length == 0)
        {
            resolver.ChooseMetadata(original);
        }
        else if (original.LastModifiedTimestamp.Ticks == unmerged.LastModifiedTimestamp.Ticks) 
		{
            // Same... delete one and return the other
            PlayGamesPlatform.Instance.SavedGame.Delete(unmerged);
            resolver.ChooseMetadata(original);
        }
        else if (original.LastModifiedTimestamp.Ticks > unmerged.LastModifiedTimestamp.Ticks) 
		{
            resolver.ChooseMetadata(original);
        }
        else 
		{
            resolver.ChooseMetadata(unmerged);
        }
    }

    // this actually saves the game state.
    void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
    {
        if(GServiceSetting.isLogging) 
            Debug.Log("SaveGameNow");
		
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// Only the played time changes in the metadata; the commit writes savedData as the slot
		// content.
		SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(
		    totalPlaytime).Build();
		
        try 
		{
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, 
              (SavedGameRequestStatus status, ISavedGameMetadata saveGame) =>
              {
                returnSaveData(status);
              });
        } 
		catch 
		{
			// A synchronous exception from CommitUpdate reports FAIL and clears the pending
			// callback so that later saves are accepted.
			if(m_onCloudSavedReturn != null)
			{
				m_onCloudSavedReturn(GSCode.FAIL);
				m_onCloudSavedReturn = null;
			}
        }
    }
	
	/// <summary>
	/// Uses the same status mapping as returnReadData. Without a pending callback, it does nothing,
	/// not even log.
	/// </summary>
	void returnSaveData(SavedGameRequestStatus readStatus)
	{	
		if(m_onCloudSavedReturn!= null)
		{
			if(GServiceSetting.isLogging) 
		       Debug.Log("returnSaveData : " + readStatus.ToString());
		        
			GSCode _gsCode = GSCode.FAIL;
			switch(readStatus)
			{
			case SavedGameRequestStatus.Success:
				_gsCode = GSCode.SUCCESS;
				break;
			case SavedGameRequestStatus.AuthenticationError:
				_gsCode = GSCode.NOT_LOGINED;
				break;
			case SavedGameRequestStatus.BadInputError:
				_gsCode = GSCode.BAD_INPUT;
				break;
			case SavedGameRequestStatus.TimeoutError:
				_gsCode = GSCode.TIME_OUT;
				break;
			case SavedGameRequestStatus.InternalError:
				_gsCode = GSCode.FAIL;
				break;		
			}

			m_onCloudSavedReturn(_gsCode);
			m_onCloudSavedReturn = null;
		}
	}
}
