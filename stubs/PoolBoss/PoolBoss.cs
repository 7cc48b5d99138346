// Stand-in for Pool Boss (Dark Tonic's pooling plug-in): spawns clones of prefabs registered by name and reuses despawned ones.
using System.Collections.Generic;
using UnityEngine;

public static class PoolBoss
{
	static readonly Dictionary<string, Transform> s_prefabs = new Dictionary<string, Transform>();
	static readonly Dictionary<string, List<Transform>> s_items = new Dictionary<string, List<Transform>>();

	// Harness: what the editor's pool list did. The prefab is a project asset (no scene change takes it), known by its name.
	public static void RegisterPrefab(Transform _prefab)
	{
		EngineLoop.toAsset(_prefab.gameObject);
		s_prefabs[_prefab.name] = _prefab;
		s_items[_prefab.name] = new List<Transform>();
	}

	public static Transform Spawn(string _name, Vector3 _position, Quaternion _rotation, Transform _parent)
	{
		Transform prefab;
		if (!s_prefabs.TryGetValue(_name, out prefab))
		{
			Debug.LogError("PoolBoss: no prefab named " + _name);
			return null;
		}
		List<Transform> items = s_items[_name];
		items.RemoveAll(t => t == null);
		Transform item = items.Find(t => !t.gameObject.activeSelf);
		if (item == null)
		{
			item = GameObject.Instantiate(prefab.gameObject).transform;
			items.Add(item);
		}
		item.parent = _parent;
		item.position = _position;
		item.localRotation = _rotation;
		item.gameObject.SetActive(true);
		return item;
	}

	public static void Despawn(Transform _item)
	{
		_item.gameObject.SetActive(false);
	}
}
