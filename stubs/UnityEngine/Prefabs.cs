// Stand-in harness (not Unity API): builds the objects a scene or prefab held, since scenes and prefabs are not in the code.
// Each serialized field that names a GameObject or a component gets a child object of that name holding it, as the editor wired it.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Prefabs
	{
		// Built inactive, filled, then activated (Awake runs on a whole object); pass _active false for a prefab to register.
		public static T Create<T>(string _name, bool _active = true) where T : Component { return (T)Create(typeof(T), _name, _active); }
		public static Component Create(Type _type, string _name, bool _active = true)
		{
			GameObject g = new GameObject(_name);
			g.SetActive(false);
			Component c = g.AddComponent(_type);
			fill(c, 0);
			if (_active) g.SetActive(true);
			return c;
		}

		static void fill(Component _c, int _depth)
		{
			for (Type t = _c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || (f.GetValue(_c) as Object) != null) continue;
					Type ft = f.FieldType == typeof(Renderer) ? typeof(MeshRenderer) : f.FieldType == typeof(Collider) ? typeof(BoxCollider) : f.FieldType;
					if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Transform))) continue;
					GameObject child = new GameObject(f.Name);
					child.transform.parent = _c.transform;
					if (ft == typeof(GameObject))
					{
						f.SetValue(_c, child);
						continue;
					}
					Component v = child.AddComponent(ft);
					f.SetValue(_c, v);
					// The art is not here: a sprite renderer shows a blank placeholder.
					if (v is SpriteRenderer r) r.sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
					if (_depth < 3 && v is MonoBehaviour) fill(v, _depth + 1);
				}
		}
	}
}
