// Stand-in internals for Object.Instantiate: a deep copy of a GameObject hierarchy, as Unity clones a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloning
	{
		// Instantiate: copies the hierarchy and its components' serialized fields, pointing references inside it at the copies.
		internal static Object clone(Object _original)
		{
			GameObject root = _original as GameObject ?? (_original as Component)?.gameObject;
			if (root == null)
			{
				Object o = _original.memberwiseClone();
				o.name = _original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = copyTree(root, null, map, made);
			copy.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component c && !(c is Transform)) copyFields(c, kv.Value, map);
			foreach (GameObject g in made)
			{
				g.m_inScene = true;
				EngineLoop.s_objects.Add(g);
				foreach (Component c in g.m_components) if (c is MonoBehaviour b) EngineLoop.s_behaviours.Add(b);
			}
			EngineLoop.refresh(copy);
			return (Object)map[_original];
		}

		static GameObject copyTree(GameObject _g, Transform _parent, Dictionary<object, object> _map, List<GameObject> _made)
		{
			GameObject g = new GameObject(_g.name, false) { m_activeSelf = _g.m_activeSelf };
			_made.Add(g);
			Transform t = g.transform, src = _g.transform;
			t.m_localPosition = src.m_localPosition;
			t.m_localRotation = src.m_localRotation;
			t.m_localScale = src.m_localScale;
			// The top copy gets no parent but keeps the original's local position, rotation and
			// scale, whereas Unity's Instantiate keeps the original's world position and rotation,
			// so the two differ for a child of a moved parent.
			t.m_parent = _parent;
			_parent?.m_children.Add(t);
			_map[_g] = g;
			_map[src] = t;
			foreach (Component c in _g.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = g;
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				g.m_components.Add(n);
				_map[c] = n;
			}
			foreach (Transform child in src.m_children) copyTree(child.gameObject, t, _map, _made);
			return g;
		}

		// Game scripts copy what Unity serializes (public or [SerializeField] fields of serializable types); stand-in components copy all.
		static void copyFields(object _src, object _dst, Dictionary<object, object> _map)
		{
			for (Type t = _src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !serializable(f.FieldType, false))) continue;
					f.SetValue(_dst, copyValue(f.GetValue(_src), _map));
				}
			}
		}

		static bool serializable(Type _t, bool _element)
		{
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
			if (_t.IsArray) return !_element && _t.GetArrayRank() == 1 && serializable(_t.GetElementType(), true);
			if (_t.IsGenericType) return !_element && _t.GetGenericTypeDefinition() == typeof(List<>) && serializable(_t.GetGenericArguments()[0], true);
			return serializableClass(_t) && _t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(_t);
		}

		static bool serializableClass(Type _t) { return _t.IsDefined(typeof(SerializableAttribute), false); }

		static object copyValue(object _v, Dictionary<object, object> _map)
		{
			if (_v == null || _v is string || _v.GetType().IsPrimitive || _v.GetType().IsEnum) return _v;
			if (_v is Object o) return _map.TryGetValue(o, out object m) ? m : o;
			if (_v is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(copyValue(a.GetValue(i), _map), i);
				return n;
			}
			if (_v is IList l && _v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(_v.GetType());
				foreach (object e in l) n.Add(copyValue(e, _map));
				return n;
			}
			Type t = _v.GetType();
			if (t.Assembly == typeof(Object).Assembly || !serializableClass(t) || typeof(Delegate).IsAssignableFrom(t)) return _v;
			object copy = t.IsValueType ? _v : Activator.CreateInstance(t, true);
			copyFields(_v, copy, _map);
			return copy;
		}
			// Unity's serializer never leaves a serialized field null: strings, arrays, lists and [Serializable] classes get empty values.
		internal static void fillSerialized(object _target, int _depth = 0)
		{
			for (Type t = _target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(_target) != null || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(_target, string.Empty);
					else if (ft.IsArray) f.SetValue(_target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(_target, Activator.CreateInstance(ft));
					else if (_depth < 4 && ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object v = Activator.CreateInstance(ft);
						// Only four nested levels of [Serializable] objects are made here, so
						// deeper fields stay null, whereas Unity's serializer fills them down to
						// its depth limit of ten.
						fillSerialized(v, _depth + 1);
						f.SetValue(_target, v);
					}
				}
		}
}
}
