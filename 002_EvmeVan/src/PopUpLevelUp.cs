/*
 * Shows the level-up reward pop-up: the level drawn as one or two digit sprites, plus energy and
 * gold amounts, each with an optional second line. Awake records the editor y positions of the
 * energy and gold labels. setPopUpText then moves each label between that paired spot and
 * m_yPosAlone, depending on whether its second value is zero. OK and back both run the optional
 * callback and close, and both are ignored while the pop-up animates. readyThePop clears the
 * callback, so setTheCallback must be called after it.
 */
using UnityEngine;

public class PopUpLevelUp : PopUpBase 
{
	public TextMesh m_energy;
	public TextMesh m_gold;
	public TextMesh m_energy2;
	public TextMesh m_gold2;
	public float m_yPosAlone;
	public BasicUnitySpriteSetup m_text1;
	public BasicUnitySpriteSetup m_text2;
	public SpriteButtonWithText m_btnOk;

	protected GlobalDefination.onVoidFunction m_callBack;
	protected float m_yPosEnergy;
	protected float m_yPosGold;

	protected override void Awake()
	{
		base.Awake();
		// Captured once, so later moves to m_yPosAlone can be undone on the next call.
		m_yPosEnergy = m_energy.transform.localPosition.y;
		m_yPosGold = m_gold.transform.localPosition.y;
	}

	public override void readyThePop()
	{
		m_btnOk.setTextStr( StringTable.getString(StringTableKey.POP_OK) );
		m_callBack = null;
		base.readyThePop ();
	}

	protected void onConfirmationYes()
	{
  		// A tap during the open or close animation is ignored; neither the callback nor the close
  		// runs.
  		if( m_isAnimating )
			return;
		if( m_callBack != null )
			m_callBack.Invoke();
		closeThePop();
	}

	public void setPopUpText(int _level, int _energy, int _gold, int _energy2, int _gold2)
	{
		setLevelNumbers (_level);
		m_energy.text = "+ " + _energy;
		m_gold.text = "+ " + _gold;

		// When _energy2 is 0, the energy label moves to m_yPosAlone and the second line is hidden.
		// Otherwise it returns to its recorded y. Gold follows the same rule below.
		if( _energy2 != 0 )
		{
			m_energy.transform.localPosition = new Vector3(m_energy.transform.localPosition.x, m_yPosEnergy, m_energy.transform.localPosition.z);
			m_energy2.gameObject.SetActive(true);
			m_energy2.text = "+ " + _energy2;
		}
		else
		{
			m_energy.transform.localPosition = new Vector3(m_energy.transform.localPosition.x, m_yPosAlone, m_energy.transform.localPosition.z);
			m_energy2.gameObject.SetActive(false);
		}

		if( _gold2 != 0 )
		{
			m_gold.transform.localPosition = new Vector3(m_gold.transform.localPosition.x, m_yPosGold, m_gold.transform.localPosition.z);
			m_gold2.gameObject.SetActive(true);
			m_gold2.text = "+ " + _gold2;
		}
		else
		{
			m_gold.transform.localPosition = new Vector3(m_gold.transform.localPosition.x, m_yPosAlone, m_gold.transform.localPosition.z);
			m_gold2.gameObject.SetActive(false);
		}
	}

	protected void setLevelNumbers(int _level)
	{
		// Level 12 gives tens 1 and ones 2, drawn as "combo_number_1" then "combo_number_2". Level
		// 7 gives tens 0, so only "combo_number_7" is shown and the second sprite is hidden.
		int tens = _level / 10;
		int ones = _level % 10;

		if( tens > 0 )
		{
			m_text1.setSprite("combo_number_" + tens);
			m_text2.gameObject.SetActive(true);
			m_text2.setSprite("combo_number_" + ones);
		}
		else
		{
			m_text1.setSprite("combo_number_" + ones);
			m_text2.gameObject.SetActive(false);
		}

	}

	public override void openThePop()
	{
		base.openThePop ();
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect( Audio.LEVEL_UP );
	}

	public void setTheCallback(GlobalDefination.onVoidFunction _callBack)
	{
		m_callBack = _callBack;
	}

	/// <summary>
	/// Back acts exactly like OK, including the animation guard and the callback.
	/// </summary>
	public override void onBackPressed ()
	{
		onConfirmationYes();
	}
}
