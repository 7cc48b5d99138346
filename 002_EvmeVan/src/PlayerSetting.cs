/*
 * Keeps one player's lasting flags and counters in memory and stores them as a single string. init
 * reads the stored entry and parses the data only when it has exactly three parts, an integer
 * version and a matching hash. Otherwise it resets to defaults and saves at once.
 * processSettingString and getSettingString mirror each other over a fixed thirteen-field,
 * semicolon-separated layout, so a new field must go at the same index in both. Setters change
 * memory only; nothing is stored until Save is called, except the gold from the one-time rewards,
 * which the inventory saves itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Player's lasting settings: tutorials seen, owned services, unlocks, one-time rewards and the blitz spark timer.
/// Saved as "version|data|md5" under CurrentPlayer+"_hSU".
/// </summary>
public class PlayerSetting
{
	// one-time gold for following the game on a social page (the same as a blitz share gives)
	protected const int SOCIAL_GOLD_REWARD = 200;

	/// <summary>
	/// Read from the first part of the stored string and written back unchanged; resetSetting sets
	/// it to 1.
	/// </summary>
	protected int m_version;

	protected bool m_basicTutorialDone;
	/// <summary>
	/// Names are joined with commas inside a semicolon-separated record, so a name holding ',' or
	/// ';' would not read back as one entry.
	/// </summary>
	protected List<string> m_miniTutorialsShown;

	// services bought in the shop
	protected bool m_energyBooster;
	protected bool m_goldBooster;
	protected bool m_magnet;

	/// <summary>
	/// Stored by enum member name and read back with Enum.Parse, so renaming a CELL_TYPE member
	/// makes an old save fail to load and fall back to defaults.
	/// </summary>
	protected List<TileScript.CELL_TYPE> m_unlockedAliens;

	/// <summary>
	/// Only ever incremented; resetSetting brings it back to 0.
	/// </summary>
	protected int m_rate5StarPopCount;
	protected bool m_5StarGoldGive;
	protected bool m_facebookGoldGive;
	protected bool m_twitterGoldGive;
	protected bool m_youtubeGoldGive;

	// UTC ticks the next spark is counted from
	protected long m_fpEntryTimer;

	protected bool m_hiveBoostRolled;

	public PlayerSetting()
	{
	}

	public void init()
	{
		// The key depends on the current player, so each player has a separate entry; an empty
		// result means nothing is stored yet.
		string settingString = PlayerSaveSystem.getInstance().getStringData(PlayerSystem.CurrentPlayer + "_hSU", string.Empty);

		LogUtil.Log("Load Setting Data: " + settingString);

		// Stays true unless every check below passes and every field parses.
		bool bUseDefault = true;
		if (settingString != string.Empty)
		{
			string[] setStr = settingString.Split('|');
			// Short-circuit order: the hash is checked only after the part count and version pass.
			// TryParse already overwrites m_version even if the hash then fails, but resetDefault
			// sets it back to 1.
			if (setStr.Length == 3 && int.TryParse(setStr[0], out m_version) && Util.verifyMd5Hash(setStr[1], setStr[2]))
			{
				// A field that fails to parse makes processSettingString return false, so a
				// half-filled object is replaced by defaults.
				bUseDefault = !processSettingString(setStr[1]);
			}
		}

		if (bUseDefault)
		{
			resetDefault();
			// Writes the defaults at once, so the next init finds a valid entry.
			Save();
		}
	}

	/// <summary>
	/// Unlike resetSetting, this also clears the bought services; it runs only when loading fails
	/// or finds nothing.
	/// </summary>
	protected void resetDefault()
	{
		m_energyBooster = false;
		m_goldBooster = false;
		m_magnet = false;
		resetSetting();
	}

	/// <summary>
	/// back to a new player's settings; the services already bought stay owned
	/// </summary>
	public void resetSetting()
	{
		m_version = 1;
		m_basicTutorialDone = false;
		m_miniTutorialsShown = new List<string>();
		m_unlockedAliens = new List<TileScript.CELL_TYPE>();
		m_rate5StarPopCount = 0;
		m_5StarGoldGive = false;
		m_facebookGoldGive = false;
		m_twitterGoldGive = false;
		m_youtubeGoldGive = false;
		// A new or reset player counts blitz sparks from this moment.
		m_fpEntryTimer = DateTime.UtcNow.Ticks;
		m_hiveBoostRolled = false;
	}

	protected bool processSettingString(string _input)
	{
		try
		{
			// Fewer than thirteen fields throws when a missing index is read, which the catch
			// turns into a failed load; extra fields are ignored.
			string[] data = _input.Split(';');

			// Any value other than "1" reads as false.
			m_basicTutorialDone = data[0] == "1";

			m_miniTutorialsShown = new List<string>();
			// Checked because splitting an empty string would give one empty name instead of none.
			if (data[1] != string.Empty)
			{
				m_miniTutorialsShown.AddRange(data[1].Split(','));
			}

			m_energyBooster = data[2] == "1";
			m_goldBooster = data[3] == "1";
			m_magnet = data[4] == "1";

			m_unlockedAliens = new List<TileScript.CELL_TYPE>();
			if (data[5] != string.Empty)
			{
				foreach (string alienStr in data[5].Split(','))
				{
					m_unlockedAliens.Add((TileScript.CELL_TYPE)Enum.Parse(typeof(TileScript.CELL_TYPE), alienStr));
				}
			}

			// A non-numeric value throws and fails the whole load.
			m_rate5StarPopCount = int.Parse(data[6]);
			m_5StarGoldGive = data[7] == "1";
			m_facebookGoldGive = data[8] == "1";
			m_twitterGoldGive = data[9] == "1";
			m_youtubeGoldGive = data[10] == "1";
			m_fpEntryTimer = long.Parse(data[11]);
			m_hiveBoostRolled = data[12] == "1";

			return true;
		}
		catch (Exception e)
		{
			// The exception is only logged; the caller falls back to defaults.
			Debug.Log("" + e.ToString());

			return false;
		}
	}

	public void Save()
	{
		string settingStr = getSettingString();

		string setStr = m_version.ToString() + "|";

		setStr += settingStr + "|";

		// The hash covers the data part only, not the version.
		setStr += Util.getMd5Hash(settingStr);

		PlayerSaveSystem.getInstance().setStringData(PlayerSystem.CurrentPlayer + "_hSU", setStr);
	}

	protected string getSettingString()
	{
		List<string> alienList = new List<string>();
		foreach (TileScript.CELL_TYPE alienType in m_unlockedAliens)
		{
			alienList.Add(alienType.ToString());
		}

		// The order here must match the indices in processSettingString. A new player gives
		// "0;;0;0;0;;0;0;0;0;0;" plus the current ticks and ";0".
		string[] data = new string[]
		{
			boolStr(m_basicTutorialDone),
			string.Join(",", m_miniTutorialsShown.ToArray()),
			boolStr(m_energyBooster),
			boolStr(m_goldBooster),
			boolStr(m_magnet),
			string.Join(",", alienList.ToArray()),
			m_rate5StarPopCount.ToString(),
			boolStr(m_5StarGoldGive),
			boolStr(m_facebookGoldGive),
			boolStr(m_twitterGoldGive),
			boolStr(m_youtubeGoldGive),
			m_fpEntryTimer.ToString(),
			boolStr(m_hiveBoostRolled)
		};

		return string.Join(";", data);
	}

	protected string boolStr(bool _value)
	{
		return _value ? "1" : "0";
	}

	// tutorials
	public bool isBasicTutorialDone
	{
		get { return m_basicTutorialDone; }
	}

	public void setBasicTutorialDone(bool _done)
	{
		m_basicTutorialDone = _done;
	}

	public bool isMiniTutorialShown(string _name)
	{
		return m_miniTutorialsShown.Contains(_name);
	}

	public void setMiniTutorialShown(string _name)
	{
		// Skips duplicates, so each name appears once.
		if (!m_miniTutorialsShown.Contains(_name))
		{
			m_miniTutorialsShown.Add(_name);
		}
	}

	// services
	public bool isEnergyBoosterOn()
	{
		return m_energyBooster;
	}

	public void turnOnEnergyBooster()
	{
		m_energyBooster = true;
	}

	public bool isGoldBoosterOn()
	{
		return m_goldBooster;
	}

	public void turnOnGoldBooster()
	{
		m_goldBooster = true;
	}

	public bool isMagnetOn
	{
		get { return m_magnet; }
	}

	public void setMagnetOn()
	{
		m_magnet = true;
	}

	// aliens met at the end of a hive game
	public bool isThisAlienTypeUnlock(TileScript.CELL_TYPE _type)
	{
		return m_unlockedAliens.Contains(_type);
	}

	public void setAlienTypeUnlock(TileScript.CELL_TYPE _type)
	{
		if (!m_unlockedAliens.Contains(_type))
		{
			m_unlockedAliens.Add(_type);
		}
	}

	// rate and social rewards, given once
	public int Rate5StarPopCount
	{
		get { return m_rate5StarPopCount; }
	}

	public void incrementRate5StarPopCount()
	{
		m_rate5StarPopCount++;
	}

	public bool is5StarGoldGive()
	{
		return m_5StarGoldGive;
	}

	public void set5StarGoldGive()
	{
		// Pays only on the first call; later calls change nothing.
		if (!m_5StarGoldGive)
		{
			m_5StarGoldGive = true;
			giveSocialGold();
		}
	}

	public bool isFacebookGoldGive()
	{
		return m_facebookGoldGive;
	}

	public void setFacebookGoldGive()
	{
		if (!m_facebookGoldGive)
		{
			m_facebookGoldGive = true;
			giveSocialGold();
		}
	}

	public bool isTwitterGoldGive()
	{
		return m_twitterGoldGive;
	}

	public void setTwitterGoldGive()
	{
		if (!m_twitterGoldGive)
		{
			m_twitterGoldGive = true;
			giveSocialGold();
		}
	}

	public bool isYoutubeGoldGive()
	{
		return m_youtubeGoldGive;
	}

	public void setYoutubeGoldGive()
	{
		if (!m_youtubeGoldGive)
		{
			m_youtubeGoldGive = true;
			giveSocialGold();
		}
	}

	protected void giveSocialGold()
	{
		// The gold is saved with the inventory right away; the flag set by the caller is stored
		// only on this class's Save.
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, SOCIAL_GOLD_REWARD);
		PlayerSystem.getInstance().getInventory().Save();
	}

	// blitz sparks: one more every 1200 s counted from this timer
	public long getFPEntryTimer()
	{
		return m_fpEntryTimer;
	}

	public void setFPEntryTimer(long _ticks)
	{
		m_fpEntryTimer = _ticks;
	}

	/// <summary>
	/// the clock went back: count the sparks from a time in the future instead
	/// </summary>
	public void setPunishmentTimer(long _ticks)
	{
		m_fpEntryTimer = _ticks;
	}

	// hive boosts
	public bool isHiveBoostRolled
	{
		get { return m_hiveBoostRolled; }
	}

	public void setHiveBoostRolled()
	{
		m_hiveBoostRolled = true;
	}
}
