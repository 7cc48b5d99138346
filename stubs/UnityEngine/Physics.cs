// Stands in for UnityEngine's Ray, RaycastHit and Physics.Raycast: a straight ray against the box colliders of active objects.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 _origin, Vector3 _direction) { origin = _origin; direction = _direction; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		// The ray runs along +z (the orthographic camera's view); the nearest box in front of its origin is hit.
		public static bool Raycast(Ray _ray, out RaycastHit _hit)
		{
			_hit = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject g in EngineLoop.s_objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_components)
				{
					if (!(c is BoxCollider box) || c.m_destroyed || !box.enabled) continue;
					Vector3 p = g.transform.position, s = g.transform.lossyScale;
					float hx = Math.Abs(box.size.x * s.x) / 2f, hy = Math.Abs(box.size.y * s.y) / 2f, front = p.z - Math.Abs(box.size.z * s.z) / 2f;
					float d = front - _ray.origin.z;
					if (Math.Abs(_ray.origin.x - p.x) > hx || Math.Abs(_ray.origin.y - p.y) > hy || d < 0f || d > best) continue;
					best = d;
					_hit = new RaycastHit { collider = box };
				}
			}
			return _hit.collider != null;
		}
	}
}
