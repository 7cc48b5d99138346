/*
 * Checks that the splash screens load the saved player data and then move on to the main menu. The
 * constructor resets the game through Game.fresh before each test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	public StartTests() { Game.fresh(); }

	[Fact]
	public void splashLoadsThePlayerDataAndChangesToTheMainMenu()
	{
		Game.toMainMenu();

		Assert.Equal(GlobalDefination.Scene.MAIN_MENU, GameSystem.CurrentScene);
		Assert.True(PlayerSaveSystem.getInstance().m_dataQuery);
	}

	// The older splash screen, kept in the build: it too loads the data and goes on to the main menu.
	[Fact]
	public void theOlderSplashAlsoLoadsTheDataAndGoesToTheMainMenu()
	{
		MainMenuTests.returningPlayer(1);
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 700);
		// Only the 700 gold is saved here. The 50 added afterwards stays in memory, so ending at
		// 700 rather than 750 shows the splash reloaded the saved data.
		PlayerSystem.getInstance().saveAfterShop();
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 50);
		// Cleared so the wait below is met only by a main menu created after the splash.
		MainMenu.m_instance = null;
		// The scene builder supplies a camera and the SplashScreen for LoadScene to create.
		SceneManager.RegisterScene(GlobalDefination.Scene.SPLASH_SCREEN.ToString(), () =>
		{
			new GameObject("Main Camera").AddComponent<Camera>();
			new GameObject("SplashScreen").AddComponent<SplashScreen>();
		});
		SceneManager.LoadScene(GlobalDefination.Scene.SPLASH_SCREEN.ToString());

		Assert.True(EngineLoop.RunUntil(() => MainMenu.m_instance != null, 30f));
		Assert.Equal(700, PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD));
	}
}
