using UnityEngine;

// one line of the high-score list: the score and its date (hive) or play time and powers (fast-pace)
public class HighScoreItem : MonoBehaviour
{
	public TextMesh m_scoreText;
	public TextMesh m_detailText;
	public BasicSpriteSetup[] m_powers;

	public void showHighScore(PlayerHighScore.highScoreEntry _entry)
	{
		m_scoreText.text = _entry.score.ToString("N0");
		m_detailText.text = new System.DateTime(_entry.time).ToString("yyyy-MM-dd");
		showPowers(new PowerSelection[0]);
	}

	public void showHighScoreFP(PlayerHighScore.fpHighScoreEntry _entry)
	{
		m_scoreText.text = _entry.score.ToString("N0");
		m_detailText.text = string.Format("{0:00}:{1:00}", Mathf.Floor(_entry.totalTime / 60), Mathf.Floor(_entry.totalTime % 60));
		PowerSelection[] _used = new PowerSelection[1 + _entry.passiveIds.Length];
		_used[0] = _entry.activeId;
		_entry.passiveIds.CopyTo(_used, 1);
		showPowers(_used);
	}

	public void showEmpty()
	{
		m_scoreText.text = "-";
		m_detailText.text = string.Empty;
		showPowers(new PowerSelection[0]);
	}

	// the powers used, active first, as the fast-pace end panel shows them
	protected void showPowers(PowerSelection[] _ids)
	{
		int _counter = 0;
		for (int i = 0; i < _ids.Length && _counter < m_powers.Length; i++)
		{
			if (_ids[i] != PowerSelection.NONE)
			{
				m_powers[_counter].gameObject.SetActive(true);
				m_powers[_counter].setTextureByName(FastPacePowerUps.getFastPacePowerTextureFromId(_ids[i]));
				_counter++;
			}
		}
		for (int i = _counter; i < m_powers.Length; i++)
		{
			m_powers[i].gameObject.SetActive(false);
		}
	}
}
