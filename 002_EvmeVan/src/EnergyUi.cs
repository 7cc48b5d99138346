using UnityEngine;

/*
 * The hive HUD's energy: what is left, and a blinking warning while it runs low.
 */
public class EnergyUi : MonoBehaviour
{
	/// <summary>
	/// The warning shows from 10 energy left downward.
	/// </summary>
	private const int WARN_ENERGY = 10;

	public TextMesh m_energyText;
	public GameObject m_warnObject;

	protected bool m_isWarning = false;

	void Awake()
	{
		m_warnObject.SetActive(false);
	}

	public void updateEnergy()
	{
		m_energyText.text = PlayerSystem.getInstance().getGameData().getEnergyLeft().ToString("N0");
	}

	public void checkEnergyNeedWarn()
	{
		bool needWarn = PlayerSystem.getInstance().getGameData().getEnergyLeft() <= WARN_ENERGY;
		// Work happens only when the warning state flips, so repeated calls don't restart the
		// blinking loop.
		if (needWarn == m_isWarning)
		{
			return;
		}

		m_isWarning = needWarn;
		iTween.Stop(m_warnObject);
		m_warnObject.SetActive(needWarn);
		if (needWarn)
		{
			// The alpha swings toward 0.2 and back every half second until iTween.Stop is called.
			iTween.FadeTo(m_warnObject, iTween.Hash("alpha", 0.2f, "time", 0.5f, "looptype", iTween.LoopType.pingPong));
		}
	}
}
