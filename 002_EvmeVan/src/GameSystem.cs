using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/*
 * The game's hub over every scene: the scene flow behind the PopUpManager mask, the reward pop-in, the ads
 * (GoogleAdsAgent, and AdDuplexAgent for the banner on the Windows players), the screen-shot share and a few flags.
 */
public class GameSystem : MonoBehaviour
{
	// the names the ads settings give the banner and the interstitials
	private const string BANNER_NAME = "Banner";
	private const string INTERSTITIAL_HIVE = "HiveMode";
	private const string INTERSTITIAL_FASTPACE = "BlitzMode";
	private const string ADDUPLEX_APP_ID = "YOUR_ADDUPLEX_APP_ID";
	private const int SHARE_GOLD = 200;

	protected static GameSystem m_instance;
	protected static bool m_isBannerInit = false;

	public PopInPop m_popInPop;
	public string m_versionName;
	[HideInInspector]
	public bool m_showMoreGames;

	public static bool m_isWatchingVideo = false;
	public static bool m_isStartUpAdsShown = false;
	public static bool m_isNotificationSettable = false;

	protected GlobalDefination.Scene m_nextScene;
	protected float m_fadeInTime;
	protected float m_fadeOutTime;
	protected bool m_isSwitching;

	// the scene the game is in; GAME_OTW_MAIN until the first change (the start, on its way to the main menu)
	public static GlobalDefination.Scene CurrentScene { get; private set; } = GlobalDefination.Scene.GAME_OTW_MAIN;

	public static bool isChangingScene { get; private set; }

	// the hive HUD while IN_GAME (UiPanel sets it), else null
	public static UiPanel InGamePanel { get; set; }

	// the vertical camera shift for the device's aspect ratio: none, the screens keep their 640x960 layout
	public static float CameraYMovement
	{
		get { return 0f; }
	}

	/// <summary>
	/// Instantiating the prefab runs its GameSystem's Awake, and that Awake sets m_instance. The
	/// return relies on it, so it is null if the prefab holds no GameSystem.
	/// </summary>
	public static GameSystem getInstance()
	{
		if (m_instance == null)
		{
			GameObject objPrefab = Resources.Load("Prefab/GameSystem") as GameObject;
			GameObject obj = GameObject.Instantiate(objPrefab);
			obj.name = "GameSystem";
		}

		return m_instance;
	}

	// The splash scene holds the hub first of all: it makes the player's systems ready before any other script asks for them.
	void Awake()
	{
		// A second hub, for example from the splash scene loading again, does nothing and leaves
		// the first hub in charge.
		if (m_instance != null)
			return;
		m_instance = this;
		DontDestroyOnLoad(gameObject);
		init();
		PlayerSystem.getInstance();
	}

	// The Android back key: an open pop-up takes it first; else the main menu (which quits the game when it has nothing
	// to go back from) or the fast-pace board. The other scenes have no use for it.
	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
			return;

		// A pop-up closes first, so Back never leaves a scene while a pop-up is up.
		if (MonoSingleton<PopUpManager>.Instance.hasPopStack())
		{
			MonoSingleton<PopUpManager>.Instance.closeFirstPopUp();
		}
		else if (CurrentScene == GlobalDefination.Scene.MAIN_MENU && MainMenu.m_instance != null)
		{
			if (!MainMenu.m_instance.onMainMenuClickBack())
				Application.Quit();
		}
		else if (CurrentScene == GlobalDefination.Scene.FASTPACE_MODE)
		{
			FastPaceBoard board = FindObjectOfType(typeof(FastPaceBoard)) as FastPaceBoard;
			if (board != null)
				board.SendMessage("onBackAndroidClick");
		}
	}

	public static bool isInstanceReady()
	{
		return (m_instance != null);
	}

	private void init()
	{
		m_showMoreGames = false;
		m_isSwitching = false;
		m_popInPop.gameObject.SetActive(false);
	}

	//********** scene flow **********//
	// Fades the mask in, loads the scene and fades out; while pop-ups are open it waits for the last to close
	// (PopUpManager.checkNextPop calls startSwitchScene then).
	public static void changeScene(GlobalDefination.Scene _scene, float _fadeIn, float _fadeOut)
	{
		GameSystem gameSystem = getInstance();
		gameSystem.m_nextScene = _scene;
		gameSystem.m_fadeInTime = _fadeIn;
		gameSystem.m_fadeOutTime = _fadeOut;
		// This is set before the possible wait, so it stays true for as long as open pop-ups hold
		// the switch back.
		isChangingScene = true;

		if (!MonoSingleton<PopUpManager>.Instance.hasPopStack())
		{
			gameSystem.startSwitchScene();
		}
	}

	public void startSwitchScene()
	{
		// A second call during the fade starts no second mask. The scene loaded is whatever
		// m_nextScene holds when the mask is in, so a later changeScene wins.
		if (m_isSwitching)
			return;

		m_isSwitching = true;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(onSceneMaskFadeIn, m_fadeInTime);
	}

	private void onSceneMaskFadeIn()
	{
		// The enum member name is the scene name, so renaming a Scene member needs the scene
		// renamed too. LoadScene finishes in the next frame, so CurrentScene already names the new
		// scene when its scripts wake.
		SceneManager.LoadScene(m_nextScene.ToString());
		CurrentScene = m_nextScene;
		MonoSingleton<PopUpManager>.Instance.resetLoading();
		GAAgent.Instance.setScreenName(m_nextScene.ToString());
		MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(m_fadeOutTime);

		// Both flags clear here, while the fade-out is still running.
		m_isSwitching = false;
		isChangingScene = false;
	}

	public static void inGameRestartClick(PopUpBase.onConfirm _callback)
	{
		PopUpConfirmation pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
		pop.setTextMessage(StringTable.getString(138).ToUpper());
		pop.setTheCallback(_callback);
	}

	//********** others **********//
	public bool checkInternetConnection(bool _showMsg)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
			return true;

		if (_showMsg)
		{
			PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(322), StringTable.getString(StringTableKey.OK), null, true);
		}
		return false;
	}

	// The golden alien's reward: true = gold, false = sparks (FP_EXENTRY); the amounts of the video rewards.
	public bool randomGoldenFairyReward(out int _amount)
	{
		// Random.Range with ints excludes the top, so this is 0 or 1: even odds.
		if (Random.Range(0, 2) == 0)
		{
			// The gold amount is 100 to 500, both ends included.
			_amount = Random.Range(100, 501);
			return true;
		}

		_amount = 1;
		return false;
	}

	//********** advertisement **********//
	// no ads once a service is owned
	private static bool isAdsFree()
	{
		return PlayerSystem.getInstance().isServiceOn(ShopId.ITEM_ENERGYAMP)
			|| PlayerSystem.getInstance().isServiceOn(ShopId.ITEM_GOLDBOOST)
			|| PlayerSystem.getInstance().isServiceOn(ShopId.ITEM_MAGNET);
	}

	// runs inside PlayerSystem.init, before the player's data exist: no ad-free check here
	public static void initAdvertisement()
	{
		GoogleAdsAgent.createInstanceIfNeed();
		GoogleAdsAgent.Instance.initChartboost();
		GoogleAdsAgent.Instance.initInterstitials();
		GoogleAdsAgent.Instance.initVideoAds();
	}

	public static void initBanner()
	{
		if (isAdsFree())
			return;

		// The banners are built once per run, since the flag is static. Later calls only show them
		// again.
		if (!m_isBannerInit)
		{
			GoogleAdsAgent.Instance.initBanner();
			AdDuplexAgent.Instance.initBanner(ADDUPLEX_APP_ID);
			m_isBannerInit = true;
		}
		GoogleAdsAgent.Instance.showBanner(BANNER_NAME);
		AdDuplexAgent.Instance.showBanner();
	}

	public static void startAdvertisementInterstitialPeriod(bool _isFastPace)
	{
		if (isAdsFree())
			return;

		GoogleAdsAgent.Instance.showInterstitials(_isFastPace ? INTERSTITIAL_FASTPACE : INTERSTITIAL_HIVE);
	}

	public static void stopAdvertisement()
	{
		// This runs only for an ad-free player. It removes the banners; interstitials are not
		// touched here.
		if (!isAdsFree())
			return;

		GoogleAdsAgent.Instance.deleteAllBanner();
		AdDuplexAgent.Instance.deleteBanner();
	}

	public static void showMoreGames()
	{
		getInstance().m_showMoreGames = true;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(getInstance().onMoreGamesMaskFadeIn, 0.2f, 0.5f, StringTable.getString(StringTableKey.SUPREME_ORGANIZATION_WORKING));
	}

	private void onMoreGamesMaskFadeIn()
	{
		// If no page opens, the close runs at once, so the mask still fades out and the flag
		// clears.
		if (!GoogleAdsAgent.Instance.showMoreApps(onMoreGamesClosed))
		{
			onMoreGamesClosed();
		}
	}

	private void onMoreGamesClosed()
	{
		m_showMoreGames = false;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.3f);
	}

	//********** screen shot share **********//
	// PopUpEndGame hides itself, then the screen goes to Facebook as a PNG; the pop comes back when the post is done.
	public static void readyToTakeScreenShot()
	{
		getInstance().StartCoroutine(getInstance().takeScreenShot());
	}

	private IEnumerator takeScreenShot()
	{
		// The 0.3 s leaves time for PopUpEndGame to hide. ReadPixels must run at the end of the
		// frame to see the rendered screen.
		yield return new WaitForSeconds(0.3f);
		yield return new WaitForEndOfFrame();

		Texture2D screenTex = new Texture2D(Screen.width, Screen.height);
		screenTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTex.Apply();
		byte[] png = screenTex.EncodeToPNG();
		// Textures are not garbage-collected, so the copy is destroyed once the PNG bytes exist.
		Destroy(screenTex);

		FacebookActionManager.getInstance().postPicture(onPostPictureDone, png, string.Empty);
	}

	private void onPostPictureDone(bool _success, string _error)
	{
		// The hidden end-game pop comes back before any dialog, whatever the result.
		MonoSingleton<PopUpManager>.Instance.checkNextPop();

		if (_success)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
			// The gold is added, then saved straight away, so a quit after the post keeps the
			// reward.
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, SHARE_GOLD);
			PlayerSystem.getInstance().saveAfterShop();
			PluginAgent.Instance.callDialogBox(string.Empty, string.Format(StringTable.getString(54), SHARE_GOLD), StringTable.getString(StringTableKey.OK), null, true);
		}
		else
		{
			PluginAgent.Instance.callDialogBox(StringTable.getString(47), StringTable.getString(128), StringTable.getString(StringTableKey.OK), null, true);
		}
	}
}
