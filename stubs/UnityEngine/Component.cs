// Stands in for UnityEngine.Component, Behaviour and Transform (a parent/child tree whose positions and scales compose).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public void SendMessage(string _method) { m_gameObject.SendMessage(_method); }
		public void SendMessage(string _method, object _value) { m_gameObject.SendMessage(_method, _value); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				(this as MonoBehaviour)?.refresh();
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition, m_localScale = Vector3.one;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.inverse(value); }
		}

		public Vector3 TransformPoint(Vector3 _p)
		{
			// Rotation is ignored: at each level the point is only scaled and then offset, whereas
			// Unity's TransformPoint also rotates it, so results differ once any localRotation is
			// set.
			Vector3 p = new Vector3(_p.x * m_localScale.x, _p.y * m_localScale.y, _p.z * m_localScale.z) + m_localPosition;
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}
		internal Vector3 inverse(Vector3 _world)
		{
			Vector3 q = (m_parent == null ? _world : m_parent.inverse(_world)) - m_localPosition;
			return new Vector3(div(q.x, m_localScale.x), div(q.y, m_localScale.y), div(q.z, m_localScale.z));
		}
		static float div(float _a, float _b) { return _b == 0f ? 0f : _a / _b; }
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_parent == null ? Vector3.one : m_parent.lossyScale;
				return new Vector3(s.x * m_localScale.x, s.y * m_localScale.y, s.z * m_localScale.z);
			}
		}

		// Unity keeps the world position and scale when the parent changes.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (m_parent == value) return;
				Vector3 pos = position, scale = lossyScale;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
				position = pos;
				EngineLoop.refresh(gameObject);
			}
		}

		public Transform Find(string _name)
		{
			// Only direct children whose whole name matches are found; Unity's Transform.Find also
			// takes a slash-separated path to deeper descendants.
			foreach (Transform t in m_children) if (t.name == _name) return t;
			return null;
		}

		public void Rotate(Vector3 _axis, float _angle) { m_localRotation = Quaternion.mul(m_localRotation, Quaternion.angleAxis(_angle, _axis)); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public void DetachChildren()
		{
			foreach (Transform t in m_children.ToArray()) t.parent = null;
		}
	}
}
