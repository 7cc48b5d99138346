/*
 * Exercises the Android service wrappers beneath the game: GameAgent sign-in and cloud saves over
 * Google Play Games, IAPAgent purchases through GoogleIAB, and the demo screens that press those
 * agents button by button. Results arrive through callbacks, so a test stores each code in a
 * nullable local, advances frames with EngineLoop, and then asserts. Purchases that reach the
 * verification post also need real time, which runUntil supplies. The OnGUI demo screens are
 * driven by naming a button for GUILayout and then sending OnGUI.
 */
using System;
using System.IO;
using System.Threading;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceAgentTests
{
	public ServiceAgentTests()
	{
		Game.fresh();
		// This is set after Game.fresh, so any code that checks Application.platform in these
		// tests sees Android.
		Application.platform = RuntimePlatform.Android;
	}

	// The verify post runs on a real socket: give it wall-clock time while frames pass.
	static bool runUntil(Func<bool> _done)
	{
		// Two milliseconds of sleep each frame let the socket work progress in real time while
		// RunUntil counts toward its 60-second limit. A false result means the awaited callback
		// never came.
		return EngineLoop.RunUntil(() => { Thread.Sleep(2); return _done(); }, 60f);
	}

	[Fact]
	public void connectRefusedBySignInReportsFailAndStaysLoggedOut()
	{
		GameAgent.createInstanceIfNeed();
		GameAgent.Instance.setupClient();
		// One tick lets setupClient finish before connect is called.
		EngineLoop.Tick();
		GSCode? code = null;
		GameAgent.Instance.connect(_c => code = _c, true);
		// Sign-in is not accepted here, so one tick after connect is enough for FAIL to arrive
		// with neither login flag set.
		EngineLoop.Tick();

		Assert.Equal(GSCode.FAIL, code);
		Assert.False(GameAgent.Instance.isLogined());
		Assert.False(GameAgent.Instance.isLoggingIn());
	}

	[Fact]
	public void cloudSaveThenLoadRoundTripsThroughGServiceAndroidAndISec()
	{
		const string blob = "aDateh=1$default_hSI=1|GOLD:500|9f2c$";
		Social.signInAccepted = true;
		GameAgent.Instance.setupClient();
		EngineLoop.Tick();
		// With sign-in accepted, setupClient logs in within one tick.
		Assert.True(GameAgent.Instance.isLogined());

		GSCode? saved = null, loaded = null;
		string data = null;
		GameAgent.Instance.saveCloudData("0", blob, _c => saved = _c);
		GameAgent.Instance.loadCloudData("0", (_c, _d) => { loaded = _c; data = _d; });
		// The save and load are queued back to back and both answered in one tick, with the load
		// seeing the saved blob.
		EngineLoop.Tick();
		Assert.Equal(GSCode.SUCCESS, saved);
		Assert.Equal(GSCode.SUCCESS, loaded);
		Assert.Equal(blob, data);

		byte[] stored = null;
		ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
		// The raw bytes are read straight from the saved-game client, beneath GameAgent, to see
		// what was actually stored.
		client.OpenWithManualConflictResolution("0", DataSource.ReadCacheOrNetwork, true, null, (_s, _m) => client.ReadBinaryData(_m, (_r, _b) => stored = _b));
		EngineLoop.Tick();
		// The stored bytes differ from the blob's plain bytes. ISec, built with
		// EvmevanUtils.get64(GServiceSetting.RKey), turns them back into exactly the blob.
		Assert.NotEqual(EvmevanUtils.GetBytes(blob), stored);
		Assert.True(new ISec(EvmevanUtils.get64(GServiceSetting.RKey)).TryDecrypt(stored, out string plain));
		Assert.Equal(blob, plain);
	}

	[Fact]
	public void purchaseThatBillingLeavesUnpaidReportsFailure()
	{
		IAPCode? init = null, result = null;
		IAPAgent.Instance.init((_c, _e) => init = _c);
		IAPAgent.Instance.purchaseNonConsumableItem("evmevan.goldbooster", (_c, _e, _id, _t, _d) => result = _c);

		// init has already reported SUCCESS before any frame runs, so its callback answers at
		// once.
		Assert.Equal(IAPCode.SUCCESS, init);
		Assert.True(runUntil(() => result != null));
		// Billing leaves this purchase unpaid, so the result reported is PLAYER_CANCEL.
		Assert.Equal(IAPCode.PLAYER_CANCEL, result);
	}

	[Fact]
	public void paidPurchaseGoesToVerificationWhichFindsNoServerAndReportsClientError()
	{
		IAPCode? result = null;
		string error = null;
		// Marks the purchase as paid, so it goes on to server verification.
		GoogleIAB.testPurchasePaid = true;
		IAPAgent.Instance.init((_c, _e) => {});
		IAPAgent.Instance.purchaseComsumableItem("evmevan.gold.pack1", (_c, _e, _id, _t, _d) => { result = _c; error = _e; });

		Assert.True(runUntil(() => result != null));
		// With nothing listening on the verification post, the result is CLIENT_ERROR with a
		// message, and the purchase is still in the billing list.
		Assert.Equal(IAPCode.CLIENT_ERROR, result);
		Assert.False(string.IsNullOrEmpty(error));
		Assert.Contains(GoogleIAB.testPurchases, _p => _p.productId == "evmevan.gold.pack1");
	}

	[Fact]
	public void iapScreenButtons()
	{
		// One product in the billing catalogue gives the query and buy buttons something to find.
		GoogleIAB.testSkus.Add(new GoogleSkuInfo { productId = "consumable.01", title = "Gold Pack", price = "$0.99", priceCurrencyCode = "USD", priceAmountMicros = 990000 });
		GameObject obj = new GameObject("IAPDemo");
		IAPDemoScript screen = obj.AddComponent<IAPDemoScript>();
		screen.m_uiTextMsg = obj.AddComponent<Text>();
		screen.m_uiUserId = obj.AddComponent<InputField>();
		screen.m_uiDropDownList = obj.AddComponent<Dropdown>();
		screen.m_uiUserId.text = "player-7";
		EngineLoop.Tick();
		// The first tick already shows the user id typed into the field.
		Assert.Equal("Set User Id: player-7", screen.m_uiTextMsg.text);

		screen.OnEmptyId();
		Assert.Equal("empty User Id", screen.m_uiTextMsg.text);
		screen.OnInitClicked();
		Assert.Equal("IAP Status: SUCCESS", screen.m_uiTextMsg.text);
		screen.OnQueryInventoryClicked();
		// The query finds one product and owns none.
		Assert.StartsWith("Query Result: SUCCESS, total Product: 1, total Own Products: 0", screen.m_uiTextMsg.text);
		screen.OnBuyItemClicked();
		// The buy uses the product the query found, and billing leaves it unpaid, so it is
		// cancelled.
		Assert.Equal("onConsumablePurchaseReturn For Id: consumable.01 Result: PLAYER_CANCEL , Message: User cancelled.", screen.m_uiTextMsg.text);
		screen.OnRestoreClicked();
		Assert.Equal("RestorePurchasesReturn Result: SUCCESS, total Product: 0\nContent: ", screen.m_uiTextMsg.text);
		screen.OnQuitClicked();
		// Quit leaves the prefs file on storage.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
	}

	[Fact]
	public void gameServiceScreenButtons()
	{
		Social.signInAccepted = true;
		GameObject obj = new GameObject("GameServiceDemo");
		gameservicedemoscript screen = obj.AddComponent<gameservicedemoscript>();
		Text msg = screen.m_uiMsg = obj.AddComponent<Text>();
		screen.m_uiLogin = obj.AddComponent<Text>();
		screen.m_uiSaveData = obj.AddComponent<InputField>();
		screen.m_uiScoreData = obj.AddComponent<InputField>();
		// Two frames let the screen set itself up before any button is pressed.
		EngineLoop.RunFrames(2);

		screen.OnLoginButtonClicked();
		// Login changes the button label at once; the cloud data it loads answers a tick later and
		// is empty here.
		Assert.Equal("Logout", screen.m_uiLogin.text);
		EngineLoop.Tick();
		Assert.Equal("Get Data from Cloud, status : SUCCESS, data: ", msg.text);
		screen.OnisLoggingInClicked();
		Assert.Equal("isLoggingIn : False", msg.text);
		screen.OnCheckSameAccClicked();
		Assert.Equal("is Same Account: True", msg.text);
		screen.OnGetUserNameClicked();
		Assert.Equal("Account Name: Test Player", msg.text);
		screen.OnGetUserIdClicked();
		Assert.Equal("User ID: test-player", msg.text);
		screen.OnShowDefaultLdrClicked();
		screen.OnShowTest01LdrClicked();
		screen.OnShowAchvClicked();
		// The show buttons leave the message empty.
		Assert.Equal(string.Empty, msg.text);
		screen.OnRandomScoreClicked();
		screen.OnSubmitScoreClicked();
		// The random score is read back from the field that OnRandomScoreClicked filled.
		Assert.Equal("Submmiting Score: " + screen.m_uiScoreData.text + " to Leaderboard Id: LEADERBOARD_ID_PLACEHOLDER is SUCCESS", msg.text);
		screen.OnUnlockAchv1Clicked();
		screen.OnIncrementAchv2Clicked();
		Assert.Equal("Submitting Achievement to Id: ACHIEVEMENT02_ID_PLACEHOLDER is SUCCESS", msg.text);
		screen.OnGetAchvClicked();
		// The unlocked achievement reports 100 and the incremented one 30.
		Assert.Equal("Achievement Loaded: \nACHIEVEMENT01_ID_PLACEHOLDER => Completed : 100\nACHIEVEMENT02_ID_PLACEHOLDER => Completed : 30\n", msg.text);
		screen.OnResetAchvClicked();
		Assert.Equal("Achievement Reset? : NOT_SUPPORTED", msg.text);
		screen.m_uiSaveData.text = "hello cloud";
		screen.OnSaveGameDataClicked();
		Assert.Equal("Cloud Save Result: SUCCESS", msg.text);
		// The field is cleared before the load, so the data shown must come from the cloud and not
		// from the input.
		screen.m_uiSaveData.text = string.Empty;
		screen.OnLoadGameDataClicked();
		EngineLoop.Tick();
		Assert.Equal("Get Data from Cloud, status : SUCCESS, data: hello cloud", msg.text);
		screen.OnDeleteGameDataClicked();
		Assert.Equal("Cloud Delete Result: NOT_SUPPORTED", msg.text);
		// The second login click signs out and turns the label back to Login.
		screen.OnLoginButtonClicked();
		Assert.Equal("Login", screen.m_uiLogin.text);
		Assert.False(GameAgent.Instance.isLogined());
		screen.OnQuitClicked();
	}

	class VideoAdScreen : VideoAdDemoScript
	{
		/// <summary>
		/// This only exposes the screen's message field for the asserts.
		/// </summary>
		public string message { get { return m_msg; } }
	}

	class AnalyticsScreen : googleanalyticsdemoscript
	{
		public string message { get { return m_message; } }
	}

	// OnGUI screens: the GUILayout stand-in presses the button a test names.
	static void press(GameObject _screen, string _button)
	{
		GUILayout.pressedButton = _button;
		_screen.SendMessage("OnGUI");
	}

	[Fact]
	public void videoAdScreenButtons()
	{
		GameObject obj = new GameObject("VideoAdDemo");
		VideoAdScreen screen = obj.AddComponent<VideoAdScreen>();
		EngineLoop.Tick();
		press(obj, "Init");
		Assert.Equal(string.Empty, screen.message);
		press(obj, "Play V4VC Video Zone 1");
		// With no video ready, the play button reports No Video Ads.
		Assert.Equal("No Video Ads", screen.message);
		press(obj, "Quit");
	}

	[Fact]
	public void analyticsScreenButtons()
	{
		GameObject prefab = new GameObject("GAV3", typeof(GoogleAnalyticsV3));
		GameObject agent = new GameObject("GAAgent");
		// The agent's object is inactive while GAAgent is added, so GAV3 is assigned before the
		// component wakes.
		agent.SetActive(false);
		agent.AddComponent<GAAgent>().GAV3 = prefab;
		agent.SetActive(true);
		// Deactivating the template means FindObjectOfType, which skips inactive objects, finds
		// the tracker that is still active.
		prefab.SetActive(false);
		GoogleAnalyticsV3 analytics = (GoogleAnalyticsV3)UnityEngine.Object.FindObjectOfType(typeof(GoogleAnalyticsV3));

		GameObject obj = new GameObject("AnalyticsDemo");
		AnalyticsScreen screen = obj.AddComponent<AnalyticsScreen>();
		EngineLoop.Tick();
		press(obj, "Shop");
		press(obj, "Gem");
		press(obj, "Submit Event");
		Assert.Equal("Submit Event", screen.message);
		press(obj, "Quit");
		// The first two entries are screens: MainMenu when the screen starts, then Shop from its
		// button. The Gem event follows, carrying Buy and CoinPack1.
		Assert.Equal(new[] { "screen MainMenu", "screen Shop" }, analytics.logged.GetRange(0, 2));
		Assert.Contains(analytics.logged, _l => _l.StartsWith("event Gem") && _l.Contains("Buy") && _l.Contains("CoinPack1"));
	}
}
