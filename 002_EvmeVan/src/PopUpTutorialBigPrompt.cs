/*
 * Extends the small tutorial prompt with a title and a picture. Their starting positions are
 * recorded in Awake and restored on each readyThePop, so offsets added during one showing do not
 * carry into the next.
 */
using UnityEngine;

public class PopUpTutorialBigPrompt : PopUpTutorialSmallPrompt
{
	public GameObject m_titleObj;

	public SpriteRenderer m_tutorialPic;

	protected Vector3 m_tutorialPicOriPos;

	protected Vector3 m_titleOriPos;

	protected override void Awake()
	{
		base.Awake();
		m_tutorialPicOriPos = m_tutorialPic.transform.localPosition;
		m_titleOriPos = m_titleObj.transform.localPosition;
	}

	public override void readyThePop()
	{
		base.readyThePop();
		// The picture stays hidden until setTutorialPic supplies a sprite.
		m_tutorialPic.gameObject.SetActive(false);
		m_titleObj.SetActive(true);
		m_tutorialPic.transform.localPosition = m_tutorialPicOriPos;
		m_titleObj.transform.localPosition = m_titleOriPos;
	}

	public void setTutorialPic(Sprite _sprite)
	{
		m_tutorialPic.gameObject.SetActive(true);
		m_tutorialPic.sprite = _sprite;
	}

	public void setTutorialPicOffsetPos(Vector3 _vec)
	{
		m_tutorialPic.gameObject.transform.localPosition += _vec;
	}

	public void setTitleOffsetPos(Vector3 _vec)
	{
		m_titleObj.transform.localPosition += _vec;
	}

	public void setTextMeshPositionLower()
	{
		// Shifts the text 25 units down in world space on each call; the base readyThePop restores
		// its local position.
		m_textMesh.gameObject.transform.position -= new Vector3(0f, 25f, 0f);
	}

	public void setTitle(string _titleStr)
	{
		// An empty title hides the title object and moves the text up to the title's world y,
		// taking its place.
		if (_titleStr == string.Empty)
		{
			m_titleObj.SetActive(false);
			Vector3 position = m_textMesh.gameObject.transform.position;
			position.y = m_titleObj.transform.position.y;
			m_textMesh.gameObject.transform.position = position;
		}
		else
		{
			m_titleObj.GetComponent<TextMesh>().text = _titleStr;
		}
	}
}
