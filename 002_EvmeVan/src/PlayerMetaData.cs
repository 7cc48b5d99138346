/*
 * Keeps the player's progress counters as a list of achievementEntry objects, each found by its
 * achievement type plus a second key string. init builds the full default list first, then loads
 * the saved string and lets each saved entry overwrite its matching default. A missing, unparsable
 * or hash-failing save resets everything to defaults and saves them at once. Each add, and each
 * set that setAchievementFromGame accepts, saves the whole list right away. The supreme-alien
 * helpers read and write the EVOLVE entries keyed by SUPREME_TYPE names and keep ALIEN_SPECIES in
 * step with them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Player's counters (games played, gold collected, evolutions, items used, blitz results, supreme aliens met),
/// each an achievementEntry that reports its progress through GameAgent.
/// Saved as "version|entry;entry;...|md5" under CurrentPlayer+"_hMD".
/// </summary>
public class PlayerMetaData
{
	/// <summary>
	/// Separates entries in the saved middle part; each entry splits its own fields on '-', so
	/// neither character must appear inside a type2 key.
	/// </summary>
	protected const char ENTRY_SEPARATOR = ';';

	// supreme aliens come in batches; the first batch are ALIEN_EVOLVE_1..12
	protected const int BATCH_ONE_SUPREME_COUNT = 12;

	/// <summary>
	/// Read from the first part of the save; initAchievementData sets it to 1 and Save writes it
	/// out, but loading never checks its value.
	/// </summary>
	protected int m_version;

	/// <summary>
	/// Kept in the order addEntry was called, which is also the order Save writes; lookups scan it
	/// linearly by the (type, type2) pair.
	/// </summary>
	protected List<achievementEntry> m_achievements;

	public PlayerMetaData()
	{
	}

	/// <summary>
	/// Must run before any counter is read or changed, since m_achievements is null until
	/// initAchievementData runs.
	/// </summary>
	public void init()
	{
		// Builds the defaults first, so saved entries have something to overwrite and entries
		// absent from the save keep their fresh default values.
		initAchievementData();

		string metaString = PlayerSaveSystem.getInstance().getStringData(PlayerSystem.CurrentPlayer + "_hMD", string.Empty);

		LogUtil.Log("Load Meta Data: " + metaString);

		// Stays true unless the save has exactly three parts, a numeric version, a matching hash
		// and entries that all parse.
		bool bUseDefault = true;
		if (metaString != string.Empty)
		{
			string[] metaStr = metaString.Split('|');
			// Evaluation order matters: a non-numeric version skips the hash check, and a failed
			// TryParse leaves m_version at 0, which reset then sets back to 1.
			if (metaStr.Length == 3 && int.TryParse(metaStr[0], out m_version) && Util.verifyMd5Hash(metaStr[1], metaStr[2]))
			{
				// processMetaString may apply some entries before it fails, but reset below
				// rebuilds the whole list, so a partial load never survives.
				bUseDefault = !processMetaString(metaStr[1]);
			}
		}

		if (bUseDefault)
		{
			// Overwrites the missing or damaged save on disk as well, not just the copy in memory.
			reset();
		}
	}

	// every counter the game reads
	protected void initAchievementData()
	{
		m_version = 1;
		// A new list on every call, so reset drops every loaded counter.
		m_achievements = new List<achievementEntry>();

		// Entries with an empty type2 are keyed by type alone, which the default "" argument of
		// getAchievementCounter matches.
		addEntry(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 100);
		addEntry(GlobalDefination.AchievementType.FP_GAMECOUNT, string.Empty, 100);
		addEntry(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty, 24);
		addEntry(GlobalDefination.AchievementType.COLLECT_GOLD, string.Empty, 100000);
		addEntry(GlobalDefination.AchievementType.KILL_BOT, string.Empty, 500);
		addEntry(GlobalDefination.AchievementType.FP_GAMETIME, string.Empty, 300);
		addEntry(GlobalDefination.AchievementType.FP_GAMESCORE, string.Empty, 1000000);

		addEntry(GlobalDefination.AchievementType.EVOLVE, TileScript.CELL_TYPE.ALIEN_04.ToString(), 1);
		addEntry(GlobalDefination.AchievementType.EVOLVE, TileScript.CELL_TYPE.ALIEN_07.ToString(), 1);
		addEntry(GlobalDefination.AchievementType.EVOLVE, TileScript.CELL_TYPE.FRUIT_05.ToString(), 100);
		addEntry(GlobalDefination.AchievementType.EVOLVE, TileScript.CELL_TYPE.COMBINED_FREEZEDBUG.ToString(), 100);

		// how often each supreme alien was met (its level, max 9)
		for (SupremeScript.SUPREME_TYPE i = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1; i <= SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24; i++)
		{
			// One entry per SUPREME_TYPE from ALIEN_EVOLVE_1 to ALIEN_EVOLVE_24, keyed by the enum
			// name such as "ALIEN_EVOLVE_3".
			addEntry(GlobalDefination.AchievementType.EVOLVE, i.ToString(), 9);
		}

		addEntry(GlobalDefination.AchievementType.FP_EVOLVE, TileScript.CELL_TYPE.ALIEN_08.ToString(), 10);
		addEntry(GlobalDefination.AchievementType.FP_EVOLVE, TileScript.CELL_TYPE.FRUIT_05.ToString(), 10);
		addEntry(GlobalDefination.AchievementType.FP_EVOLVE_SAME, TileScript.CELL_TYPE.ALIEN_08.ToString(), 1);

		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.FRUIT.ToString(), 50);
		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.FORK.ToString(), 50);
		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.SHUFFLE.ToString(), 50);
		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.K_BUG.ToString(), 50);
		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.G_PLANT.ToString(), 50);
		addEntry(GlobalDefination.AchievementType.USE_ITEM, ItemID.CONVERTER.ToString(), 50);
	}

	protected void addEntry(GlobalDefination.AchievementType _type, string _type2, int _total)
	{
		// Built from the prefix and the type name, then "_" and type2 when given; with the total
		// appended, EVOLVE with ALIEN_04 and total 1 ends in "EVOLVE_ALIEN_04:1".
		string eventId = "YOUR_ACHIEVEMENT_ID_" + _type.ToString();
		if (_type2 != string.Empty)
		{
			eventId += "_" + _type2;
		}

		// Adding the same (type, type2) pair twice would create two entries, and findEntryIndex
		// would only ever reach the first.
		m_achievements.Add(new achievementEntry(_type, _type2, eventId + ":" + _total, false));
	}

	public void reset()
	{
		initAchievementData();
		Save();
	}

	protected bool processMetaString(string _input)
	{
		try
		{
			// An entry with fewer than four '-' fields, or with a non-numeric type or count,
			// throws, and the catch turns that into a false result.
			foreach (string entryStr in _input.Split(ENTRY_SEPARATOR))
			{
				// type-type2-count-events
				string[] entryDetails = entryStr.Split('-');

				// Saved entries whose pair is not in the default list are dropped silently and
				// disappear at the next Save.
				int idx = findEntryIndex((GlobalDefination.AchievementType)int.Parse(entryDetails[0]), entryDetails[1]);
				if (idx != -1)
				{
					m_achievements[idx].setAchievementFromData(int.Parse(entryDetails[2]), entryDetails[3]);
				}
			}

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
		string metaStr = getMetaString();

		// Only the middle part is hashed, so the version prefix is not covered by the check in
		// init.
		string mdStr = m_version.ToString() + "|";

		mdStr += metaStr + "|";

		mdStr += Util.getMd5Hash(metaStr);

		PlayerSaveSystem.getInstance().setStringData(PlayerSystem.CurrentPlayer + "_hMD", mdStr);
	}

	/// <summary>
	/// Builds the middle part of the save: each entry's own data string joined with ';'.
	/// </summary>
	protected string getMetaString()
	{
		List<string> entryList = new List<string>();

		foreach (achievementEntry entry in m_achievements)
		{
			entryList.Add(entry.getAchievementDataString());
		}

		return string.Join(ENTRY_SEPARATOR.ToString(), entryList.ToArray());
	}

	/// <summary>
	/// the hive game count kept in a saved "_hMD" string; 0 when empty or damaged
	/// </summary>
	public static int getHiveGameCounter(string _rawData)
	{
		if (string.IsNullOrEmpty(_rawData))
		{
			return 0;
		}

		// Same three-part and hash checks as init, but the version is not parsed.
		string[] metaStr = _rawData.Split('|');
		if (metaStr.Length != 3 || !Util.verifyMd5Hash(metaStr[1], metaStr[2]))
		{
			return 0;
		}

		// Types are saved as numeric enum values, so the compare uses GAMECOUNT's number as text.
		string gameCountType = ((int)GlobalDefination.AchievementType.GAMECOUNT).ToString();
		foreach (string entryStr in metaStr[1].Split(ENTRY_SEPARATOR))
		{
			string[] entryDetails = entryStr.Split('-');
			// The first entry with GAMECOUNT and an empty type2 wins; an unparsable count yields
			// 0, the value TryParse leaves.
			if (entryDetails.Length >= 3 && entryDetails[0] == gameCountType && entryDetails[1] == string.Empty)
			{
				int counter = 0;
				int.TryParse(entryDetails[2], out counter);
				return counter;
			}
		}

		return 0;
	}

	// counters
	public int getAchievementCounter(GlobalDefination.AchievementType _type, string _type2 = "")
	{
		// Returns 0 both for an unknown pair and for a known entry at zero, so callers cannot tell
		// the two apart.
		int idx = findEntryIndex(_type, _type2);
		if (idx != -1)
		{
			return m_achievements[idx].AchvCounter;
		}

		return 0;
	}

	public void addIntoAchievement(GlobalDefination.AchievementType _type, string _type2, int _amount)
	{
		// An unknown pair is ignored and nothing is saved.
		int idx = findEntryIndex(_type, _type2);
		if (idx != -1)
		{
			m_achievements[idx].addAchievementFromGame(_amount);
			// Rewrites the full save on every call, even for an add of 1.
			Save();
		}
	}

	/// <summary>
	/// keeps the higher of the present counter and _amount
	/// </summary>
	public void setIntoAchievement(GlobalDefination.AchievementType _type, string _type2, int _amount)
	{
		int idx = findEntryIndex(_type, _type2);
		// Saves only when setAchievementFromGame reports a change.
		if (idx != -1 && m_achievements[idx].setAchievementFromGame(_amount))
		{
			Save();
		}
	}

	protected int findEntryIndex(GlobalDefination.AchievementType _type, string _type2)
	{
		// Linear scan; C# string == is ordinal, so type2 must match the enum name exactly, case
		// included.
		return m_achievements.FindIndex(ni => ni.AchvType == _type && ni.Type2 == _type2);
	}

	// supreme aliens
	/// <summary>
	/// a supreme alien was met in the hive: one more of its kind, and the species count follows
	/// </summary>
	public void addMaxAlien(SupremeScript.SUPREME_TYPE _type)
	{
		addIntoAchievement(GlobalDefination.AchievementType.EVOLVE, _type.ToString(), 1);

		// Counts kinds met at least once, the one just added included; ALIEN_EVOLVE_1 met twice
		// and ALIEN_EVOLVE_5 once give 2.
		int species = 0;
		for (SupremeScript.SUPREME_TYPE i = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1; i <= SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24; i++)
		{
			if (getAchievementCounter(GlobalDefination.AchievementType.EVOLVE, i.ToString()) > 0)
			{
				species++;
			}
		}
		// May save a second time, after the save inside addIntoAchievement above.
		setIntoAchievement(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty, species);
	}

	public maxAlienEvolutionStruct getMaxAlienByType(SupremeScript.SUPREME_TYPE _type)
	{
		// Outside the 24 supreme types the result is a default struct: null name and description,
		// counter 0.
		if (_type < SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1 || _type > SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24)
		{
			return new maxAlienEvolutionStruct();
		}

		// names and descriptions in pairs: 1..12 from 90, 13..24 from 179
		int number = (int)_type;
		// Traced: ALIEN_EVOLVE_1 gives 90 and 91, ALIEN_EVOLVE_12 gives 112 and 113,
		// ALIEN_EVOLVE_13 gives 179 and 180, ALIEN_EVOLVE_24 gives 201 and 202.
		int nameIdx = number <= BATCH_ONE_SUPREME_COUNT ? 90 + (number - 1) * 2 : 179 + (number - BATCH_ONE_SUPREME_COUNT - 1) * 2;

		return new maxAlienEvolutionStruct()
		{
			m_alienType = _type,
			m_name = StringTable.getString(nameIdx),
			m_description = StringTable.getString(nameIdx + 1),
			m_counter = getAchievementCounter(GlobalDefination.AchievementType.EVOLVE, _type.ToString())
		};
	}

	/// <summary>
	/// every supreme alien of the first batch has been met
	/// </summary>
	public bool isBatchOneSupremeUnlocks
	{
		get
		{
			// Casts the values 1 to 12 to SUPREME_TYPE and stops at the first kind never met.
			for (int i = 1; i <= BATCH_ONE_SUPREME_COUNT; i++)
			{
				if (getAchievementCounter(GlobalDefination.AchievementType.EVOLVE, ((SupremeScript.SUPREME_TYPE)i).ToString()) <= 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
