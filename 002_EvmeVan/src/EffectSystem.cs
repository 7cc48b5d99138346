/*
 * Spawns visual effects from prefabs assigned on one persistent instance, which is built from the
 * "Prefab/EffectSystem" resource. Every static helper first checks the shared m_instance and
 * returns null or does nothing until getInstance has created it, so getInstance must run before
 * effects can appear. Each spawner takes an object from the CFX_SpawnSystem pool, renames it,
 * places it and, in most cases, parents it under the instance so it lives in the same
 * DontDestroyOnLoad hierarchy. Screen-position variants force z to 45, grid variants convert tile
 * coordinates through Util.getTilePosAt, and the fast-pace trail effects are also moved to a
 * target with iTween.
 */
using UnityEngine;
using System.Collections;

public class EffectSystem : MonoBehaviour {

	/// <summary>
	/// Set only by getInstance; the static helpers read it and quietly skip their work while it is
	/// still null.
	/// </summary>
	protected static EffectSystem m_instance;
	/// <summary>
	/// The four combine prefabs are chosen by cell type in getUpgradeTileCombinedPrefab.
	/// </summary>
	public GameObject m_combineEffPrefabPlant;
	public GameObject m_combineEffPrefabMine;
	public GameObject m_combineEffPrefabAlien;
	public GameObject m_combineEffPrefabBug;

	public GameObject m_powerUpEffPrefabFertilizer;
	public GameObject m_powerUpEffPrefabConverter;
	public GameObject m_powerUpEffPrefabBotsKiller;
	public GameObject m_powerUpEffPrefabBlaster;
	public GameObject m_powerUpEffPrefabFruit;
	public GameObject m_fastPacePowerUpEffPrefabFruit;

	public GameObject m_fastPacePrefabEnergyTail;
	public GameObject m_fastPacePrefabBreakStone;
	public GameObject m_fastPacePrefabGold;
	public GameObject m_fastPacePrefabScore;

	public GameObject m_collectItemPrefab;
	public GameObject m_warpEnablePrefab;
	public GameObject m_warpEnableXPrefab;

	public GameObject m_endGamePrefab;
	public GameObject m_maxAlienHenShinPrefab;
	public GameObject m_maxAlienFlyTailPrefab;
	public GameObject m_fastPaceLevelUp;
	public ComboEffects m_comboEffects;
	/// <summary>
	/// Hint overlay whose text is set and which is hidden by init; showViewMyHiveEffects and
	/// hideViewMyHiveEffects toggle it.
	/// </summary>
	public FadeInOutObjectWithText m_showTouchAnyway;

	/// <summary>
	/// Runs once, right after getInstance instantiates the prefab, so the overlay starts hidden
	/// with its string already set.
	/// </summary>
	private void init()
	{
		m_showTouchAnyway.setTextStr(StringTable.getString(315));
		m_showTouchAnyway.gameObject.SetActive(false);
    }

	/// <summary>
	/// Lazily creates the singleton on first call and returns the same instance afterwards;
	/// DontDestroyOnLoad keeps it and all effects parented to it across scene loads.
	/// </summary>
	public static EffectSystem getInstance()
	{
		if (m_instance == null)
		{
            GameObject objPrefab = Resources.Load("Prefab/EffectSystem") as GameObject;
            GameObject obj = GameObject.Instantiate(objPrefab);
			obj.name = "EffectSystem";
			DontDestroyOnLoad(obj);

			// m_instance is assigned before init runs, so init and any static call made during it
			// see a ready instance.
			m_instance = obj.GetComponent<EffectSystem>();
			m_instance.init();
			
			return m_instance;
		}
		
		return m_instance;
	}

	public static bool isInstanceReady()
	{
		return (m_instance != null);
	}

	public static void addEndGameEffects()
	{
		if (m_instance == null)
		{
			return;
		}

		m_instance.addEndGameSparklesEffects();
	}

	public static void setComboEffects(int _combo)
	{
		if (m_instance == null)
		{
			return;
		}
		
		// The count is set before the animation starts so the combo display shows the new value
		// from the first frame.
		m_instance.m_comboEffects.setComboCount(_combo);
		m_instance.m_comboEffects.startAnimate();
	}

	public static void showViewMyHiveEffects()
	{
		if (m_instance == null)
		{
			return;
		}

		// The overlay is activated first so the fade animation has an active object to run on.
		m_instance.m_showTouchAnyway.gameObject.SetActive(true);
		m_instance.m_showTouchAnyway.startAnimate(null, null, 0.8f, 1f, 0.5f, false);
	}

	public static void hideViewMyHiveEffects()
	{
		if (m_instance == null)
		{
			return;
		}

		// Only an active overlay is stopped and reset, so calling this while it is hidden, or
		// calling it twice, has no effect.
		if (m_instance.m_showTouchAnyway.gameObject.activeInHierarchy)
		{
			iTween.Stop(m_instance.m_showTouchAnyway.gameObject);
			m_instance.m_showTouchAnyway.reset();
		}
	}

	public static GameObject addCollectItemEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}

		// Objects come from a pool and may be reused, so name, position and parent are assigned
		// again on every call.
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_collectItemPrefab, true);
		obj.name = "collectEff";
		// Only x and y of the given point are kept; z is forced to 45 so every effect shares one
		// depth.
		obj.transform.position = new Vector3(_position.x, _position.y, 45);
		// Parenting under the persistent instance keeps the effect alive across scene changes
		// together with the system.
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	public static GameObject addMaxAlienEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_maxAlienHenShinPrefab, true);
		obj.name = "henshinEff";
		obj.transform.position = new Vector3(_position.x, _position.y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	public static GameObject addMaxAlienFlyEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
				
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_maxAlienFlyTailPrefab, true);
		obj.name = "flyEff";
		obj.transform.position = new Vector3(_position.x, _position.y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	public static GameObject addFastPaceEnergyEffect(Vector3 _startPos, Vector3 _endPos)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPacePrefabEnergyTail, true);
		obj.name = "fpEnergyEff";
		obj.transform.position = new Vector3(_startPos.x, _startPos.y, 45);
		obj.transform.parent = m_instance.transform;

		// Vector3 is a value type, so setting z here changes only the local copy and not the
		// caller's vector.
		_endPos.z = 45;
		Hashtable hash = new Hashtable();
		hash.Add("position", _endPos);
		hash.Add("time", 1f);
		// The move runs over one second while the object is returned at once, so callers get it at
		// the start position.
		iTween.MoveTo(obj, hash);
		return obj;
	}
	
	public static GameObject addFastPaceScoreEffect(Vector3 _startPos, Vector3 _endPos)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPacePrefabScore, true);
		obj.name = "fpScoreEff";
		obj.transform.position = new Vector3(_startPos.x, _startPos.y, 45);
		obj.transform.parent = m_instance.transform;

		_endPos.z = 45;
		Hashtable hash = new Hashtable();
		hash.Add("position", _endPos);
		hash.Add("time", 1f);
		iTween.MoveTo(obj, hash);
		return obj;
	}

	public static GameObject addFastPaceGoldEffect(Vector3 _startPos, Vector3 _endPos)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPacePrefabGold, true);
		obj.name = "fpGoldEff";
		obj.transform.position = new Vector3(_startPos.x, _startPos.y, 45);
		obj.transform.parent = m_instance.transform;
		
		_endPos.z = 45;
		Hashtable hash = new Hashtable();
		hash.Add("position", _endPos);
		// The gold trail travels in 0.6 seconds, faster than the one-second energy and score
		// trails.
		hash.Add("time", 0.6f);
		iTween.MoveTo(obj, hash);
		return obj;
	}

	public static GameObject addWarpEnableEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_warpEnablePrefab, true);
		obj.name = "WarpEnableEff";
		obj.transform.position = new Vector3(_position.x, _position.y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	public static GameObject addWarpEnableXEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_warpEnableXPrefab, true);
		obj.name = "WarpEnableXEff";
		obj.transform.position = new Vector3(_position.x, _position.y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addFertilizerPowerUpEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_powerUpEffPrefabFertilizer, true);
		obj.name = "fertEff";
		// Grid coordinates are turned into a world position whose depth is 45, for example tile
		// (2, 3) becomes the world point of that tile at z 45.
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addMagicFruitPowerUpEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_powerUpEffPrefabFruit, true);
		obj.name = "fruitEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		return obj;
	}

	public static GameObject addFastPaceMagicFruitPowerUpEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPacePowerUpEffPrefabFruit, true);
		obj.name = "magicEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		return obj;
	}
	
	public static GameObject addConverterPowerUpEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_powerUpEffPrefabConverter, true);
		obj.name = "convertEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addBlasterEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_powerUpEffPrefabBlaster, true);
		obj.name = "blasterEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	public static GameObject addFPBreakStoneEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPacePrefabBreakStone, true);
		obj.name = "fpBreakStoneEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addBotsKillerEffect(int x, int y)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_powerUpEffPrefabBotsKiller, true);
		obj.name = "botsKillEff";
		obj.transform.position = Util.getTilePosAt(x, y, 45);
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addCombineEffect(TileScript.CELL_TYPE _type, Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.getUpgradeTileCombinedPrefab(_type), true);
		obj.name = "combineEff";
		// Unlike the other effects, the caller's depth is kept and lowered by one; a tile at z 10
		// gets its effect at z 9.
		_position.z--;
		obj.transform.position = _position;
		obj.transform.parent = m_instance.transform;
		return obj;
	}
	
	public static GameObject addFastPaceLevelUpEffect(Vector3 _position)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_instance.m_fastPaceLevelUp, true);
		obj.name = "lvlUpEff";
		// The given x and y are kept, and depth is set to the shared value of 45.
		_position.z = 45;
		obj.transform.position = _position;
		obj.transform.parent = m_instance.transform;
		return obj;
	}

	/// <summary>
	/// Only named and parented; its placement comes from the pooled object itself.
	/// </summary>
	protected void addEndGameSparklesEffects()
	{
		GameObject obj = CFX_SpawnSystem.GetNextObject(m_endGamePrefab, true);
		obj.name = "endGameSparklesEff";
		obj.transform.parent = m_instance.transform;
	}

	/// <summary>
	/// Maps a cell type to its combine prefab using enum ranges, so the checks depend on the
	/// declaration order of TileScript.CELL_TYPE; any value from ALIEN_01 to ALIEN_08 inclusive
	/// gives the alien prefab.
	/// </summary>
	protected GameObject getUpgradeTileCombinedPrefab(TileScript.CELL_TYPE _type)
	{
		if (_type >= TileScript.CELL_TYPE.ALIEN_01 && _type <= TileScript.CELL_TYPE.ALIEN_08)
		{
			return m_combineEffPrefabAlien;
		}
		else if ((_type >= TileScript.CELL_TYPE.BUG_DAY_UP && _type <= TileScript.CELL_TYPE.BUG_DAY_FROZE) || 
		          _type == TileScript.CELL_TYPE.COMBINED_FREEZEDBUG)
		{
			return m_combineEffPrefabBug;
		}
		else if (_type >= TileScript.CELL_TYPE.FRUIT_01 && _type <= TileScript.CELL_TYPE.FRUIT_05)
		{
			return m_combineEffPrefabPlant;
		}
		else if (_type == TileScript.CELL_TYPE.MINE_DAY || 
		         _type == TileScript.CELL_TYPE.COMBINED_MINED)
		{
			return m_combineEffPrefabMine;
		}
		else
		{
			// Any type outside the listed ranges falls back to the alien prefab, so a non-null
			// prefab is still returned.
			return m_combineEffPrefabAlien;
		}
	}
}
