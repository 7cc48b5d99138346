/*
 * Shows a high-score table with two tabs, normal and fast-pace, filling a fixed set of
 * HighScoreItem rows from PlayerSystem's saved entries. readyThePop resets the type to NONE, so
 * the setHighScoreType call that follows always differs and triggers onRefresh, which picks the
 * tab matching the current scene. onRefresh lights the active tab, fills one row per entry and
 * shows the remaining rows as empty.
 */
using UnityEngine;

public class PopUpHighScore: PopUpBase 
{
	public enum HighScoreType
	{
		NONE = 0,
		HIGHSCORE_HIVE,
		HIGHSCORE_FASTPACE
	}

	public HighScoreItem[] m_highScoreLists;
	public SpriteButtonTab m_fpBtn;
	public SpriteButtonTab m_hiveBtn;
	public SpriteButtonWithText m_okBtn;
	public TextMesh m_txtTitle;

	/// <summary>
	/// NONE only between the reset in readyThePop and the first tab selection.
	/// </summary>
	protected HighScoreType m_popUpType;

	public override void readyThePop()
	{
		base.readyThePop ();
		m_popUpType = HighScoreType.NONE;
		m_hiveBtn.setTextStr( StringTable.getString(StringTableKey.HIGHSCORE_NORMAL).ToUpper() );
		m_fpBtn.setTextStr( StringTable.getString(StringTableKey.HIGHSCORE_FASTPACE).ToUpper() );
		m_okBtn.setTextStr( StringTable.getString(StringTableKey.POP_OK).ToUpper() );
		m_txtTitle.text = StringTable.getString(StringTableKey.HIGHSCORES).ToUpper();

		if( GameSystem.CurrentScene == GlobalDefination.Scene.FASTPACE_SELECTION || GameSystem.CurrentScene == GlobalDefination.Scene.FASTPACE_MODE )
		{
			setHighScoreType( HighScoreType.HIGHSCORE_FASTPACE );
		}
		else
			setHighScoreType( HighScoreType.HIGHSCORE_HIVE );
	}

	public void setHighScoreType( HighScoreType _type )
	{
		// Clicking the tab already shown does nothing, so the rows are not refilled.
		if( _type == m_popUpType )
			return;

		m_popUpType = _type;
		onRefresh();
	}

	private void onHighScoreHiveClick()
	{
		setHighScoreType( HighScoreType.HIGHSCORE_HIVE );
	}

	private void onHighScoreFPClick()
	{
		setHighScoreType( HighScoreType.HIGHSCORE_FASTPACE );
	}

	private void onRefresh()
	{
		// index counts filled rows. For example, with 3 entries and 10 rows, rows 3 to 9 are set
		// empty.
		int index = 0;
		if( m_popUpType == HighScoreType.HIGHSCORE_FASTPACE )
		{
			m_fpBtn.setTexture(true);
			m_hiveBtn.setTexture(false);
			PlayerHighScore.fpHighScoreEntry[] fpHighScores = PlayerSystem.getInstance().getHighScores().getAllHighScoresFP();
			// Each entry needs its own row, so the score array must be no longer than
			// m_highScoreLists.
			for( int i = 0 ; i < fpHighScores.Length ; ++i )
			{
				m_highScoreLists[i].showHighScoreFP( fpHighScores[i] );
				index++;
			}
		}
		else
		{
			m_fpBtn.setTexture(false);
			m_hiveBtn.setTexture(true);
			PlayerHighScore.highScoreEntry[] highScores = PlayerSystem.getInstance().getHighScores().getAllHighScores();
			for( int i = 0 ; i < highScores.Length ; ++i )
			{
				m_highScoreLists[i].showHighScore( highScores[i] );
				index++;
			}
		}

		for( int i = index ; i < m_highScoreLists.Length ; ++i )
		{
			m_highScoreLists[i].showEmpty();
		}
	}
}
