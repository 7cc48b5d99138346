using UnityEngine;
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
}
