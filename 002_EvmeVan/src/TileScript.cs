/*
 * Holds a tile's cell type and its single overlay object. Range tests and the m_type + 1 upgrade
 * rely on aliens, bugs and fruits being contiguous in CELL_TYPE, while negative values mark
 * non-board states. setFreezed and setMultiplier share the overlay in m_freezedObj, a copy of a
 * tile prefab showing BUG_FREEZE or a MULTIPLIER sprite, and the multiplier that getTileMultiplier
 * returns comes from the chain length.
 */
using UnityEngine;


public partial class TileScript : MonoBehaviour
{
	/// <summary>
	/// Members are numbered by position from 0, so inserting or moving one shifts every range test
	/// and upgrade in both files.
	/// </summary>
	public enum CELL_TYPE
	{
		BLANK_SLOT = 0,
		ALIEN_01,
		ALIEN_02,
		ALIEN_03,
		ALIEN_04,
		ALIEN_05,
		ALIEN_06,
		ALIEN_07,
		ALIEN_08,

		BUG_DAY_UP,
		BUG_DAY_DOWN,
		BUG_DAY_LEFT,
		BUG_DAY_RIGHT,
		BUG_DAY_IDLE,
		BUG_DAY_FROZE,
		COMBINED_FREEZEDBUG,
		
		BUG_FREEZE,

		FRUIT_01,
		FRUIT_02,
		FRUIT_03,
		FRUIT_04,
		FRUIT_05,
		MINE_DAY,

		POWER_HIGHLIGHT_FRUIT,
		POWER_HIGHLIGHT_FORK,
		INDICATOR_MOVE,

		POWER_HIGHLIGHT_MAGNET,

		ALIEN_EVOLVE_1,
		ALIEN_EVOLVE_2,
		ALIEN_EVOLVE_3,
		ALIEN_EVOLVE_4,
		ALIEN_EVOLVE_5,
		ALIEN_EVOLVE_6,
		ALIEN_EVOLVE_7,
		ALIEN_EVOLVE_8,
		ALIEN_EVOLVE_9,
		ALIEN_EVOLVE_10,
		ALIEN_EVOLVE_11,
		ALIEN_EVOLVE_12,

		STONE,
		MYSTERY_STONE,
		PURE_CRYSTAL,

		MULTIPLIER_1,
		MULTIPLIER_2,
		MULTIPLIER_3,
		MULTIPLIER_4,
		MULTIPLIER_5,
		MULTIPLIER_6,
		MULTIPLIER_7,
		MULTIPLIER_8,

		EMPTY_SLOT = -1,
		COMBINED_MINED = -2,
		COMBINED_CRYSTAL = -3,
	}
	public CELL_TYPE m_type = CELL_TYPE.EMPTY_SLOT;
	public bool isFrozen
	{
		get{ return m_isFreezed; }
	}

	public bool isActiveBug
	{
		// BUG_DAY_FROZE lies just past this range and is excluded.
		get{ return (m_type >= CELL_TYPE.BUG_DAY_UP && m_type <= CELL_TYPE.BUG_DAY_IDLE);}
	}

	public bool isBlankTile
	{
		get{ return m_type == CELL_TYPE.BLANK_SLOT; }
	}

	/// <summary>
	/// DetachChildren unparents effects and any multiplier overlay so they no longer move with this
	/// tile; m_freezedObj still refers to the overlay.
	/// </summary>
	public void setTypeToEmpty()
	{
		m_type = CELL_TYPE.EMPTY_SLOT;
		m_transform.DetachChildren();
	}

	/// <summary>
	/// One overlay slot shared by freeze and multiplier; OnDestroy and resetMultiplier destroy it.
	/// </summary>
	GameObject m_freezedObj;
	bool m_isFreezed;
	Audio m_soundType;

	/// <summary>
	/// Repeating the current state does nothing. Freezing restores the still frame and places a
	/// copy of _prefab 1 unit toward -z, as a sibling with the tile's scale and no collider,
	/// showing BUG_FREEZE with the wobble, so _prefab must be set when freezing.
	/// </summary>
	public void setFreezed(bool isFreezed, GameObject _prefab=null, float _rotation = 0f)
	{
		if (m_isFreezed == isFreezed) {
			return;
		}

		m_isFreezed = isFreezed;
		if (m_isFreezed) 
		{
			stopAnimationIfAny(true);
			
			m_freezedObj=Instantiate(_prefab);
			m_freezedObj.transform.parent=m_transform.parent;
			m_freezedObj.transform.position=m_transform.position + new Vector3(0.0f,0.0f,-1.0f);
			m_freezedObj.transform.localScale=m_transform.localScale;
			m_freezedObj.name+="(freezed)";
			
			Destroy(m_freezedObj.GetComponent<Collider>());

			((TileScript)m_freezedObj.GetComponent(typeof(TileScript))).setupTile(CELL_TYPE.BUG_FREEZE, _rotation, TILE_TYPE.STILL);
			((TileScript)m_freezedObj.GetComponent(typeof(TileScript))).StartAnimateBugFreezePower();
		} 
		else 
		{
			Destroy(m_freezedObj);
			m_freezedObj=null;
		}
		m_isPlayingBigBubble = false;

	}

	/// <summary>
	/// Above 1 an overlay is created as a child, or an existing one from either method is reused
	/// and only given the new sprite; a multiplier of 1 removes it.
	/// </summary>
	public void setMultiplier(int _chainCount, bool _isMysteryStone, GameObject _prefab=null)
	{
		CELL_TYPE type = CELL_TYPE.EMPTY_SLOT;
		m_multiplier = getMulFromChain(_chainCount, _isMysteryStone, out type);

		if (m_multiplier > 1) {
			if (m_freezedObj == null) {
				m_freezedObj = Instantiate (_prefab);
				m_freezedObj.transform.localScale = m_transform.localScale;
				m_freezedObj.transform.parent = m_transform;
				m_freezedObj.transform.position = m_transform.position + new Vector3 (0.0f, 0.0f, -1.0f);
				m_freezedObj.name += "(freezed)";
				
				Destroy (m_freezedObj.GetComponent<Collider> ());
			}
			((TileScript)m_freezedObj.GetComponent(typeof(TileScript))).setupTile (type, 0.0f, TILE_TYPE.STILL);
		} 
		else 
		{
			if (m_freezedObj != null) {
				Destroy (m_freezedObj);
				m_freezedObj = null;
			}
		}
	}

	/// <summary>
	/// Mystery stones earn more: chain 5 gives 3 with MULTIPLIER_2, or 6 with MULTIPLIER_5 for a
	/// mystery stone. Chains 1–3 give 1, and any other value, 0 and negatives included, takes
	/// default: 6, or 12 for a mystery stone.
	/// </summary>
	protected int getMulFromChain(int _chainCount, bool _isMysteryStone, out CELL_TYPE _type)
	{
		if (_isMysteryStone) {
			switch (_chainCount) {
			    case 1:
			    case 2:
			    case 3:
					_type = CELL_TYPE.MULTIPLIER_1;
					return 1;
			    case 4:
				    _type = CELL_TYPE.MULTIPLIER_3;
					return 4;
			    case 5:
					_type = CELL_TYPE.MULTIPLIER_5;
					return 6;
			    case 6:
					_type = CELL_TYPE.MULTIPLIER_6;
					return 8;
			    case 7:
					_type = CELL_TYPE.MULTIPLIER_7;
					return 10;
				default:
					_type = CELL_TYPE.MULTIPLIER_8;
					return 12;
			}
		} 
		else 
		{
			switch (_chainCount) 
			{
				case 1:
				case 2:
				case 3:
					_type = CELL_TYPE.MULTIPLIER_1;
					return 1;
				case 4:
					_type = CELL_TYPE.MULTIPLIER_1;
					return 2;
				case 5:
					_type = CELL_TYPE.MULTIPLIER_2;
					return 3;
				case 6:
					_type = CELL_TYPE.MULTIPLIER_3;
					return 4;
				case 7:
					_type = CELL_TYPE.MULTIPLIER_4;
					return 5;
				default:
					_type = CELL_TYPE.MULTIPLIER_5;
					return 6;
			}
		}
	}

	public int getTileMultiplier()
	{
		return m_multiplier;
	}
		

	/// <summary>
	/// m_multiplier goes back to 1 only when an overlay exists.
	/// </summary>
	public void resetMultiplier()
	{
		if (m_freezedObj != null) {
			Destroy(m_freezedObj);
			m_freezedObj=null;
			m_multiplier = 1;
		}	
	}

	/// <summary>
	/// Renderer.material gives this renderer its own material copy, so alpha changes only this
	/// tile, unlike the sharedMaterial texture set in Start.
	/// </summary>
	public void setAlpha(float rate)
	{
		var col=gameObject.GetComponent<Renderer>().material.color;
		col.a = rate;
		gameObject.GetComponent<Renderer>().material.color = col;
	}


	public void setPlaySound(Audio _type)
	{
		m_soundType=_type;
	}

	protected int m_multiplier = 1;
	/// <summary>
	/// Plays the sound chosen through setPlaySound unless it is Audio.NONE.
	/// </summary>
	void playSound()
	{
		if (m_soundType != Audio.NONE) 
		{
			AudioManager.Instance.PlaySoundEffect (m_soundType);
		}
	}

	public void removeCollider()
	{
		if (gameObject.GetComponent<Collider> () != null) {
			Destroy (gameObject.GetComponent<Collider> ());
		}
	}

	public bool isAlienType()
	{
		return m_type >= CELL_TYPE.ALIEN_01 && m_type <= CELL_TYPE.ALIEN_08;
	}

	/// <summary>
	/// Static forms of the range tests, for types not held by a tile.
	/// </summary>
	public static bool checkIsAlienType(CELL_TYPE _type)
	{
		return _type >= CELL_TYPE.ALIEN_01 && _type <= CELL_TYPE.ALIEN_08;
	}

	public static bool checkIsPlantType(CELL_TYPE _type)
	{
		return _type >= CELL_TYPE.FRUIT_01 && _type <= CELL_TYPE.FRUIT_05;
	}
}
