/*
 * Wraps the Facebook Unity SDK behind a persistent singleton that initializes the SDK, makes sure
 * the user is logged in with publish permission, posts a photo or shares a feed link.
 * m_isInProgressing lets only one request run at a time: startProgressing sets it and can fade in
 * a screen mask, and onProgressDone clears both. SDK callbacks drop their results once the flag
 * has been cleared, for example by fbCancelAction. m_callback and m_loginCallback each hold one
 * pending completion and are cleared after they are invoked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FacebookActionManager : MonoBehaviour 
{
	protected static FacebookActionManager m_instance;
	
	/// <summary>
	/// True from startProgressing until onProgressDone; new posts and re-authentication are ignored
	/// while it is set.
	/// </summary>
	protected bool m_isInProgressing;
	/// <summary>
	/// Tracks whether the mask is shown so fade-in and fade-out happen in pairs and never twice.
	/// </summary>
	protected bool m_isMaskOpened;
	protected bool m_relogin;

	protected GlobalDefination.onVoidActionFunction m_callback;
	protected GlobalDefination.onVoidFunction m_loginCallback;

	protected List<string> m_readPermissions;
	/// <summary>
	/// Permissions needed for posting; isPublishStreamOn requires every entry to be granted.
	/// </summary>
	protected List<string> m_writePermissions;

	public static bool isInstanceReady()
	{
		return (m_instance != null);
	}

	/// <summary>
	/// Created on first use as a new GameObject; init makes it survive scene loads and starts the
	/// SDK.
	/// </summary>
	public static FacebookActionManager getInstance()
	{
		if (m_instance == null)
		{
			GameObject obj = new GameObject("FacebookActionManager");
			obj.AddComponent<FacebookActionManager>();
			m_instance = obj.GetComponent<FacebookActionManager>();
			m_instance.init();
		}
		
		return m_instance;
	}
	
	public bool isProcessing()
	{
		return m_isInProgressing;
	}

	private void init()
	{
		DontDestroyOnLoad(gameObject);

		m_isInProgressing  = false;
		m_isMaskOpened = false;
		m_callback = null;
		m_loginCallback = null;

		m_readPermissions = new List<string>();
		m_writePermissions = new List<string>();
		m_writePermissions.Add("publish_actions");

		// The SDK is initialized only once; later calls just report app activation.
		if (!Facebook.Unity.FB.IsInitialized) 
		{
	        // Initialize the Facebook SDK
			Facebook.Unity.FB.Init(OnInitCallback, null, null);
	    } 
		else 
		{
	        // Inform Facebook that an App Event has occured
	        Facebook.Unity.FB.ActivateApp();
	    }
	}
	
	private void OnInitCallback() 
	{
	    if (Facebook.Unity.FB.IsInitialized) 
		{
	        // Inform Facebook that an App Event has occured
	        Facebook.Unity.FB.ActivateApp();
	    } 
		else 
		{
	        Debug.Log("Failed to Initialize the Facebook SDK");
	    }
	}
	
	/*************************** action ***********************************/
	public bool isFacebookLogin()
	{
		return Facebook.Unity.FB.IsLoggedIn;
	}

	/// <summary>
	/// Stores the callback, then runs fbLoginProcessing, which either invokes it at once or asks
	/// for publish login and re-enters itself from the login callback.
	/// </summary>
	public void makeSureFacebookIsLogin(GlobalDefination.onVoidFunction _loginCallback)
	{
		m_loginCallback = _loginCallback;
		fbLoginProcessing();
	}

	private void fbLoginProcessing(bool _result = true, string _error = "")
	{
		if (_result)
		{
			// Without a connection nothing happens, and the stored callback stays pending.
			if (GameSystem.getInstance().checkInternetConnection(true))
			{
				// The && short-circuits, so permissions are read only when a session exists.
				if (isFacebookLogin() && isPublishStreamOn())
				{
					if (m_loginCallback != null)
					{
						m_loginCallback();
						// Cleared after the call so the callback runs once.
						m_loginCallback = null;
					}
				}
				else
				{
					reAuthenticateWithPublish();
				}
			}
		}
		else 
		{
			PluginAgent.Instance.callDialogBox(StringTable.getString(47), StringTable.getString(128), StringTable.getString(StringTableKey.OK), null, true);
		}
	}

	public void postPicture(GlobalDefination.onVoidActionFunction _onPostDone, byte[] images, string message)
	{
		if (m_isInProgressing)
		{
			return;
		}

		startProgressing(StringTable.getString(85));
		MonoSingleton<PopUpManager>.Instance.setUploadingHappens(m_instance.gameObject, GlobalDefination.ControllerAction.onUploadingCancel);
		
		m_callback = _onPostDone;
		
		WWWForm wwwForm = new WWWForm();
		// The image bytes are sent as the multipart field "image" named Screenshot.png to the
		// me/photos endpoint.
		wwwForm.AddBinaryData( "image", images, "Screenshot.png");

		Facebook.Unity.FB.API("me/photos", Facebook.Unity.HttpMethod.POST, PostImageCallback, wwwForm);
	}
	
	private void PostImageCallback(Facebook.Unity.IGraphResult _result)
	{
		// A result that arrives after a cancel has already cleared the flag is ignored.
		if (!m_isInProgressing)
		{
			return;
		}

		onProgressDone();
		MonoSingleton<PopUpManager>.Instance.setUploadingDone();
		bool flag = true;
		if (!string.IsNullOrEmpty(_result.Error)) 
		{
			LogUtil.Log("Facebook fail handler for the reason: " + _result.Error);
			// On any error the session is logged out, so the next makeSureFacebookIsLogin forces a
			// fresh login.
			logout();
			flag = false;
		}
		
		if (m_callback != null)
		{
			// The callback gets false plus the SDK error text on failure, and true on success.
			m_callback(flag, _result.Error);
			m_callback = null;
		}
	}

	public void postBlitzShare(GlobalDefination.onVoidActionFunction _onPostDone, string _strScore, string _strTime, bool _isBestScore)
	{
		if (m_isInProgressing)
		{
			return;
		}
		startProgressing(StringTable.getString(178));
		
		m_callback = _onPostDone;

		string str = string.Empty;
		if (_isBestScore)
		{
			// Best scores use a different template; both get the score and time strings as their
			// two format arguments.
			str = string.Format(StringTable.getString(174), _strScore, _strTime);
		}
		else
		{
			str = string.Format(StringTable.getString(173), _strScore, _strTime);
		}

		Uri link = new Uri("http://alienhive.example");
		Facebook.Unity.FB.FeedShare("", link, str, StringTable.getString(175), StringTable.getString(176),
		                     new Uri(FastPaceBackEnd.Instance.getSharePicPath()), "", OnShareResult);
    }
	
	private void OnShareResult(Facebook.Unity.IShareResult _result)
	{
		if (!m_isInProgressing)
		{
			return;
		}
		
		onProgressDone();
		
		bool flag = true;
		// A user cancel counts as failure just like an error, but unlike a photo post it does not
		// log out.
		if (_result.Cancelled || !string.IsNullOrEmpty(_result.Error)) 
		{
			LogUtil.Log("Facebook fail handler for the reason: " + _result.Error);
			flag = false;
		}
		
		if (m_callback != null)
		{
			m_callback(flag, _result.Error);
			m_callback = null;
		}
	}

	public void logout()
	{
		Facebook.Unity.FB.LogOut();
	}

	private void onUploadingCancel()
	{
		MonoSingleton<PopUpManager>.Instance.setUploadingDone();
		fbCancelAction();
	}

	public void fbCancelAction()
	{
		onProgressDone();
		m_callback = null;
	}
	
	private void startProgressing(string _str, bool openTheMask = true)
	{
		m_isInProgressing  = true;
		
		if (openTheMask && (m_isMaskOpened == false))
		{
			m_isMaskOpened = true;
			
			MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(null, 0.2f, 0.5f, _str);
		}
	}
	
	private void onProgressDone()
	{
		if (m_isMaskOpened == true)
		{
			m_isMaskOpened = false;
			
			MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.3f);
		}
		
		m_isInProgressing = false;
	}

	private List<string> getSessionPermissions()
	{
		return new List<string>(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);
    }

	public bool isPublishStreamOn()
	{
		List<string> list = getSessionPermissions();
		for (int i = 0; i < m_writePermissions.Count; i ++)
		{
			// Returns false as soon as any required write permission is missing from the session's
			// permission list.
			if (list.FindIndex(ni => ni == m_writePermissions[i]) == -1)
				return false;
        }
        return true;
    }

	public void reAuthenticateWithPublish()
	{
		LogUtil.Log("reAuthenticateWithPublish process: " + m_isInProgressing);

		if (m_isInProgressing)
		{
			return;
		}
		// The request is marked in progress without opening the mask, which still blocks parallel
		// posts.
		startProgressing(StringTable.getString(87), false);

		Facebook.Unity.FB.LogInWithPublishPermissions(m_writePermissions, LoginWithPublishPermissionCallback);
	}
	
	private void LoginWithPublishPermissionCallback(Facebook.Unity.ILoginResult result) 
	{
		// The flag is cleared before re-entering fbLoginProcessing so a post started from the
		// login callback is not rejected as already in progress.
		onProgressDone();
		fbLoginProcessing(Facebook.Unity.FB.IsLoggedIn && isPublishStreamOn(), result.Error);
	}
}
