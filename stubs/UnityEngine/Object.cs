// Stands in for UnityEngine.Object and GameObject: names, Destroy, Instantiate (a deep clone), the component list and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool alive(Object _o) { return !(_o is null) && !_o.m_destroyed; }
		public static implicit operator bool(Object _o) { return alive(_o); }
		public static bool operator ==(Object _a, Object _b) { return alive(_a) && alive(_b) ? ReferenceEquals(_a, _b) : alive(_a) == alive(_b); }
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }

		public static void Destroy(Object _o) { EngineLoop.destroyLater(_o); }
		public static void DestroyImmediate(Object _o) { EngineLoop.destroyNow(_o); }
		public static T Instantiate<T>(T _original) where T : Object { return (T)Cloning.clone(_original); }
		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			Object o = Cloning.clone(_original);
			Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
			t.position = _position;
			// The rotation is written as the local rotation, while Unity sets it as the world
			// rotation; the two differ when the clone has a rotated parent.
			t.localRotation = _rotation;
			return o;
		}
		internal Object memberwiseClone() { return (Object)MemberwiseClone(); }

		public static void DontDestroyOnLoad(Object _o)
		{
			GameObject g = _o as GameObject ?? (_o as Component)?.gameObject;
			if (g != null) g.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type _type)
		{
			foreach (GameObject g in EngineLoop.s_objects)
			{
				if (!g.activeInHierarchy) continue;
				if (_type.IsInstanceOfType(g)) return g;
				Component c = g.GetComponent(_type);
				if (c != null) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_inScene, m_dontDestroy;
		Transform m_transform;

		internal GameObject(string _name, bool _inScene)
		{
			name = _name;
			m_transform = new Transform { m_gameObject = this };
			m_components.Add(m_transform);
			m_inScene = _inScene;
			if (_inScene) EngineLoop.s_objects.Add(this);
		}
		public GameObject(string _name) : this(_name, true) { }
		public GameObject(string _name, params Type[] _components) : this(_name, true)
		{
			foreach (Type t in _components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool _value)
		{
			if (m_activeSelf == _value) return;
			m_activeSelf = _value;
			EngineLoop.refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type _type)
		{
			foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_type) == null) AddComponent(r.m_type);
			Component c = (Component)Activator.CreateInstance(_type, true);
			Cloning.fillSerialized(c);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour b && m_inScene)
			{
				EngineLoop.s_behaviours.Add(b);
				b.refresh();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (c is T t && !c.m_destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_components) if (_type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public static GameObject Find(string _name)
		{
			// Only the whole name is compared; Unity's GameObject.Find also accepts a
			// slash-separated path through the hierarchy.
			foreach (GameObject g in EngineLoop.s_objects) if (g.name == _name && g.activeInHierarchy) return g;
			return null;
		}

		public void SendMessage(string _method) { EngineLoop.sendMessage(this, _method, false, null); }
		public void SendMessage(string _method, object _value) { EngineLoop.sendMessage(this, _method, true, _value); }
	}
}
