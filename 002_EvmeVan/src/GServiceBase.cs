/*
 * Wraps Unity's Social API for sign-in, leaderboards, achievements and account checks, with
 * virtual hooks that a platform subclass overrides for cloud data, attempt limits and leaderboards
 * by id. connect gates sign-in on isLoggingIn, isLogined and checkMaxAttemptLimit, collects
 * callbacks in m_loginCallback and calls them once Authenticate answers. A UI request made while
 * signed out starts a forced sign-in and records m_loginAction, which onLoginResult replays after
 * success. Achievement progress is cached in m_achievementList so that reports which would not
 * raise it are skipped. resetLogin clears this state on construction and on logout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.SocialPlatforms;

public class GServiceBase  {

    const string LOGIN_ID = "gservice_id";

    /// <summary>
    /// connect sets this before Authenticate, and onLoginResult and resetLogin clear it; while it
    /// is true, further connect calls get LOGGING_IN.
    /// </summary>
    protected bool m_isLoggingIn;

    /// <summary>
    /// UI to reopen after a sign-in started from it: 1 is the default leaderboard, 2 is leaderboard
    /// m_leaderboardId, 3 is achievements, and -1 is none.
    /// </summary>
    protected int m_loginAction;
    protected string m_leaderboardId;
	
	protected bool m_isSameAccount;

    /// <summary>
    /// Maps an achievement id to its percent completed, on the 0 to 100 scale passed to
    /// Social.ReportProgress.
    /// </summary>
    protected Dictionary<string, double> m_achievementList;
    protected ISec m_isec;

    /// <summary>
    /// Multicast delegate of waiting login callbacks. It is called once with the result and then
    /// set to null, which also drops callbacks added through addExtraLoginCallback.
    /// </summary>
    protected Action<GSCode> m_loginCallback;

    public GServiceBase()
    {
		m_achievementList = new Dictionary<string, double>();
		
		m_isec = new ISec(EvmevanUtils.get64(GServiceSetting.RKey));
		resetLogin();
    }

    public virtual void setupClient()
    {
        
    }

    /// <summary>
    /// Checks run in this order: LOGGING_IN, then SUCCESS when already signed in, then
    /// EXCEED_LOGIN_LIMIT when checkMaxAttemptLimit refuses. The base check always refuses, so only
    /// a subclass override lets a sign-in start.
    /// </summary>
    public void connect(Action<GSCode> _callback, bool _force = false)
    {
        if (isLoggingIn)
        {
			if(_callback != null)
				_callback(GSCode.LOGGING_IN);
							
            return;
        }
        else if(isLogined)
        {	
			if(_callback != null)
				_callback(GSCode.SUCCESS);
							
			return;
        }
		
		if(!checkMaxAttemptLimit(_force))
		{
            if(_callback != null)
               _callback(GSCode.EXCEED_LOGIN_LIMIT);
			
            return;
		}
		
		m_isLoggingIn = true;
		if(_callback != null)
			m_loginCallback += _callback;
		
        Social.localUser.Authenticate((bool success) =>
        {
			GSCode _code;
            if (success)
            {
                if(GServiceSetting.isLogging) 
                    Debug.Log("Social.localUser.Authenticate SUCCESS");
				
				// Runs before onLoginResult and the callbacks, so isSameAccount is already current
				// when they run.
				checkSameAccount();
				_code = GSCode.SUCCESS;
            }
            else
            {
                if(GServiceSetting.isLogging) 
                    Debug.Log(" Social.localUser.Authenticate FAIL");
				
				_code = GSCode.FAIL;
            }	
			
			// Runs before the login callbacks, so a pending UI action and achievement loading
			// start first.
			onLoginResult(success);
			
			if(m_loginCallback != null)
			{
				m_loginCallback(_code);
				m_loginCallback = null;
			}
        });
    }
	
	public void addExtraLoginCallback(Action<GSCode> _callback)
	{
		m_loginCallback += _callback;
	}
	
	public void removeExtraLoginCallback(Action<GSCode> _callback)
	{
		m_loginCallback -= _callback;
	}
	
	public bool isSameAccount
	{
		get{return m_isSameAccount;}
	}

    public bool isLogined
    {
        // Read from the active Social platform each time instead of from a field here.
        get { return Social.Active.localUser.authenticated; }
    }

    public bool isLoggingIn
    {
        get { return m_isLoggingIn; }
    }
	
	public string getAccountId()
	{
		if(isLogined)
		{
			return Social.localUser.id;
		}
		return string.Empty;
	}
	
	public string getAccountName()
	{
		if(isLogined)
		{
			return Social.localUser.userName;
		}
		return string.Empty;

	}

    public void showDefaultLeaderBoardUI()
    {
        if (isLogined)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            connect(null, true);
            m_loginAction = 1;
        }
    }

    public virtual void showLeaderBoardUI(string _id )
    {
       
    }

    public void showAchievementUI()
    {
		
        if (isLogined)
        {
            Social.ShowAchievementsUI();
        }
        else
        {	
            connect(null, true);
            m_loginAction = 3;
        }
		
    }

	public void submitScore(string _id, long _score, Action<GSCode, string, long> _scoreCallback)
	{

		if (isLogined) 
		{ 
			Social.ReportScore(_score, _id, 
			                   (bool success) => 
			                   { 
								  if(_scoreCallback!= null)
									 _scoreCallback(success ? GSCode.SUCCESS : GSCode.FAIL, _id, _score); 
			                   });	
		}
		else 
		{
			if(_scoreCallback!= null)
				_scoreCallback(GSCode.NOT_LOGINED, _id, _score);
		}
	}

    public void getAchievements()
    {
        if (isLogined)
        {
			Social.Active.LoadAchievements((IAchievement[] achvs) =>
			                               {
			    if (GServiceSetting.isLogging) 
					Debug.Log(string.Format("Load Achievements Count: {0}", achvs.Length));
				
				// Merges the loaded progress into the cache, overwriting entries with the same id,
				// then passes the full array to GameAgent.
				for(int idx = 0; idx < achvs.Length; ++idx)
				{
					if (m_achievementList.ContainsKey(achvs[idx].id))
					{
						m_achievementList[achvs[idx].id] = achvs[idx].percentCompleted;
					}
					else
					{
						m_achievementList.Add(achvs[idx].id, achvs[idx].percentCompleted);
					}
				}
				
				///Call Achievement Delegate
				GameAgent.Instance.invokeAchievementLoaded(achvs);
			});
        }
		else
		{
			Debug.LogWarning("getAchievements during Not Logined Account!");
		}

    }

	/// <summary>
	/// _percent is taken as 0 to 1 and scaled to 0 to 100, so 0.3 becomes 30. If the cache already
	/// holds 30 or more for that id, ALREADY_REPORTED is returned and nothing is sent. The cache
	/// changes only on a successful report.
	/// </summary>
	public void reportAchievement(string _achvId, double _percent, Action<GSCode, string> _achvCallback)
	{	
		if (isLogined) 
		{
			_percent *= 100.0;

			if(m_achievementList.ContainsKey(_achvId))
			{
				if(m_achievementList[_achvId] >= _percent)
				{
					if(_achvCallback != null) 
						_achvCallback(GSCode.ALREADY_REPORTED, _achvId);
				}
				else
				{
					Social.ReportProgress(_achvId, _percent, (bool success) => 
					                      { 
											if(success) m_achievementList[_achvId] = _percent;
                                            if(_achvCallback!= null) 
                                                _achvCallback(success ? GSCode.SUCCESS : GSCode.FAIL, _achvId); 
					                      });		
				}					
			}
			else
			{
				Social.ReportProgress(_achvId, _percent, (bool success) => 
				                      { 
										if(success)
										{
											// getAchievements may add the id while the report is
											// pending, and this check keeps Dictionary.Add from
											// throwing on a duplicate key.
											if(!m_achievementList.ContainsKey(_achvId))
													m_achievementList.Add(_achvId, _percent);
										}
                                        if(_achvCallback!= null) 
                                            _achvCallback(success ? GSCode.SUCCESS : GSCode.FAIL, _achvId); 
				                      });	
			}
		}
		else
		{
			if(_achvCallback != null) 
				_achvCallback(GSCode.NOT_LOGINED, _achvId);
		}
	}
	
	public virtual void resetAchievement(Action<GSCode> _callback)
	{
		if(_callback != null) 
			_callback(GSCode.NOT_SUPPORTED);
	}

    protected virtual bool checkMaxAttemptLimit(bool _force)
    {
        return false;
    }

	public virtual void saveCloudData(string _slotKey, string _data, Action<GSCode> _callback)
	{
		if(_callback != null)
			_callback(GSCode.NOT_SUPPORTED);
	}
	
	public virtual void loadCloudData(string _key, Action<GSCode, string> _callback)
	{
		if(_callback != null)
			_callback(GSCode.NOT_SUPPORTED, null);
	}
	
	public virtual void deleteAllCloudData(Action<GSCode> _callback)
	{
		if(_callback != null)
			_callback(GSCode.NOT_SUPPORTED);		
	}
	
	/// <summary>
	/// Clears state and runs onLoginResult(false), which resets m_isLoggingIn; it does not sign out
	/// of the platform.
	/// </summary>
	public virtual void logout(Action<GSCode> _callback)
	{
		resetLogin();
		onLoginResult(false);
		if(_callback != null)
			_callback(GSCode.SUCCESS);
	}
  
	/// <summary>
	/// m_loginCallback is left as it is.
	/// </summary>
	protected void resetLogin()
	{
        m_achievementList.Clear();

		m_isLoggingIn = false;
        m_isSameAccount = false;

        m_leaderboardId = string.Empty;
        m_loginAction = -1;
	}

    /// <summary>
    /// After success, the replayed UI calls find isLogined true and open their UI directly instead
    /// of connecting again.
    /// </summary>
    protected virtual void onLoginResult(bool _success)
    {
        m_isLoggingIn = false;
		
        if (_success)
        {
            if (m_loginAction == 1)
            {
                showDefaultLeaderBoardUI();
            }
            else if (m_loginAction == 2)
            {
                showLeaderBoardUI(m_leaderboardId);
            }
            else if (m_loginAction == 3)
            {
                showAchievementUI();
            }
			
			if(GServiceSetting.isAutoRetrieveAchievement)
				getAchievements();
		}
    }
	
	/// <summary>
	/// Compares the signed-in id with one stored encrypted in a file whose path comes from
	/// EvmevanUtils.make64, then writes the current id back. A null payload counts as the same
	/// account, and one that fails decryption counts as different. A failed read sets false and
	/// skips the write.
	/// </summary>
	protected void checkSameAccount()
	{
		string id = getAccountId();
		
		byte[] fileData = null;
		string path = EvmevanUtils.make64(LOGIN_ID);
		
		string decryptedID = string.Empty;
		
		if(EvmevanUtils.ReadFromFile(path, out fileData))
		{		
			if(fileData == null)
			{
				m_isSameAccount = true;
			}
			else if(m_isec.TryDecrypt(fileData, out decryptedID))
			{
				m_isSameAccount = id == decryptedID;
			}
			else
			{
				m_isSameAccount = false;
			}

			try
			{
				fileData = m_isec.Encrypt(id);
				
				EvmevanUtils.SaveToFile(path, fileData);
			}
			catch(Exception e)
			{
				Debug.LogError("checkSameAccount Encryption Fail!\n" + e.Message);
			}
		}
		else
		{
			m_isSameAccount = false;	
		}
		
		if(GServiceSetting.isLogging) 
			Debug.Log("Check Same Account : " + m_isSameAccount);
	}
}
