/*
 * Shared base for store backends. It holds purchase state, the callbacks waiting on answers and an
 * ISec built from IAPSetting.RKey. Subclasses call the precheck helpers, each of which either lets
 * the call go ahead (true) or answers the callback at once (false). They run preCheckServer, which
 * picks an up or down path. The validateIAP coroutine posts to the verify URL and leaves its code
 * and text in two fields for the caller to read when it ends. The server-down handlers report
 * CLIENT_ERROR and clear the pending purchase or restore.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public abstract class IAPBase
{
	const string SERVER_DOWN = "Verify server unreachable";
	/// <summary>
	/// A single HttpClient is shared by every instance, with a 10-second timeout on each verify
	/// request.
	/// </summary>
	static readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public string m_userId;
	protected IAS m_isec;
	protected List<string> m_purchases;
	protected string m_purchasingId;
	protected bool m_isInit;
	protected bool m_isShopLoaded;
	protected bool m_isRestoring;
	/// <summary>
	/// Written by validateIAP and only meaningful once that coroutine has finished.
	/// </summary>
	protected IAPCode m_verifyIAPCode;
	protected string m_verifyReturnResult;

	protected Action<IAPCode, string> m_initCallback;
	protected Action<IAPCode, string, List<IAPProduct>, List<string>> m_queryCallback;
	protected Action<IAPCode, string, string, string, string[]> m_purchaseCallback;
	protected Action<IAPCode, string, List<string>> m_restoreCallback;

	public IAPBase()
	{
		m_userId = string.Empty;
		m_purchasingId = string.Empty;
		m_purchases = new List<string>();
		m_isec = new ISec(EvmevanUtils.get64(IAPSetting.RKey));
	}

	public abstract void init(Action<IAPCode, string> callback);
	public abstract void requestIAPProduct(string[] _identifiers, Action<IAPCode, string, List<IAPProduct>, List<string>> callback);
	public abstract void purchaseComsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback);
	public abstract void consumeConsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback);
	public abstract void purchaseNonConsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback);
	public abstract void restorePurchases(Action<IAPCode, string, List<string>> callback);
	protected abstract void callPurchaseConsumable();
	protected abstract void callPurchaseNonConsumable();
	protected abstract void callRestore();

	/// <summary>
	/// The inverted test lets init proceed only before the first successful setup. A repeat init
	/// answers SUCCESS at once and returns false.
	/// </summary>
	protected bool precheckInit(Action<IAPCode, string> _callback)
	{
		if (!m_isInit)
			return true;
		if (_callback != null)
			_callback(IAPCode.SUCCESS, string.Empty);
		return false;
	}

	protected bool precheckQuery(Action<IAPCode, string, List<IAPProduct>, List<string>> _callback)
	{
		if (m_isInit)
			return true;
		if (_callback != null)
			_callback(IAPCode.INITIALIZATION_INCOMPLETE, "IAP is not initialized", null, null);
		return false;
	}

	protected bool precheckPurchaseItem(Action<IAPCode, string, string, string, string[]> _callback)
	{
		if (m_isInit)
			return true;
		if (_callback != null)
			_callback(IAPCode.INITIALIZATION_INCOMPLETE, "IAP is not initialized", string.Empty, string.Empty, null);
		return false;
	}

	/// <summary>
	/// A restore needs the shop loaded and no other restore running; the message says which check
	/// failed.
	/// </summary>
	protected bool precheckRestore(Action<IAPCode, string, List<string>> _callback)
	{
		if (m_isShopLoaded && !m_isRestoring)
			return true;
		if (_callback != null)
			_callback(IAPCode.INITIALIZATION_INCOMPLETE, m_isRestoring ? "Restore in progress" : "Shop is not loaded", null);
		return false;
	}

	/// <summary>
	/// Only checks the device's network reachability; the verify server itself is not contacted.
	/// The chosen action runs before the coroutine's first yield.
	/// </summary>
	protected IEnumerator preCheckServer(Action _onServerUp, Action _onServerDown)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			_onServerDown();
		else
			_onServerUp();
		yield break;
	}

	protected IEnumerator validateIAP(byte[] _form)
	{
		Task<string> _post = postVerify(_form);
		// Polls once a frame so the HTTP task never blocks the main thread.
		while (!_post.IsCompleted)
			yield return null;

		if (_post.IsCompletedSuccessfully)
		{
			m_verifyIAPCode = IAPCode.SUCCESS;
			m_verifyReturnResult = _post.Result;
		}
		else
		{
			m_verifyIAPCode = IAPCode.CLIENT_ERROR;
			// On failure, the innermost exception's message becomes the result text.
			m_verifyReturnResult = _post.Exception.GetBaseException().Message;
		}
	}

	static async Task<string> postVerify(byte[] _form)
	{
		HttpResponseMessage _res = await m_http.PostAsync(IAPSetting.verifyURL, new ByteArrayContent(_form));
		// Any non-success HTTP status throws here, which faults the task and sends validateIAP
		// down its CLIENT_ERROR branch.
		_res.EnsureSuccessStatusCode();
		return await _res.Content.ReadAsStringAsync();
	}

	protected void handlePurchaseServerDown()
	{
		if (m_purchaseCallback != null)
			m_purchaseCallback(IAPCode.CLIENT_ERROR, SERVER_DOWN, m_purchasingId, string.Empty, null);
		m_purchaseCallback = null;
		// Clearing the id and callback leaves no purchase pending for the next one.
		m_purchasingId = string.Empty;
	}

	protected void handleRestoreServerDown()
	{
		// The flag is cleared, so a later restore passes precheckRestore again.
		m_isRestoring = false;
		if (m_restoreCallback != null)
			m_restoreCallback(IAPCode.CLIENT_ERROR, SERVER_DOWN, null);
		m_restoreCallback = null;
	}
}
