/*
 * Makes an arrow bob up and down forever. Start records the arrow's local position and its
 * sprite's size, then two iTween moves start each other on completion. The first slides the arrow
 * to a local y of minus half the sprite's height, and the second slides it back to the recorded
 * position. Other code can turn the whole pointer, place it in x and y while keeping its z, or
 * destroy it at once.
 */
using UnityEngine;

public class ArrowPointer : MonoBehaviour {

    public GameObject m_arrow;
	public SpriteRenderer m_arrowSprite;
    protected Vector3 m_arrowOrigin;
	protected Vector3 m_arrowSize;
	// Use this for initialization
    private void Start() 
	{
        m_arrowOrigin = m_arrow.transform.localPosition;
		// The size is read once here, so later scaling of the sprite does not change how far the
		// arrow travels.
		m_arrowSize = m_arrowSprite.bounds.size;
        startAnimation();
	}

    protected void startAnimation()
    {
        iTween.MoveTo(m_arrow, iTween.Hash("position", new Vector3(m_arrow.transform.localPosition.x, -m_arrowSize.y/2, m_arrow.transform.localPosition.z), 
                                                    "time", 0.4f, "easeType", iTween.EaseType.linear, 
                                                    "oncomplete", "completeRunIn", 
                                                    "oncompletetarget", gameObject, 
                                                    "isLocal", true));
    }

    /// <summary>
    /// Each leg calls the other by name on the same object, so the ping-pong never stops until the
    /// object is destroyed.
    /// </summary>
    protected void completeRunIn()
    {
        iTween.MoveTo(m_arrow, iTween.Hash("position", m_arrowOrigin, 
                                                    "time", 0.4f, "easeType", iTween.EaseType.linear, 
                                                    "oncomplete", "startAnimation", 
                                                    "oncompletetarget", gameObject, 
                                                    "isLocal", true));
    }

    public void setArrowRotation(float _rotation)
    {
		// Rotate adds to the current angle, so two calls with 45 leave the pointer turned 90
		// degrees rather than 45.
		gameObject.transform.Rotate(new Vector3(0,0,1),_rotation);
    }

    public void setArrowPosition(Vector3 _position)
    {
        gameObject.transform.position = new Vector3(_position.x, _position.y, gameObject.transform.position.z);
    }

	public void destroyArrow()
	{
		DestroyImmediate(gameObject);
	}
}
