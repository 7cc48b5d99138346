/*
 * Keeps two per-player leaderboards, a plain score list and a list of scores with run time and
 * power choices, and persists both as one delimited string under the current player's "_hSS" key.
 * init loads that string, parsing the version-0 or later layout, and resets to empty when nothing
 * is stored or parsing fails. Each add method inserts an entry, re-sorts, and trims the list back
 * to ten by dropping index 10. The add methods and the best values only change memory; Save must
 * be called afterwards to write them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PlayerHighScore
{
	public struct highScoreEntry
	{
		/// <summary>
		/// Set from DateTime.Now.Ticks when the score is added.
		/// </summary>
		public long time;
		public int score;
	}

	public struct fpHighScoreEntry
	{
		public float totalTime;
		public int score;
		/// <summary>
		/// Save and the loader read and write exactly indexes 0 to 2, so this array needs at least
		/// three elements.
		/// </summary>
		public PowerSelection[] passiveIds;
		public PowerSelection activeId;
	}

	protected int m_version;

	protected List<PlayerHighScore.highScoreEntry> m_highScores;

	protected List<PlayerHighScore.fpHighScoreEntry> m_fpHighScores;

	/// <summary>
	/// Highest totalTime seen, tracked apart from the list so that trimming to ten does not lower
	/// it; 0 means none yet.
	/// </summary>
	protected float m_fpBestTime;

	protected float m_fpBestScore;

	public void init()
	{
		this.m_highScores = new List<PlayerHighScore.highScoreEntry>();
		this.m_fpHighScores = new List<PlayerHighScore.fpHighScoreEntry>();
		this.m_fpBestTime = 0f;
		this.m_fpBestScore = 0f;
		// Stays true when nothing is stored or parsing fails, which leads to reset.
		bool flag = true;
		string stringData = PlayerSaveSystem.getInstance().getStringData(PlayerSystem.CurrentPlayer + "_hSS", string.Empty);
		LogUtil.Log(new object[]
		{
			"Load High Scores Data: " + stringData
		});
		// init always sets the version to 1, so Save writes the "1|" layout after any successful
		// load.
		this.m_version = 1;
		if (stringData != string.Empty)
		{
			string[] array = stringData.Split(new char[]
			{
				'|'
			});
			// A non-zero prefix means the two-section layout, for example
			// "1|T:500;300:92.5:A:P0:P1:P2".
			if (int.Parse(array[0]) != 0)
			{
				flag = !this.processHighScoreString(array[1]);
			}
			else
			{
				// Version 0 holds only the plain section; it is re-saved at once in the current
				// layout.
				flag = !this.processHighScoreString_0(array[1]);
				if (!flag)
				{
					this.Save();
				}
			}
		}
		if (flag)
		{
			this.reset();
		}
	}

	public void reset()
	{
		this.m_highScores = new List<PlayerHighScore.highScoreEntry>();
		this.m_fpHighScores = new List<PlayerHighScore.fpHighScoreEntry>();
		this.m_fpBestTime = 0f;
		this.m_fpBestScore = 0f;
		// Overwrites the stored data with an empty "1|;" record.
		this.Save();
	}

	public void Save()
	{
		string highScoreString = this.getHighScoreString();
		string text = this.m_version + "|";
		text += highScoreString;
		PlayerSaveSystem.getInstance().setStringData(PlayerSystem.CurrentPlayer + "_hSS", text);
	}

	protected bool processHighScoreString(string _input)
	{
		bool result;
		try
		{
			string[] sections = _input.Split(new char[]
			{
				';'
			});
			// A missing ';' makes sections[1] throw, and the outer catch then returns false.
			if (sections[0] != string.Empty)
			{
				string[] entries = sections[0].Split(new char[]
				{
					','
				});
				for (int i = 0; i < entries.Length; i++)
				{
					try
					{
						string[] fields = entries[i].Split(new char[]
						{
							':'
						});
						PlayerHighScore.highScoreEntry highScoreEntry = default(PlayerHighScore.highScoreEntry);
						highScoreEntry.time = long.Parse(fields[0]);
						highScoreEntry.score = int.Parse(fields[1]);
						this.m_highScores.Add(highScoreEntry);
					}
					catch
					{
						// A bad entry is only logged and skipped, so the remaining entries still
						// load.
						Debug.LogError("Hive Mode HighScores Entry Corrupted, remove this: " + entries[i]);
					}
				}
			}
			if (sections[1] != string.Empty)
			{
				string[] entries = sections[1].Split(new char[]
				{
					','
				});
				for (int i = 0; i < entries.Length; i++)
				{
					try
					{
						string[] fields = entries[i].Split(new char[]
						{
							':'
						});
						PlayerHighScore.fpHighScoreEntry fpHighScoreEntry = default(PlayerHighScore.fpHighScoreEntry);
						fpHighScoreEntry.score = int.Parse(fields[0]);
						fpHighScoreEntry.totalTime = float.Parse(fields[1], CultureInfo.InvariantCulture);
						fpHighScoreEntry.activeId = (PowerSelection)Enum.Parse(typeof(PowerSelection), fields[2]);
						fpHighScoreEntry.passiveIds = new PowerSelection[3];
						fpHighScoreEntry.passiveIds[0] = (PowerSelection)Enum.Parse(typeof(PowerSelection), fields[3]);
						fpHighScoreEntry.passiveIds[1] = (PowerSelection)Enum.Parse(typeof(PowerSelection), fields[4]);
						fpHighScoreEntry.passiveIds[2] = (PowerSelection)Enum.Parse(typeof(PowerSelection), fields[5]);
						this.m_fpHighScores.Add(fpHighScoreEntry);
						// Best values are rebuilt from the loaded entries, because they are not
						// stored separately.
						if (fpHighScoreEntry.score > this.m_fpBestScore)
						{
							this.m_fpBestScore = fpHighScoreEntry.score;
						}
						if (fpHighScoreEntry.totalTime > this.m_fpBestTime)
						{
							this.m_fpBestTime = fpHighScoreEntry.totalTime;
						}
					}
					catch
					{
						Debug.LogError("BlitzMode Entry Corrupted, remove this: " + entries[i]);
					}
				}
			}
			result = true;
			return result;
		}
		catch (Exception message)
		{
			Debug.Log(message);
		}
		result = false;
		return result;
	}

	protected string getHighScoreString()
	{
		string result = string.Empty;
		List<string> list = new List<string>();
		foreach (PlayerHighScore.highScoreEntry current in this.m_highScores)
		{
			list.Add(current.time + ":" + current.score);
		}
		result += string.Join(",", list.ToArray());
		result += ";";
		list.Clear();
		for (int i = 0; i < this.m_fpHighScores.Count; i++)
		{
			string str = string.Empty;
			str = str + this.m_fpHighScores[i].score.ToString() + ":";
			// Invariant culture keeps '.' as the decimal mark, so the value round-trips with the
			// invariant parse in processHighScoreString.
			str = str + this.m_fpHighScores[i].totalTime.ToString(CultureInfo.InvariantCulture) + ":";
			// Enums are written by name, and processHighScoreString reads them back with
			// Enum.Parse.
			str = str + this.m_fpHighScores[i].activeId.ToString() + ":";
			str = str + this.m_fpHighScores[i].passiveIds[0].ToString() + ":";
			str = str + this.m_fpHighScores[i].passiveIds[1].ToString() + ":";
			str += this.m_fpHighScores[i].passiveIds[2].ToString();
			list.Add(str);
		}
		result += string.Join(",", list.ToArray());
		return result;
	}

	/// <summary>
	/// Returns true only when _score is strictly greater than every stored score, and true for an
	/// empty list; a tie counts as not new.
	/// </summary>
	protected bool checkIsNewHighScore(int _score)
	{
		bool result = true;
		for (int i = 0; i < this.m_highScores.Count; i++)
		{
			if (this.m_highScores[i].score >= _score)
			{
				result = false;
			}
		}
		return result;
	}

	public bool addNewScore(int _score)
	{
		if (_score <= 0)
		{
			return false;
		}
		long ticks = DateTime.Now.Ticks;
		// Checked before inserting, so the new entry is not compared with itself.
		bool result = this.checkIsNewHighScore(_score);
		PlayerHighScore.highScoreEntry item = default(PlayerHighScore.highScoreEntry);
		item.time = ticks;
		item.score = _score;
		this.m_highScores.Add(item);
		this.m_highScores.Sort(new Comparison<PlayerHighScore.highScoreEntry>(this.scoreSort));
		if (this.m_highScores.Count > 10)
		{
			// After sorting, index 10 is the lowest score, so a list of 11 drops to 10.
			this.m_highScores.RemoveAt(10);
		}
		return result;
	}

	public PlayerHighScore.highScoreEntry[] getAllHighScores()
	{
		return this.m_highScores.ToArray();
	}

	protected int scoreSort(PlayerHighScore.highScoreEntry a, PlayerHighScore.highScoreEntry b)
	{
		// Sorts in descending order: for a=50 and b=80 the result is 30, which places b first.
		return b.score - a.score;
	}

	protected bool checkIsNewHighScoreFP(int _score)
	{
		bool result = true;
		for (int i = 0; i < this.m_fpHighScores.Count; i++)
		{
			if (this.m_fpHighScores[i].score >= _score)
			{
				result = false;
			}
		}
		return result;
	}

	protected bool checkIsNewBestTimeFP(float _time)
	{
		bool result = true;
		for (int i = 0; i < this.m_fpHighScores.Count; i++)
		{
			if (this.m_fpHighScores[i].totalTime >= _time)
			{
				result = false;
			}
		}
		return result;
	}

	public void addNewScoreFP(int _score, float _totalTime, PowerSelection _activeId, PowerSelection[] _passiveIds, out bool _isNewHighScore, out bool _isNewBestTime)
	{
		_isNewHighScore = false;
		_isNewBestTime = false;
		if (_score <= 0)
		{
			return;
		}
		// Compared with the tracked bests, not with the list, so trimmed entries still count.
		if (_score > this.m_fpBestScore)
		{
			_isNewHighScore = true;
			this.m_fpBestScore = _score;
		}
		if (_totalTime > this.m_fpBestTime)
		{
			_isNewBestTime = true;
			this.m_fpBestTime = _totalTime;
		}
		PlayerHighScore.fpHighScoreEntry item = default(PlayerHighScore.fpHighScoreEntry);
		item.score = _score;
		item.totalTime = _totalTime;
		item.activeId = _activeId;
		// The caller's array is stored by reference.
		item.passiveIds = _passiveIds;
		this.m_fpHighScores.Add(item);
		this.m_fpHighScores.Sort(new Comparison<PlayerHighScore.fpHighScoreEntry>(this.scoreSortFP));
		if (this.m_fpHighScores.Count > 10)
		{
			this.m_fpHighScores.RemoveAt(10);
		}
	}

	public PlayerHighScore.fpHighScoreEntry[] getAllHighScoresFP()
	{
		return this.m_fpHighScores.ToArray();
	}

	protected int scoreSortFP(PlayerHighScore.fpHighScoreEntry a, PlayerHighScore.fpHighScoreEntry b)
	{
		int num = b.score - a.score;
		if (num == 0)
		{
			// Equal scores put the longer totalTime first.
			return b.totalTime.CompareTo(a.totalTime);
		}
		return num;
	}

	public string StrFPBestTime
	{
		get
		{
			if (this.m_fpBestTime != 0f)
			{
				// Splits seconds into minutes and seconds: 125.7 gives floor(2.09)=2 and
				// floor(5.7)=5, shown as "02:05".
				return string.Format("{0:00}:{1:00}", Mathf.Floor(this.m_fpBestTime / 60f), Mathf.Floor(this.m_fpBestTime % 60f));
			}
			return "-";
		}
	}

	public string StrFPBestScore
	{
		get
		{
			if (this.m_fpBestScore != 0f)
			{
				// "N0" rounds to a whole number with the current culture's group separators, for
				// example 12345 shows as "12,345" in en-US.
				return this.m_fpBestScore.ToString("N0");
			}
			return "-";
		}
	}

	/// <summary>
	/// Reads the version-0 layout, which has only "time:score" entries. Unlike
	/// processHighScoreString, one bad entry fails the whole load, and init then resets.
	/// </summary>
	protected bool processHighScoreString_0(string _input)
	{
		bool result;
		try
		{
			if (_input != string.Empty)
			{
				string[] entries = _input.Split(new char[]
				{
					','
				});
				for (int i = 0; i < entries.Length; i++)
				{
					string[] fields = entries[i].Split(new char[]
					{
						':'
					});
					PlayerHighScore.highScoreEntry highScoreEntry = default(PlayerHighScore.highScoreEntry);
					highScoreEntry.time = long.Parse(fields[0]);
					highScoreEntry.score = int.Parse(fields[1]);
					this.m_highScores.Add(highScoreEntry);
				}
			}
			result = true;
			return result;
		}
		catch (Exception message)
		{
			Debug.Log(message);
		}
		result = false;
		return result;
	}
}
