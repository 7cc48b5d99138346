/*
 * Builds and serves the queue of tile types that drop onto the board, plus a separate stone queue
 * for fast-pace mode. createNewList picks a configured drop set from the mode, the player's
 * progress and the enabled hive boosts, and adjusts its counts. It then deals the elements into
 * randomly ordered buckets and appends them to m_comingElements. getNextDrops and getNextStoneDrop
 * pop from the front of their queues and refill them once three or fewer entries remain, so
 * callers never refill them directly. The getCreate methods return fixed tile counts for a new
 * board; the fast-pace one also resets and refills both queues first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One entry of a drop set: a CELL_TYPE name and how many of it the set holds. Names are compared
/// as strings and later parsed back with Enum.Parse, so they must match an enum member exactly.
/// </summary>
[Serializable]
public class DropElementType
{
	public string m_elementName;
	public int m_elementCount;
	
	public DropElementType() { }
	
	/// <summary>
	/// Gives a separate object, so count changes made in createNewList leave the serialized
	/// drop-set entries untouched.
	/// </summary>
	public DropElementType clone()
	{
		return new DropElementType()
		{
			m_elementName = m_elementName,
			m_elementCount = m_elementCount
		};
	}
}

public class DropSystem : MonoBehaviour {
	
	#region Setting
	/// <summary>
	/// Selects the fast-pace branch in createNewList and stops Start from building a list itself.
	/// </summary>
	public bool m_isFastPace;
	
	/// <summary>
	/// Configured drop sets. createNewList copies the entries of one of them per set, taking the
	/// first-time variant when m_isFirstTime is set or when Boost_04 is enabled below level 2.
	/// </summary>
	public List<DropElementType> m_firstTimeDrops;
	public List<DropElementType> m_subsequenceTimeDrops;
	public List<DropElementType> m_beforeSupremeFirstDrops;
	public List<DropElementType> m_beforeSupremeSubsequenceDrops;
	public List<DropElementType> m_superEasyFirstDrops;
	public List<DropElementType> m_superEasySubsequenceDrops;
	
	/// <summary>
	/// Source for the separate stone queue filled by insertStoneDropList.
	/// </summary>
	public List<DropElementType> m_fastPaceStoneDrops;
	/// <summary>
	/// Each fast-pace createNewList takes one entry from the front and removes it, so this list
	/// shrinks over a run; an entry with an empty name is consumed without adding anything.
	/// </summary>
	public List<DropElementType> m_fastPaceStaticDrops;
	
	public TextMesh m_setCountTextMesh;
	public TextMesh m_setNameTextMesh;
	/// <summary>
	/// Checked for an existing BUG_DAY_IDLE tile when building a subsequent super easy set.
	/// </summary>
	public BaseBoardSystem m_boardSystem;
	#endregion
	
	#region Varible
	/// <summary>
	/// Names served front-first by getNextDrops. createNewList appends to this list, so leftover
	/// entries stay ahead of a newly built set.
	/// </summary>
	private List<string> m_comingElements = new List<string>();
	/// <summary>
	/// Cleared at the end of every createNewList, so only the first set built after Start,
	/// resetDropList or addFirstTimeDropList uses a first-time variant.
	/// </summary>
	private bool m_isFirstTime = true;
	
	private List<string> m_stoneComingElements = new List<string>();
	#endregion
	
	// Use this for initialization
	void Start ()
	{
		// Nothing is queued here during a tutorial or in fast pace; fast pace fills the queue
		// through getCreateFastPaceTilesData.
		if (!TutorialSystem.hasTutorial && !m_isFastPace)
		{
			// A player with no save game gets a first-time set.
			m_isFirstTime = !PlayerSystem.getInstance().getGameData().HasSaveGame;
			createNewList();
		}
			
		// The set counter is only visible while debug logging is on.
		if (m_setCountTextMesh != null)
			m_setCountTextMesh.GetComponent<Renderer>().enabled = LogUtil.m_isDebugOn;
	}
    /// <summary>
    /// Fixed tile counts for a new normal board, 35 tiles either way: Boost_06 turns one of the 12
    /// ALIEN_01 into an ALIEN_04 (11 + 1).
    /// </summary>
    public arrangementTileData[] getCreateMapTilesData()
    {
        List<arrangementTileData> temp = new List<arrangementTileData>();

		if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_06)){
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_01, _number = 11 });
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_04, _number = 1 });
		}else{
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_01, _number = 12 });
		}
		
		temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_02, _number = 3 });
        temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_03, _number = 1 });
		
		temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.FRUIT_01, _number = 10 });
		temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.FRUIT_02, _number = 2 });
        
		temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.MINE_DAY, _number = 7 });
		
        return temp.ToArray();
    }
	
	/// <summary>
	/// Resets and fills both queues before returning, so this board's drops come from fresh lists.
	/// The total is 36 in every case: early born turns one of 9 FRUIT_01 into an ALIEN_04 (8 + 1),
	/// and the other two flags only choose which type fills each group of 6.
	/// </summary>
	public arrangementTileData[] getCreateFastPaceTilesData()
    {
		m_comingElements = new List<string>();
		m_stoneComingElements = new List<string>();
		
		// Init new drop list.
		createNewList();
		insertStoneDropList();
		
		List<arrangementTileData> temp = new List<arrangementTileData>();
		if (FastPaceBackEnd.Instance.isEarlyBorn){
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_04, _number = 1 });
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.FRUIT_01, _number = 8 });
		}else{
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.FRUIT_01, _number = 9 });
		}
		
		temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.FRUIT_02, _number = 2 });
        temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_01, _number = 11 });
        temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.ALIEN_02, _number = 2 });
		
		if (FastPaceBackEnd.Instance.isPureCrystal){
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.PURE_CRYSTAL, _number = 6 });
		}else{
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.MINE_DAY, _number = 6 });
		}
		
		if (FastPaceBackEnd.Instance.isMysteryStone){
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.MYSTERY_STONE, _number = 6 });
		}else{
			temp.Add(new arrangementTileData() { _type = TileScript.CELL_TYPE.STONE, _number = 6 });
		}
		
        return temp.ToArray();
    }
	
	/// <summary>
	/// Renames STONE entries in place in the first-time, subsequent and fast-pace stone lists, so
	/// sets built afterwards use MYSTERY_STONE; names already queued stay as they are.
	/// </summary>
	public void changeStoneToMysteryStone()
	{
		for (int i = 0; i < m_firstTimeDrops.Count; i++)
		{
			if (m_firstTimeDrops[i].m_elementName == TileScript.CELL_TYPE.STONE.ToString())
				m_firstTimeDrops[i].m_elementName = TileScript.CELL_TYPE.MYSTERY_STONE.ToString();
		}
		for (int i = 0; i < m_subsequenceTimeDrops.Count; i++)
		{
			if (m_subsequenceTimeDrops[i].m_elementName == TileScript.CELL_TYPE.STONE.ToString())
				m_subsequenceTimeDrops[i].m_elementName = TileScript.CELL_TYPE.MYSTERY_STONE.ToString();
		}
		for (int i = 0; i < m_fastPaceStoneDrops.Count; i++)
		{
			if (m_fastPaceStoneDrops[i].m_elementName == TileScript.CELL_TYPE.STONE.ToString())
				m_fastPaceStoneDrops[i].m_elementName = TileScript.CELL_TYPE.MYSTERY_STONE.ToString();
		}
	}
	
	/// <summary>
	/// Same in-place rename as changeStoneToMysteryStone, turning MINE_DAY into PURE_CRYSTAL in the
	/// same three lists.
	/// </summary>
	public void changeMineToPureCrystals()
	{
		for (int i = 0; i < m_firstTimeDrops.Count; i++)
		{
			if (m_firstTimeDrops[i].m_elementName == TileScript.CELL_TYPE.MINE_DAY.ToString())
				m_firstTimeDrops[i].m_elementName = TileScript.CELL_TYPE.PURE_CRYSTAL.ToString();
		}
		for (int i = 0; i < m_subsequenceTimeDrops.Count; i++)
		{
			if (m_subsequenceTimeDrops[i].m_elementName == TileScript.CELL_TYPE.MINE_DAY.ToString())
				m_subsequenceTimeDrops[i].m_elementName = TileScript.CELL_TYPE.PURE_CRYSTAL.ToString();
		}
		for (int i = 0; i < m_fastPaceStoneDrops.Count; i++)
		{
			if (m_fastPaceStoneDrops[i].m_elementName == TileScript.CELL_TYPE.MINE_DAY.ToString())
				m_fastPaceStoneDrops[i].m_elementName = TileScript.CELL_TYPE.PURE_CRYSTAL.ToString();
		}
	}
	
	/// <summary>
	/// Replaces the whole queue with the given names, creating the list if it is null.
	/// </summary>
	public void setDropSequences(string[] _elements)
	{
		if (m_comingElements != null)
			m_comingElements.Clear();
		else
			m_comingElements = new List<string>();
		
		m_comingElements.AddRange(_elements);
	}
	
	/// <summary>
	/// Appends after the current queue, which must already exist.
	/// </summary>
	public void addDropSequences(string[] _elements)
	{
		m_comingElements.AddRange(_elements);
	}
	
	/// <summary>
	/// Pops the front name and parses it into CELL_TYPE; an empty queue or a name that is not an
	/// enum member throws.
	/// </summary>
	public TileScript.CELL_TYPE getNextDrops()
	{
		string _cell_type = m_comingElements[0];
		m_comingElements.RemoveAt(0);
		
		TileScript.CELL_TYPE enumResult = (TileScript.CELL_TYPE)Enum.Parse(typeof(TileScript.CELL_TYPE), _cell_type);
		
		// StartCoroutine runs addNewDropList up to its first yield at once, so the new set is
		// appended before this method returns. Example: a queue of 5 drops to 4 here with no
		// refill; on the next call it drops to 3 and a set is added.
		if (m_comingElements.Count <= 3)
			StartCoroutine(addNewDropList());
		
		return enumResult;
	}
	
	IEnumerator addNewDropList()
	{
		createNewList();
		yield return null;
	}
	
	/// <summary>
	/// Discards the queue, then builds a first-time set.
	/// </summary>
	public void resetDropList()
	{
		m_comingElements = new List<string>();
		m_isFirstTime = true;
		createNewList();
	}
	
	/// <summary>
	/// Keeps the queue and appends a first-time set after it.
	/// </summary>
	public void addFirstTimeDropList()
	{
		m_isFirstTime = true;
		createNewList();
	}

	public void createNewList()
	{
		List<DropElementType> m_dropList = new List<DropElementType>();
		// Fast pace uses the subsequent set while a supreme alien is running and the first-time
		// set otherwise, plus at most one static drop.
		if (m_isFastPace)
		{
			if (FastPaceBackEnd.Instance.isSupremeAlienRunning)
				m_dropList.AddRange(m_subsequenceTimeDrops.ToArray());	
			else
				m_dropList.AddRange(m_firstTimeDrops.ToArray());	
				
			if (m_fastPaceStaticDrops.Count > 0)
			{
				if (m_fastPaceStaticDrops[0].m_elementName != string.Empty)
					m_dropList.Add(m_fastPaceStaticDrops[0]);
				
				m_fastPaceStaticDrops.RemoveAt(0);
			}
		}else{
			string _textToDisplay = string.Empty;
			// Progress tier: fewer than 3 alien species gives the super easy sets. Otherwise the
			// before-supreme sets apply until the batch-one supremes are unlocked, and the normal
			// sets after that.
			if (PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty) < 3)
			{
				_textToDisplay = "Super Easy Set";
				if (m_isFirstTime || (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_04) && (PlayerSystem.getInstance().getGameData().getLvlValue() < 2)))
				{
					m_dropList.AddRange(m_superEasyFirstDrops.ToArray());
				}else{
					m_dropList.AddRange(m_superEasySubsequenceDrops.ToArray());
					// In the subsequent super easy set, a BUG_DAY_IDLE entry is removed while one
					// is already on the board; otherwise its count is cut to 1.
					for (int i = 0; i < m_dropList.Count; i++)
					{
						if (m_dropList[i].m_elementName == TileScript.CELL_TYPE.BUG_DAY_IDLE.ToString())
						{
							if (m_boardSystem.checkHasTile(TileScript.CELL_TYPE.BUG_DAY_IDLE))
							{
								m_dropList.RemoveAt(i);
							}else{
								// m_dropList holds the same objects as the configured lists, so a
								// clone is edited and stored in their place.
								DropElementType curDrop = m_dropList[i].clone();
								curDrop.m_elementCount = 1;
								m_dropList[i] = curDrop;
							}
						}
					}
				}
			}else if (!PlayerSystem.getInstance().getMetaData().isBatchOneSupremeUnlocks)
			{
				_textToDisplay = "Easy Set";
				if (m_isFirstTime || (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_04) && (PlayerSystem.getInstance().getGameData().getLvlValue() < 2)))
				{
					m_dropList.AddRange(m_beforeSupremeFirstDrops.ToArray());
				}else{
					m_dropList.AddRange(m_beforeSupremeSubsequenceDrops.ToArray());				
				}
			}else{
				_textToDisplay = "Normal Set";
				if (m_isFirstTime || (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_04) && (PlayerSystem.getInstance().getGameData().getLvlValue() < 2)))
				{
					m_dropList.AddRange(m_firstTimeDrops.ToArray());
				}else{					
					m_dropList.AddRange(m_subsequenceTimeDrops.ToArray());
				}
			}
			
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_05))
			{
				TileScript.CELL_TYPE targetType = TileScript.CELL_TYPE.BUG_DAY_IDLE;
				// Boost_05 halves each BUG_DAY_IDLE count with integer division, e.g. 5 becomes 2;
				// a count of 1 stays 1.
				for (int i = 0; i < m_dropList.Count; i++)
				{
					if (m_dropList[i].m_elementName == targetType.ToString())
					{
						LogUtil.Log("Half Trouble!");
						DropElementType curDrop = m_dropList[i].clone();
						if (curDrop.m_elementCount > 1)
							curDrop.m_elementCount /= 2;
						
						m_dropList[i] = curDrop;
					}
				}
			}
			
			// Increments and saves the set counter; the new value drives the supreme boost checks
			// below.
			int _curDropCount = PlayerSystem.getInstance().getGameData().getDropSetCount();
			_curDropCount++;
			m_setCountTextMesh.text = _curDropCount.ToString();
			PlayerSystem.getInstance().getGameData().setDropSetCount(_curDropCount);
			
			m_setNameTextMesh.text = _textToDisplay.ToUpper();
			
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_02)){
				HiveBoostInGame _hiveContent = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_02);
				// A supreme boost fires when the set count equals m_intVar1, then every m_intVar2
				// sets after it. With m_intVar1 = 5 and m_intVar2 = 3 it fires on sets 5, 8 and
				// 11; earlier sets never match.
				if (((_curDropCount - _hiveContent.m_intVar1) == 0) ||
					((_curDropCount > _hiveContent.m_intVar1) && ((_curDropCount - _hiveContent.m_intVar1) % _hiveContent.m_intVar2) == 0))
				{
					LogUtil.Log("Supreme_02 - Less Naughty Bot");
					// Takes one BUG_DAY_IDLE off each matching entry.
					TileScript.CELL_TYPE targetType = TileScript.CELL_TYPE.BUG_DAY_IDLE;
					for (int i = 0; i < m_dropList.Count; i++)
					{
						if (m_dropList[i].m_elementName == targetType.ToString())
						{
							DropElementType curDrop = m_dropList[i].clone();
							curDrop.m_elementCount--;
							m_dropList[i] = curDrop;
						}
					}
				}
			}
			
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_10)){
				HiveBoostInGame _hiveContent = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_10);
				if (((_curDropCount - _hiveContent.m_intVar1) == 0) ||
					((_curDropCount > _hiveContent.m_intVar1) && ((_curDropCount - _hiveContent.m_intVar1) % _hiveContent.m_intVar2) == 0))
				{
					LogUtil.Log("Supreme_10 - Magic Fruit Bud");
					// Adds one FRUIT_04 as a new entry.
					DropElementType newDrop = new DropElementType();
					newDrop.m_elementName = TileScript.CELL_TYPE.FRUIT_04.ToString();
					newDrop.m_elementCount = 1;
					m_dropList.Add(newDrop);
				}
			}
			
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_13)){
				HiveBoostInGame _hiveContent = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_13);
				if (((_curDropCount - _hiveContent.m_intVar1) == 0) ||
					((_curDropCount > _hiveContent.m_intVar1) && ((_curDropCount - _hiveContent.m_intVar1) % _hiveContent.m_intVar2) == 0))
				{
					// Adds one to each MINE_DAY entry.
					TileScript.CELL_TYPE targetType = TileScript.CELL_TYPE.MINE_DAY;
					for (int i = 0; i < m_dropList.Count; i++)
					{
						if (m_dropList[i].m_elementName == targetType.ToString())
						{
							LogUtil.Log("Supreme_13 - Additional Crystal");
							DropElementType curDrop = m_dropList[i].clone();
							curDrop.m_elementCount++;
							m_dropList[i] = curDrop;
						}
					}
				}
			}
			
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_17)){
				HiveBoostInGame _hiveContent = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_17);
				if (((_curDropCount - _hiveContent.m_intVar1) == 0) ||
					((_curDropCount > _hiveContent.m_intVar1) && ((_curDropCount - _hiveContent.m_intVar1) % _hiveContent.m_intVar2) == 0))
				{
					LogUtil.Log("Supreme_17 - Alien Cocoon");
					// Adds one ALIEN_06 as a new entry.
					DropElementType newDrop = new DropElementType();
					newDrop.m_elementName = TileScript.CELL_TYPE.ALIEN_06.ToString();
					newDrop.m_elementCount = 1;
					m_dropList.Add(newDrop);
				}
			}
		}
		
		
		// One bucket is made per unit of the largest count. Each type puts its units into distinct
		// random buckets, so no bucket holds a type twice, and the buckets are then appended in
		// random order. Example: A×3, B×2, C×1 gives total 6 and 3 buckets; A lands in all three,
		// B in two, C in one.
		int totalCount = 0;
		int longestLength = getLongestLength(m_dropList, out totalCount);
		
		List<int> m_remainIDList = new List<int>();
		List<List<string>> m_sortingDrop = new List<List<string>>();
		
		for (int i = 0; i < longestLength; i++)
		{
			m_remainIDList.Add(i);
			m_sortingDrop.Add(new List<string>());
		}
		
		// A set where one type exceeds half the total (integer division) is rejected and nothing
		// is queued. Example: A×3, B×1 gives 3 > 4 / 2. m_isFirstTime is still cleared.
		if (longestLength > (totalCount / 2))
		{
			Debug.LogError("There must be at least 1 pair are the same!");
		}else{
			// Get the result of the sequence.
			for (int i = 0; i < m_dropList.Count; i++)
			{
				List<int> tempList = new List<int>();
				tempList.AddRange(m_remainIDList.ToArray());
				
				// tempList never runs out, because no count exceeds longestLength.
				for (int j = 0; j < m_dropList[i].m_elementCount; j++)
				{
					int ranChoose = UnityEngine.Random.Range(0, tempList.Count);
					m_sortingDrop[tempList[ranChoose]].Add(m_dropList[i].m_elementName);
					tempList.RemoveAt(ranChoose);
				}
			}
			
			// Within a bucket, names keep the order of m_dropList; only the order of the buckets
			// is random.
			while (m_remainIDList.Count > 0)
			{
				int ranChoose = UnityEngine.Random.Range(0, m_remainIDList.Count);
				m_comingElements.AddRange(m_sortingDrop[m_remainIDList[ranChoose]].ToArray());
				m_remainIDList.RemoveAt(ranChoose);
			}
		}
		m_isFirstTime = false;
	}
	
	/// <summary>
	/// Sums every count into totalCount and returns the largest single count; both are 0 for an
	/// empty list.
	/// </summary>
	private int getLongestLength(List<DropElementType> _list, out int totalCount)
	{
		totalCount = 0;
		int maxLength = 0;
		foreach(DropElementType elementItem in _list)
		{
			totalCount += elementItem.m_elementCount;
			if (maxLength < elementItem.m_elementCount)
				maxLength = elementItem.m_elementCount;
		}
		return maxLength;
	}
	
	#region Fast Pace Stone
	IEnumerator insertNewStoneList()
	{
		insertStoneDropList();
		yield return null;
	}
	/// <summary>
	/// Deals m_fastPaceStoneDrops into m_stoneComingElements with the same bucket method as
	/// createNewList and appends without clearing. Does nothing when no stone drops are configured.
	/// </summary>
	public void insertStoneDropList()
	{
		if (m_fastPaceStoneDrops.Count <= 0)
			return;
		
		List<DropElementType> m_dropList = new List<DropElementType>();
		m_dropList.AddRange(m_fastPaceStoneDrops.ToArray());
		
		int totalCount = 0;
		int longestLength = getLongestLength(m_dropList, out totalCount);
		List<int> m_remainIDList = new List<int>();
		List<List<string>> m_sortingDrop = new List<List<string>>();
		
		for (int i = 0; i < longestLength; i++)
		{
			m_remainIDList.Add(i);
			m_sortingDrop.Add(new List<string>());
		}
		
		if (longestLength > (totalCount / 2))
		{
			Debug.LogError("There must be at least 1 pair are the same!");
		}else{
			// Get the result of the sequence.
			for (int i = 0; i < m_dropList.Count; i++)
			{
				List<int> tempList = new List<int>();
				tempList.AddRange(m_remainIDList.ToArray());
				
				for (int j = 0; j < m_dropList[i].m_elementCount; j++)
				{
					int ranChoose = UnityEngine.Random.Range(0, tempList.Count);
					m_sortingDrop[tempList[ranChoose]].Add(m_dropList[i].m_elementName);
					tempList.RemoveAt(ranChoose);
				}
			}
			
			while (m_remainIDList.Count > 0)
			{
				int ranChoose = UnityEngine.Random.Range(0, m_remainIDList.Count);
				m_stoneComingElements.AddRange(m_sortingDrop[m_remainIDList[ranChoose]].ToArray());
				m_remainIDList.RemoveAt(ranChoose);
			}
		}
	}
	
	/// <summary>
	/// Same pop, parse and refill-at-three rule as getNextDrops, applied to the stone queue.
	/// </summary>
	public TileScript.CELL_TYPE getNextStoneDrop()
	{
		string _cell_type = m_stoneComingElements[0];
		m_stoneComingElements.RemoveAt(0);
		
		TileScript.CELL_TYPE enumResult = (TileScript.CELL_TYPE)Enum.Parse(typeof(TileScript.CELL_TYPE), _cell_type);
		
		if (m_stoneComingElements.Count <= 3)
			StartCoroutine(insertNewStoneList());
		
		return enumResult;
	}
	#endregion
}
