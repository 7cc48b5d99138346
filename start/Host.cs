// What Unity did for the game and what its lost scenes and prefabs held: the prefabs the game loads by name, the pop-ups
// it spawns, the objects of each scene it switches to, and the first (splash) scene. Nothing here is game logic.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	static readonly Dictionary<GlobalDefination.PopType, Type> s_popUps = new Dictionary<GlobalDefination.PopType, Type>
	{
		{ GlobalDefination.PopType.POP_CHANGE_LANG, typeof(PopUpChangeLang) },
		{ GlobalDefination.PopType.POP_CONFIRMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_CREDIT, typeof(PopUpCredit) },
		{ GlobalDefination.PopType.POP_ENDGAME, typeof(PopUpEndGame) },
		{ GlobalDefination.PopType.POP_FAIRY, typeof(PopUpFairy) },
		{ GlobalDefination.PopType.POP_FASTPACE_CONFIRMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_FASTPACE_SHOP, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_FREEGOLD, typeof(PopUpFreeGold) },
		{ GlobalDefination.PopType.POP_GPLAY_SETTING, typeof(PopUpGooglePlay) },
		{ GlobalDefination.PopType.POP_HELP, typeof(PopUpHelp) },
		{ GlobalDefination.PopType.POP_HIGHSCORE, typeof(PopUpHighScore) },
		{ GlobalDefination.PopType.POP_INFORMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_MENU_STORE, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_OPTION, typeof(PopUpOption) },
		{ GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_SPARK, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_TUTORIAL_BIG_POP, typeof(PopUpTutorialBigPrompt) },
	};

	// The game as Unity opens it: prefabs and scenes in place, then the splash scene.
	public static void open()
	{
		Resources.Register("Prefab/EffectSystem", Prefabs.Create<EffectSystem>("EffectSystem", false).gameObject);
		foreach (KeyValuePair<GlobalDefination.PopType, Type> pop in s_popUps)
			PoolBoss.RegisterPrefab(Prefabs.Create(pop.Value, pop.Key.ToString(), false).transform);

		SceneManager.RegisterScene(GlobalDefination.Scene.SPLASH_SCREEN.ToString(), () => scene<EvmeVan.SplashScreen>());
		SceneManager.RegisterScene(GlobalDefination.Scene.MAIN_MENU.ToString(), () => scene<MainMenu>());

		// The splash scene: the camera, the objects that stay for the whole run, and the splash itself.
		AudioManager audio = Prefabs.Create<AudioManager>("AudioManager");
		audio.setMusic(Enum.GetValues<Music>(), clips<Music>());
		audio.setSound(Enum.GetValues<Audio>(), clips<Audio>());
		audio.setLoopSound(Enum.GetValues<LoopAudio>(), clips<LoopAudio>());
		GameSystem gameSystem = Prefabs.Create<GameSystem>("GameSystem", false);
		gameSystem.m_versionName = "1.0";
		gameSystem.gameObject.SetActive(true);
		PopUpManager popUps = Prefabs.Create<PopUpManager>("PopUpManager", false);
		popUps.m_mask.AddComponent<MeshRenderer>();
		popUps.m_mask.AddComponent<BoxCollider>();
		popUps.m_mask.transform.localScale = new Vector3(2000f, 2000f, 1f);
		popUps.gameObject.SetActive(true);
		GAAgent ga = Prefabs.Create<GAAgent>("GAAgent", false);
		ga.GAV3 = Prefabs.Create<GoogleAnalyticsV3>("GAv3", false).gameObject;
		ga.gameObject.SetActive(true);
		scene<EvmeVan.SplashScreen>();
	}

	// The sounds are not here: each id gets a silent clip.
	static AudioClip[] clips<T>() where T : struct, Enum
	{
		AudioClip[] list = new AudioClip[Enum.GetValues<T>().Length];
		for (int i = 0; i < list.Length; i++) list[i] = new AudioClip { name = Enum.GetValues<T>()[i].ToString() };
		return list;
	}

	// A scene: its camera (an orthographic view of the 640x960 layout), the sprite sheet and its screen script.
	static T scene<T>() where T : Component
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.orthographicSize = 480f;
		camera.transform.position = new Vector3(0f, 0f, -200f);
		spriteSheet();
		return Prefabs.Create<T>(typeof(T).Name);
	}

	// The sprite sheet lists one animation a frame of each shipped pack.
	static void spriteSheet()
	{
		TileSpriteSheet sheet = Prefabs.Create<TileSpriteSheet>("TileSpriteSheet", false);
		sheet.m_texturePackConfigFile = "tile_pack";
		sheet.m_textureSupremeConfigFile = "supreme_pack";
		sheet.m_textureBoostConfigFile = "boost_pack";
		sheet.m_listTileAnimation = animations("tile_pack");
		sheet.m_listSupremeAnimation = animations("supreme_pack");
		sheet.m_listBoosts = animations("boost_pack");
		sheet.gameObject.SetActive(true);
	}

	static List<tileAnimation> animations(string _pack)
	{
		TextAsset config = Resources.Load(Util.getTextureUsePath() + _pack, typeof(TextAsset)) as TextAsset;
		List<tileAnimation> list = new List<tileAnimation>();
		foreach (DictionaryEntry frame in (IDictionary)((IDictionary)MiniJSON.Json.Deserialize(config.text))["frames"])
			list.Add(new tileAnimation { m_animationName = frame.Key.ToString(), m_animationTextureList = new List<string> { frame.Key.ToString() }, m_framePerSeconds = 10f });
		return list;
	}
}
