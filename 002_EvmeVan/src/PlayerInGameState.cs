/*
 * init reads the saved string. It accepts it only when it has three parts, a numeric version and a
 * matching md5 of the data part. processGameString then refills every field from the 15
 * ';'-separated values. Any failure starts a new game and saves it at once. Save writes the same
 * 15 values in the same order, so processGameString and getGameString must change together.
 * Next-level experience and hive-boost values are not saved: they are recomputed from the level,
 * and rebuilt by resetHiveBoostsVars.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The hive game in progress, so it resumes where it was left: tiles, score, level and experience, energy,
/// hive boosts, drop sets, wormhole and shock wave, second chance and counts.
/// Saved as "version|data|md5" under CurrentPlayer+"_hSP".
/// </summary>
public class PlayerInGameState
{
	/// <summary>
	/// Energy at the start of a game; the booster adds START_ENERGY_BOOSTER, giving 150.
	/// </summary>
	public const int START_ENERGY = 100;
	public const int START_ENERGY_BOOSTER = 50;
	/// <summary>
	/// Energy per level reached; the booster adds LEVELUP_ENERGY_BOOSTER, giving 45 a level.
	/// </summary>
	public const int LEVELUP_ENERGY = 30;
	public const int LEVELUP_ENERGY_BOOSTER = 15;
	public const int SECOND_CHANCE_ENERGY = 50;

	/// <summary>
	/// Read from the save's first part; newGame sets it to 1, and nothing else checks it.
	/// </summary>
	protected int m_version;

	/// <summary>
	/// True only once tiles exist. It decides whether getGameString writes the tiles at all.
	/// </summary>
	protected bool m_hasSaveGame;
	protected TileScript.CELL_TYPE[] m_tiles;

	protected uint m_score;
	protected int m_level;
	protected int m_exp;
	/// <summary>
	/// Derived from m_level by calculateNextLevelExp and never saved.
	/// </summary>
	protected int m_nextLevelExp;
	protected int m_energy;
	protected int m_energyUsed;

	protected HiveBoostId[] m_hiveBoosts;
	/// <summary>
	/// Index-parallel to m_hiveBoosts; setHiveBoosts resizes both together.
	/// </summary>
	protected HiveBoostInGame[] m_hiveBoostVars;

	protected int m_dropSetCount;

	protected int m_warpPower;
	protected int m_warpUseCount;
	protected bool m_isWarpActive;
	protected bool m_isShockWave;

	protected bool m_is2ndChanceGiven;

	protected int m_powerItemUseCount;
	protected int m_comboCount;

	public PlayerInGameState()
	{
	}

	public void init()
	{
		string gameString = PlayerSaveSystem.getInstance().getStringData(PlayerSystem.CurrentPlayer + "_hSP", string.Empty);

		LogUtil.Log("Load Game Data: " + gameString);

		bool bUseDefault = true;
		if (gameString != string.Empty)
		{
			string[] gameStr = gameString.Split('|');
			// All three parts must be present, the version must parse and the md5 must match the
			// data part. Any other save, such as one with a missing hash, falls back to a new
			// game.
			if (gameStr.Length == 3 && int.TryParse(gameStr[0], out m_version) && Util.verifyMd5Hash(gameStr[1], gameStr[2]))
			{
				bUseDefault = !processGameString(gameStr[1]);
			}
		}

		if (bUseDefault)
		{
			newGame();
			// The fresh state is written back, so the next load finds a valid save.
			Save();
		}
	}

	/// <summary>
	/// a fresh hive game; there is no saved game until its tiles are set
	/// </summary>
	public void newGame()
	{
		m_version = 1;
		m_hasSaveGame = false;
		// The tiles array is always BOARD_SIZE squared (36 entries), all at CELL_TYPE value 0.
		m_tiles = new TileScript.CELL_TYPE[GlobalDefination.BOARD_SIZE * GlobalDefination.BOARD_SIZE];

		m_score = 0;
		m_level = 1;
		m_exp = 0;
		calculateNextLevelExp();
		m_energy = START_ENERGY;
		if (PlayerSystem.getInstance().getSetting().isEnergyBoosterOn())
		{
			m_energy += START_ENERGY_BOOSTER;
		}
		m_energyUsed = 0;

		m_hiveBoosts = new HiveBoostId[0];
		m_hiveBoostVars = new HiveBoostInGame[0];

		m_dropSetCount = 0;
		m_warpPower = 0;
		m_warpUseCount = 0;
		m_isWarpActive = false;
		m_isShockWave = false;
		m_is2ndChanceGiven = false;
		m_powerItemUseCount = 0;
		m_comboCount = 0;
	}

	/// <summary>
	/// the game is over or dropped: nothing left to resume
	/// </summary>
	public void clearSaveData()
	{
		m_hasSaveGame = false;
		PlayerSaveSystem.getInstance().deleteKey(PlayerSystem.CurrentPlayer + "_hSP");
	}

	public bool HasSaveGame
	{
		get { return m_hasSaveGame; }
	}

	protected bool processGameString(string _input)
	{
		try
		{
			// Resets every field and sizes the tiles array first, so parsing only overwrites what
			// the save holds.
			newGame();

			string[] data = _input.Split(';');

			// An empty tile field means no saved board, and m_hasSaveGame stays false.
			if (data[0] != string.Empty)
			{
				string[] tileStr = data[0].Split(',');
				// Exactly 36 values are read. Fewer throws, which the catch turns into a failed
				// load; extra values are ignored.
				for (int i = 0; i < m_tiles.Length; i++)
				{
					m_tiles[i] = (TileScript.CELL_TYPE)int.Parse(tileStr[i]);
				}
				m_hasSaveGame = true;
			}

			m_score = uint.Parse(data[1]);
			m_level = int.Parse(data[2]);
			m_exp = int.Parse(data[3]);
			calculateNextLevelExp();
			m_energy = int.Parse(data[4]);
			m_energyUsed = int.Parse(data[5]);

			List<HiveBoostId> boostList = new List<HiveBoostId>();
			if (data[6] != string.Empty)
			{
				foreach (string boostStr in data[6].Split(','))
				{
					boostList.Add((HiveBoostId)Enum.Parse(typeof(HiveBoostId), boostStr));
				}
			}
			// Boost values start zeroed here; they are rebuilt later by resetHiveBoostsVars, not
			// loaded.
			setHiveBoosts(boostList.ToArray());

			m_dropSetCount = int.Parse(data[7]);
			m_warpPower = int.Parse(data[8]);
			m_warpUseCount = int.Parse(data[9]);
			// Only "1" counts as true; any other text reads as false.
			m_isWarpActive = data[10] == "1";
			m_isShockWave = data[11] == "1";
			m_is2ndChanceGiven = data[12] == "1";
			m_powerItemUseCount = int.Parse(data[13]);
			m_comboCount = int.Parse(data[14]);

			return true;
		}
		catch (Exception e)
		{
			Debug.Log("" + e.ToString());

			return false;
		}
	}

	public void Save()
	{
		string gameDataStr = getGameString();

		string gameStr = m_version.ToString() + "|";

		gameStr += gameDataStr + "|";

		// The hash covers only the data part, the same string init checks against.
		gameStr += Util.getMd5Hash(gameDataStr);

		PlayerSaveSystem.getInstance().setStringData(PlayerSystem.CurrentPlayer + "_hSP", gameStr);
	}

	protected string getGameString()
	{
		List<string> tileList = new List<string>();
		// With no board, the first field is empty, which processGameString reads as no saved game.
		if (m_hasSaveGame)
		{
			foreach (TileScript.CELL_TYPE tile in m_tiles)
			{
				tileList.Add(((int)tile).ToString());
			}
		}

		List<string> boostList = new List<string>();
		foreach (HiveBoostId boost in m_hiveBoosts)
		{
			boostList.Add(boost.ToString());
		}

		string[] data = new string[]
		{
			string.Join(",", tileList.ToArray()),
			m_score.ToString(),
			m_level.ToString(),
			m_exp.ToString(),
			m_energy.ToString(),
			m_energyUsed.ToString(),
			string.Join(",", boostList.ToArray()),
			m_dropSetCount.ToString(),
			m_warpPower.ToString(),
			m_warpUseCount.ToString(),
			m_isWarpActive ? "1" : "0",
			m_isShockWave ? "1" : "0",
			m_is2ndChanceGiven ? "1" : "0",
			m_powerItemUseCount.ToString(),
			m_comboCount.ToString()
		};

		return string.Join(";", data);
	}

	// tiles: row * BOARD_SIZE + column
	public TileScript.CELL_TYPE[] getTiles()
	{
		return m_tiles;
	}

	public void setTiles(TileScript.CELL_TYPE[] _tiles)
	{
		// Stores a copy, so later changes to the caller's array don't reach the save.
		m_tiles = (TileScript.CELL_TYPE[])_tiles.Clone();
		m_hasSaveGame = true;
	}

	public AlienCountStruct[] CalcAlienCounts()
	{
		// One entry per CELL_TYPE from ALIEN_04 through ALIEN_08, at index value minus ALIEN_04.
		// Tiles outside that range are not counted.
		AlienCountStruct[] alienCounts = new AlienCountStruct[TileScript.CELL_TYPE.ALIEN_08 - TileScript.CELL_TYPE.ALIEN_04 + 1];
		for (int i = 0; i < alienCounts.Length; i++)
		{
			alienCounts[i].m_alienType = TileScript.CELL_TYPE.ALIEN_04 + i;
		}

		foreach (TileScript.CELL_TYPE tile in m_tiles)
		{
			if (tile >= TileScript.CELL_TYPE.ALIEN_04 && tile <= TileScript.CELL_TYPE.ALIEN_08)
			{
				alienCounts[tile - TileScript.CELL_TYPE.ALIEN_04].m_Amount++;
			}
		}

		return alienCounts;
	}

	/// <summary>
	/// a tile blasted away takes back the points it is worth
	/// </summary>
	public void CalcRemoveTilePunishment(TileScript.CELL_TYPE _type)
	{
		int score;
		int gold;
		float time;
		// Uses the blitz tile score for this type; the gold and time outputs are ignored.
		FastPaceBackEnd.getTileScoreGoldTimeCalculation(_type, out score, out gold, out time);

		// Clamps at zero instead of wrapping the unsigned score. With a tile worth 40, a score of
		// 100 becomes 60 and a score of 25 becomes 0.
		m_score = (uint)score > m_score ? 0 : m_score - (uint)score;
	}

	// score
	public uint getScoreValue()
	{
		return m_score;
	}

	public void addScore(uint _score)
	{
		m_score += _score;
	}

	// level and experience, on the blitz curve
	public int getLvlValue()
	{
		return m_level;
	}

	public int getExpValue()
	{
		return m_exp;
	}

	public int getNextLevelExpRequirement()
	{
		return m_nextLevelExp;
	}

	/// <summary>
	/// adds experience; each level reached gives energy. Returns how many levels were reached.
	/// </summary>
	public int addExp(int _exp)
	{
		int levelUps = 0;
		m_exp += _exp;

		// Loops, so one large gain can pass several levels. Leftover experience carries into the
		// next level, and each level reached adds its energy.
		while (m_exp >= m_nextLevelExp)
		{
			m_exp -= m_nextLevelExp;
			m_level++;
			calculateNextLevelExp();
			levelUps++;

			addEnergy(LEVELUP_ENERGY);
			if (PlayerSystem.getInstance().getSetting().isEnergyBoosterOn())
			{
				addEnergy(LEVELUP_ENERGY_BOOSTER);
			}
		}

		return levelUps;
	}

	protected void calculateNextLevelExp()
	{
		// The requirement is BASIC_EXP plus CONTROLLER_EXP times (level-1)*level/2. Levels 1, 2, 3
		// and 4 need BASIC_EXP plus 0, 1, 3 and 6 times CONTROLLER_EXP.
		m_nextLevelExp = FastPaceBackEnd.BASIC_EXP + ((m_level - 1) * FastPaceBackEnd.CONTROLLER_EXP);

		if (m_level > 2)
		{
			int tempLevel = m_level - 2;

			m_nextLevelExp += FastPaceBackEnd.CONTROLLER_EXP * ((tempLevel * (tempLevel + 1)) / 2);
		}
	}

	// energy
	public int getEnergyLeft()
	{
		return m_energy;
	}

	public int getEnergyUsedValue()
	{
		return m_energyUsed;
	}

	public void useEnergy(int _amount)
	{
		// Spends no more than is left, so energy never drops below zero. m_energyUsed counts only
		// what was actually spent.
		if (_amount > m_energy)
		{
			_amount = m_energy;
		}
		m_energy -= _amount;
		m_energyUsed += _amount;
	}

	public void addEnergy(int _amount)
	{
		m_energy += _amount;
	}

	// second chance
	public bool is2ndChanceGiven
	{
		get { return m_is2ndChanceGiven; }
	}

	public void set2ndChance(bool _given)
	{
		m_is2ndChanceGiven = _given;
	}

	public void give2ndChance()
	{
		// Only adds the energy; the given flag is set separately through set2ndChance.
		addEnergy(SECOND_CHANCE_ENERGY);
	}

	// hive boosts chosen before the game
	public void setHiveBoosts(HiveBoostId[] _ids)
	{
		// Stores a copy of the ids and zeroed values; resetHiveBoostsVars must run before the
		// values mean anything.
		m_hiveBoosts = (HiveBoostId[])_ids.Clone();
		m_hiveBoostVars = new HiveBoostInGame[m_hiveBoosts.Length];
	}

	public bool isHiveBoostsEnable(HiveBoostId _id)
	{
		return Array.IndexOf(m_hiveBoosts, _id) != -1;
	}

	public HiveBoostInGame getHiveBoostVars(HiveBoostId _id)
	{
		int idx = Array.IndexOf(m_hiveBoosts, _id);
		if (idx != -1)
		{
			return m_hiveBoostVars[idx];
		}

		// An id not chosen for this game gives a default, zeroed struct.
		return new HiveBoostInGame();
	}

	/// <summary>
	/// works the boosts' values out again from the supreme aliens' present levels
	/// </summary>
	public void resetHiveBoostsVars()
	{
		m_hiveBoostVars = BoostSystem.Instance.getHiveBoostVars(m_hiveBoosts);
	}

	/// <summary>
	/// at the start of a game: the boosts that give points at once
	/// </summary>
	public void updateHiveBoostsIfNecessary()
	{
		if (isHiveBoostsEnable(HiveBoostId.Supreme_03))
		{
			// Adds m_intVar1 of each enabled boost. If resetHiveBoostsVars hasn't run, this adds
			// 0.
			addScore((uint)getHiveBoostVars(HiveBoostId.Supreme_03).m_intVar1);
		}
		if (isHiveBoostsEnable(HiveBoostId.Supreme_04))
		{
			addScore((uint)getHiveBoostVars(HiveBoostId.Supreme_04).m_intVar1);
		}
	}

	// drop sets
	public int getDropSetCount()
	{
		return m_dropSetCount;
	}

	public void setDropSetCount(int _count)
	{
		m_dropSetCount = _count;
	}

	// wormhole
	public bool isWarpActive()
	{
		return m_isWarpActive;
	}

	public void setTurnWormhole(bool _active)
	{
		m_isWarpActive = _active;
	}

	public int getWarpPowerLeftCount()
	{
		return m_warpPower;
	}

	public void addWarpPower(int _count)
	{
		m_warpPower += _count;
	}

	public void useWarpPower(int _count)
	{
		m_warpPower -= _count;
		// Power is clamped at zero, but the use still counts even when there was none left.
		if (m_warpPower < 0)
		{
			m_warpPower = 0;
		}
		m_warpUseCount++;
	}

	public int WarpPowerUseCount
	{
		get { return m_warpUseCount; }
	}

	public void setShockWave(bool _active)
	{
		m_isShockWave = _active;
	}

	// counts for the end of the game
	public int PowerItemUseCount
	{
		get { return m_powerItemUseCount; }
	}

	public void addPowerItemUseCount(int _count)
	{
		m_powerItemUseCount += _count;
	}

	public void addComboCount(int _count)
	{
		m_comboCount += _count;
	}
}
