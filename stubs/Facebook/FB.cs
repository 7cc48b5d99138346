// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once, but nobody is logged in, so login, API and sharing fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		POST
	}

	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool _isUnityShown);
	public delegate void FacebookDelegate<T>(T _result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult {}
	public interface ILoginResult : IResult {}
	public interface IShareResult : IResult {}

	class Result : IGraphResult, ILoginResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; } = new AccessToken();
		public IEnumerable<string> Permissions { get; } = new string[0];
	}

	public static class FB
	{
		const string NOT_LOGGED_IN = "not logged in";

		public static bool IsInitialized { get; private set; }
		/// <summary>
		/// Fixed false in this stub; in the Facebook SDK it is true once a user has logged in with
		/// a current access token.
		/// </summary>
		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate _onInitComplete, HideUnityDelegate _onHideUnity, string _authResponse)
		{
			IsInitialized = true;
			_onInitComplete();
		}

		public static void ActivateApp() {}
		public static void LogOut() {}

		public static void API(string _query, HttpMethod _method, FacebookDelegate<IGraphResult> _callback, WWWForm _formData)
		{
			_callback(new Result { Error = NOT_LOGGED_IN });
		}

		public static void FeedShare(string _toId, Uri _link, string _linkName, string _linkCaption, string _linkDescription, Uri _picture, string _mediaSource, FacebookDelegate<IShareResult> _callback)
		{
			_callback(new Result { Error = NOT_LOGGED_IN });
		}

		/// <summary>
		/// Here every login answers at once as cancelled, with no dialog; the SDK shows a login
		/// dialog.
		/// </summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> _permissions, FacebookDelegate<ILoginResult> _callback)
		{
			_callback(new Result { Cancelled = true });
		}
	}
}
