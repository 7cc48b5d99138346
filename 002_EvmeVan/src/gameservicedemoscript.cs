using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

#if UNITY_IOS || UNITY_ANDROID
using GooglePlayGames;
#endif

public class gameservicedemoscript : MonoBehaviour
{
	const string LEADERBOARD_ID = "LEADERBOARD_ID_PLACEHOLDER";
	const string ACHIVEMENT01_ID = "ACHIEVEMENT01_ID_PLACEHOLDER";
	const string ACHIVEMENT02_ID = "ACHIEVEMENT02_ID_PLACEHOLDER";
	const string SAVEFILE = "0";

	protected string m_saveData;
	protected string m_message;
	
	protected bool m_isLogin;
	
	public Text m_uiMsg;
	public Text m_uiLogin;
	public InputField m_uiSaveData;
	public InputField m_uiScoreData;
	
	void Start()
	{
		m_isLogin = false;
		m_message = string.Empty;
	
		GameAgent.createInstanceIfNeed();
		GameAgent.Instance.m_onJCloudDataExternalChanged += OniCloudChanged;
		GameAgent.Instance.m_onAchievementLoaded += onAchievementLoaded;
		GameAgent.Instance.setupClient();
	}
	
	void OnDestroy()
	{
		GameAgent.Instance.m_onJCloudDataExternalChanged -= OniCloudChanged;
		GameAgent.Instance.m_onAchievementLoaded -= onAchievementLoaded;
	}

	protected void OniCloudChanged( iCloudDataChanged change )
	{
		switch( change.Reason )
		{
		case JCloudDataChangeReason.JCloudDataAccountChange:
			if( change.ChangedValues != null && change.ChangedValues.Length == 1 )
			{	
				setMessage("Account Change: " + change.ChangedValues[0].ToString());
				m_uiSaveData.text = change.ChangedValues[0].newValue;
			}
			else
			{
				setMessage("Account Change!");
				OnLoadGameDataClicked();	
			}
			break;
		case JCloudDataChangeReason.JCloudDataServerChange:						
			if( change.ChangedValues.Length == 1 )
			{
				setMessage("Value Change: " + change.ChangedValues[0].ToString());
				m_uiSaveData.text = change.ChangedValues[0].newValue;
			}
			break;
		}			  
	}
	
	protected void onAchievementLoaded( IAchievement[] obj )
	{
		string _out = "Achievement Loaded: \n";
		for(int idx = 0; idx < obj.Length; ++idx)
		{
			_out += obj[idx].id + " => Completed : " + obj[idx].percentCompleted + "\n";
		}
		Debug.Log(_out);
		setMessage(_out);
	}
	
	#region Button Events
	
	public void OnLoginButtonClicked()
	{

		if(m_isLogin)
		{
			GameAgent.Instance.logout(onLogoutDone);
			m_isLogin = false;
			m_uiLogin.text = "Login";
		}
		else
		{
			m_message = string.Empty;
			GameAgent.Instance.connect(LoginProgress, true);
		}
	}
	
	public void OnisLoggingInClicked()
	{
		m_message = "isLoggingIn : " + GameAgent.Instance.isLoggingIn();
		setMessage(m_message);
	}
	
	public void OnCheckSameAccClicked()
	{
		m_message = "is Same Account: " + GameAgent.Instance.isSameAccount();
		setMessage(m_message);
	}
	
	public void OnGetUserNameClicked()
	{
		m_message = "Account Name: " + GameAgent.Instance.getAccountName();
		setMessage(m_message);

	}
	
	public void OnGetUserIdClicked()
	{
		m_message = "User ID: " + GameAgent.Instance.getAccountId();
		setMessage(m_message);
	}
	
	public void OnShowDefaultLdrClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.showDefaultLeaderBoardUI();
		setMessage(m_message);
	}
	
	public void OnShowTest01LdrClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.showLeaderBoardUI(LEADERBOARD_ID);
		setMessage(m_message);
	}
	
	public void OnShowAchvClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.showAchievementUI();
		setMessage(m_message);	
	}
	
	public void OnRandomScoreClicked()
	{
		m_message = string.Empty;
		int score = UnityEngine.Random.Range(0, 10000);
		m_uiScoreData.text = score.ToString();
		setMessage(m_message);
	}
	
	public void OnSubmitScoreClicked()
	{
		if(string.IsNullOrEmpty(m_uiScoreData.text))
		{
			setMessage("Score Can't be empty!");
			return;	
		}
		
		m_message = string.Empty;
		long score = Int64.Parse(m_uiScoreData.text);
		GameAgent.Instance.submitScore(LEADERBOARD_ID, score, onScoreSubmissionCallback);
		setMessage(m_message);
	}
	
	public void OnUnlockAchv1Clicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.reportAchievement( ACHIVEMENT01_ID, 1, onAchievementSubmissionCallback );
		setMessage(m_message);
	}
	
	public void OnIncrementAchv2Clicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.reportAchievement( ACHIVEMENT02_ID, 0.3, onAchievementSubmissionCallback );
		setMessage(m_message);
	}
	
	public void OnGetAchvClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.getAchievements();
	}
	
	public void OnResetAchvClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.resetAchievement(OnResetAchvCallback);
		setMessage(m_message);
	}
	
	public void OnSaveGameDataClicked()
	{
		if(string.IsNullOrEmpty(m_uiSaveData.text))
		{
			setMessage("save data is empty!");
			return;
		}
		
		m_message = string.Empty;
		
		m_saveData = m_uiSaveData.text;
		GameAgent.Instance.saveCloudData( SAVEFILE, m_saveData, OnCloudSaveResult );
		setMessage(m_message);
	}
	
	public void OnLoadGameDataClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.loadCloudData(SAVEFILE, onCloudDataReturn);
	}
	
	public void OnDeleteGameDataClicked()
	{
		m_message = string.Empty;
		GameAgent.Instance.deleteAllCloudData(onDeleteCloudDataReturn);
	}
	
	public void OnQuitClicked()
	{
		EvmevanUtils.QuitApplication();
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void LoginProgress( GSCode _success )
	{
		m_message = "Login : " + _success;
		Debug.Log(m_message);
		setMessage(m_message);
		
		m_isLogin = _success == GSCode.SUCCESS;
		if(m_isLogin)
		{
			m_uiLogin.text = "Logout";
			
			OnLoadGameDataClicked();
		}
	}

	void onLogoutDone( GSCode _success )
	{
		m_message = "Logout : " + _success;
		Debug.Log(m_message);
		setMessage(m_message);
		
		m_isLogin = _success == GSCode.SUCCESS ? false : true;
		if(!m_isLogin)
		{
			m_uiLogin.text = "Login";
		}
	}
	
	void onScoreSubmissionCallback( GSCode _result, string _id, long _score )
	{
		m_message = "Submmiting Score: " + _score + " to Leaderboard Id: " + _id + " is " + _result;
        Debug.Log(m_message);
		setMessage(m_message);
	}
	
	void onAchievementSubmissionCallback( GSCode _result, string _id )
	{
		m_message = "Submitting Achievement to Id: " + _id + " is " + _result;
		Debug.Log(m_message);
		setMessage(m_message);
	}
	
	void OnCloudSaveResult( GSCode _result )
	{
		m_message = "Cloud Save Result: " + _result;
		Debug.Log(m_message);
		setMessage(m_message);
	}
	
	void onCloudDataReturn( GSCode _result, string _data )
	{
		m_message = "Get Data from Cloud, status : " + _result;
		if(_result == GSCode.SUCCESS)
		{
			m_message += ", data: " + _data;
			m_uiSaveData.text = _data;
		}	
		Debug.Log(m_message);
		setMessage(m_message);	
	}
	
	void onDeleteCloudDataReturn( GSCode _result )
	{
		m_message = "Cloud Delete Result: " + _result;
		Debug.Log(m_message);
		setMessage(m_message);
	}
	
	void OnResetAchvCallback( GSCode _result )
	{
		m_message = "Achievement Reset? : " + _result;
		Debug.Log(m_message);
		setMessage(m_message);
	}
	
	void setMessage( string _str )
	{
		m_uiMsg.text = _str;
	}
	
	#endregion
}
