// Stand-in for CFX_SpawnSystem (Cartoon FX's effect pool): hands out clones of a prefab, reusing inactive ones.
using System.Collections.Generic;
using UnityEngine;

public static class CFX_SpawnSystem
{
	static readonly Dictionary<GameObject, List<GameObject>> s_pools = new Dictionary<GameObject, List<GameObject>>();

	public static GameObject GetNextObject(GameObject _prefab, bool _activate)
	{
		List<GameObject> pool;
		if (!s_pools.TryGetValue(_prefab, out pool))
			s_pools[_prefab] = pool = new List<GameObject>();
		pool.RemoveAll(o => o == null);
		GameObject obj = pool.Find(o => !o.activeSelf);
		if (obj == null)
		{
			obj = GameObject.Instantiate(_prefab);
			pool.Add(obj);
		}
		obj.SetActive(_activate);
		return obj;
	}
}
