/*
 * Shows a short reward notice over any scene. setTheContents fills the text, and startAnimate
 * shows the object and scales it up from zero to the scale taken in Awake. onScaleInDone waits
 * STAY_TIME and scales it back to zero, and onScaleOutDone restores the scale and hides it. iTween
 * calls these by their string names on this object.
 */
using UnityEngine;

/*
 * The reward pop-in over any scene (GameSystem.m_popInPop): "you got X" scales in, stays a moment, scales out and hides.
 */
public class PopInPop : MonoBehaviour
{
	private const float SCALE_TIME = 0.3f;
	/// <summary>
	/// On screen for 0.3 + 1.2 + 0.3 = 1.8 s in all.
	/// </summary>
	private const float STAY_TIME = 1.2f;

	public TextMesh m_contentText;

	protected Vector3 m_oriScale;

	void Awake()
	{
		m_oriScale = transform.localScale;
	}

	public void setTheContents(ItemID _itemId, int _amount)
	{
		m_contentText.text = getContentStr(_itemId, _amount);
	}

	public void setTheContents(LuckyPackEntry[] _entries)
	{
		string contents = string.Empty;
		for (int i = 0; i < _entries.Length; i++)
		{
			if (i > 0)
				contents += "\n";
			contents += getContentStr(_entries[i].m_itemId, _entries[i].m_itemAmount);
		}
		m_contentText.text = contents;
	}

	public void startAnimate()
	{
		// Stops any running tween first, so a new call during an animation starts over instead of
		// running alongside the old one.
		iTween.Stop(gameObject);
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", m_oriScale, "time", SCALE_TIME, "oncomplete", "onScaleInDone", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeOutQuad));
	}

	private void onScaleInDone()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", SCALE_TIME, "delay", STAY_TIME, "oncomplete", "onScaleOutDone", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeInQuad));
	}

	private void onScaleOutDone()
	{
		// Restores the designed scale so the hidden object is not left at zero.
		transform.localScale = m_oriScale;
		gameObject.SetActive(false);
	}

	// "+500 GOLD": the inventory's item names; the sparks have none there
	protected string getContentStr(ItemID _itemId, int _amount)
	{
		string itemName;
		if (_itemId == ItemID.FP_EXENTRY)
			itemName = StringTable.getString(321);
		else
			itemName = PlayerSystem.getInstance().getInventory().getItemName(_itemId);

		// "N0" groups thousands: 1500 gold shows as "+1,500 GOLD" where the culture uses commas.
		return "+" + _amount.ToString("N0") + " " + itemName.ToUpper();
	}
}
