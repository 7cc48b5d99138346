/*
 * Shows one alien's details, looked up by type in PlayerSystem's meta data. It shows them either
 * fully or as a silhouette with a generic description and no level or next-level text. Two
 * optional callbacks hang off the pop-up's lifecycle: m_appearDoneCallback fires once when the
 * appear animation ends, and m_callback fires on every close before the base close. readyThePop
 * clears both, so they must be set after it.
 */
using UnityEngine;

public class PopUpMaxAlien : PopUpBase 
{
	public SupremeScript m_alienPortrait;
	public TextMesh m_alienNameText;
	public TextMesh m_alienDescText;
	public TextMesh m_alienLvlText;
	public TextMesh m_alienBoostText;
	public TextMesh m_alienRewardText;
	public TextMesh m_alienNextLevelBoostText;
	public SpriteButtonWithText m_okButton;

	public GlobalDefination.onVoidFunction m_callback;
	public GlobalDefination.onVoidFunction m_appearDoneCallback;

	public override void readyThePop()
	{
		m_okButton.setTextStr( StringTable.getString(StringTableKey.POP_OK).ToUpper() );
		m_callback = null;
		m_appearDoneCallback = null;
		base.readyThePop ();
	}

	public void setAlienDetail( SupremeScript.SUPREME_TYPE _alienType, bool _isSilhoutte, bool _isRewardPop = false )
	{
		maxAlienEvolutionStruct maxAlien = PlayerSystem.getInstance().getMetaData().getMaxAlienByType(_alienType);
		// A type of NONE means the lookup failed; the labels keep their previous text and only a
		// warning is logged.
		if( maxAlien.m_alienType != SupremeScript.SUPREME_TYPE.NONE )
		{
			TILE_TYPE tileType = TILE_TYPE.STILL;
			if( _isSilhoutte )
			{
				tileType = TILE_TYPE.SILHOUETTE;
				m_alienDescText.text = string.Format(StringTable.getString(StringTableKey.NONEVOLVE_ALIEN_DESC), maxAlien.m_name);
				m_alienNextLevelBoostText.text = string.Empty;
				m_alienLvlText.text = string.Empty;
			}
			else
			{
				m_alienDescText.text = maxAlien.m_description;
				m_alienNextLevelBoostText.text = BoostSystem.Instance.getHiveBoostNextLevelDescriptionBySupremeType( _alienType );
				// The displayed level is capped at 9; a counter of 12 shows as 9.
				m_alienLvlText.text = string.Format(StringTable.getString(StringTableKey.POP_MAXALIEN_LEVEL), Mathf.Min( maxAlien.m_counter, 9 ) );
			}
			m_alienBoostText.text = BoostSystem.Instance.getHiveBoostDescriptionBySupremeType( _alienType );
			m_alienPortrait.setupTile( _alienType, 0.0f, tileType );
			m_alienNameText.text = maxAlien.m_name;

			// Reward text is written only when requested and the label exists. Otherwise it keeps
			// whatever it held before.
			if( _isRewardPop && m_alienRewardText != null )
			{
				m_alienRewardText.text = StringTable.getString( StringTableKey.POP_ALIEN_REWARD );
			}
		}
		else
		{
			Debug.LogWarning("Can't find this type of alien: " + _alienType );
		}
	}

	public void setTheCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callback = _callback;
	}

	public void setAppearingCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_appearDoneCallback = _callback;
	}

	public override void closeThePop ()
	{
		// Runs before the base close on every close, with no animation check.
		if( m_callback != null )
		{
			m_callback.Invoke();
		}
		base.closeThePop ();
	}

	protected override void onAppearingDone ()
	{
		if( m_appearDoneCallback != null )
		{
			m_appearDoneCallback.Invoke();
			// Cleared after use, so it fires at most once per setAppearingCallback.
			m_appearDoneCallback = null;
		}
		base.onAppearingDone ();
	}
}
