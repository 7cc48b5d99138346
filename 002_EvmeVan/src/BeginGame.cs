using UnityEngine;

/*
 * The screens before a game (BoostMenu for the hive, FastPaceSelection for blitz): the gold they show, the way back
 * to the main menu, the gold shop and the start of the game.
 */
public abstract class BeginGame : MonoBehaviour
{
	public static BeginGame m_instance;

	public TextMesh m_goldTextMesh;

	protected void onRefresh()
	{
		m_goldTextMesh.text = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD).ToString("N0");
	}

	protected virtual void onRefreshFromShop()
	{
		onRefresh();
	}

	protected virtual void onlvlSelectBack()
	{
		GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
	}

	protected abstract void onlvlSelectPlayGame();

	protected virtual void onlvlSelectBuyGold()
	{
		PopUpShop popUpShop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_MENU_STORE, GlobalDefination.PopInsertType.QUEUE) as PopUpShop;
		popUpShop.setShopTabType(GlobalDefination.ShopTabType.GOLD);
		popUpShop.setTheCallback(onRefreshFromShop);
		popUpShop.setOpenPlace(PopUpShop.ShopOpenPlace.HIVE_BOOST);
	}

	protected virtual void calcBoosts()
	{
	}
}
