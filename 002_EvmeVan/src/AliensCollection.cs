using UnityEngine;

/*
 * The ALIENS_COLLECTION screen: a tile for each supreme alien (a silhouette until one has been met, then its count),
 * a tap on one shows its detail in PopUpMaxAlien, and the back button goes to the main menu.
 */
public class AliensCollection : MonoBehaviour
{
	protected static bool m_isEndGameHappen = false;

	// m_alienTiles[i] is SUPREME_TYPE.ALIEN_EVOLVE_(i+1)
	public ButtonAlienCollection[] m_alienTiles;
	public PopUpMaxAlien m_maxAlienPop;

	// PopUpEndGame: the collection comes right after a hive game ended
	public static void setEndGameHappen()
	{
		m_isEndGameHappen = true;
	}

	void Start()
	{
		// the end of the hive game stopped the music
		if (m_isEndGameHappen)
		{
			m_isEndGameHappen = false;
			MonoSingleton<AudioManager>.Instance.PlayBGM(true, 0.6f);
		}

		for (int i = 0; i < m_alienTiles.Length; i++)
		{
			SupremeScript.SUPREME_TYPE alienType = getAlienType(i);
			maxAlienEvolutionStruct maxAlien = PlayerSystem.getInstance().getMetaData().getMaxAlienByType(alienType);
			m_alienTiles[i].setUpTile(i, alienType, maxAlien.m_counter, maxAlien.m_name);
			m_alienTiles[i].messagee = gameObject;
			m_alienTiles[i].message = GlobalDefination.ControllerAction.onAlienCollectionClick;
		}
	}

	private SupremeScript.SUPREME_TYPE getAlienType(int _index)
	{
		return (SupremeScript.SUPREME_TYPE)(_index + (int)SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1);
	}

	private void onAlienCollectionClick(int _index)
	{
		SupremeScript.SUPREME_TYPE alienType = getAlienType(_index);
		bool isSilhouette = PlayerSystem.getInstance().getMetaData().getMaxAlienByType(alienType).m_counter <= 0;

		m_maxAlienPop.gameObject.SetActive(true);
		m_maxAlienPop.readyThePop();
		m_maxAlienPop.setAlienDetail(alienType, isSilhouette);
		m_maxAlienPop.openThePop();
	}

	private void onAliensCollectionBack()
	{
		GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
	}
}
