using UnityEngine;

// the arrow from the magnet to the finger while a target is chosen;
// its art is a unit quad pointing up with its pivot at its base, so its y scale is its length
public class MagnetArrow : MonoBehaviour
{
	protected Vector3 m_oriScale;

	void Awake()
	{
		m_oriScale = transform.localScale;
	}

	public void activateMagnetArrow()
	{
		gameObject.SetActive(true);
	}

	public void updateMagnetArrow(Vector3 _target)
	{
		Vector3 _diff = _target - transform.position;
		_diff.z = 0f;
		float _angle = (float)(System.Math.Atan2(_diff.y, _diff.x) * 180.0 / System.Math.PI) - 90f;
		transform.localRotation = Quaternion.identity;
		transform.Rotate(new Vector3(0f, 0f, 1f), _angle);
		transform.localScale = new Vector3(m_oriScale.x, _diff.magnitude, m_oriScale.z);
	}

	public void deactivateMagnetArrow()
	{
		gameObject.SetActive(false);
	}
}
