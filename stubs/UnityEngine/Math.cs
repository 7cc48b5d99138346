// Stands in for UnityEngine's value types and math helpers: Vector2/3, Quaternion, Color, Rect, Bounds, Mathf, Random.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }
	}

	[Serializable]
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static float SqrMagnitude(Vector3 _v) { return _v.x * _v.x + _v.y * _v.y + _v.z * _v.z; }
		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static bool operator ==(Vector3 _a, Vector3 _b) { return SqrMagnitude(_a - _b) < 1e-10f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }
	}

	[Serializable]
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
		internal static Quaternion angleAxis(float _deg, Vector3 _axis)
		{
			float m = _axis.magnitude, h = _deg * (float)Math.PI / 360f, s = m > 0f ? (float)Math.Sin(h) / m : 0f;
			return new Quaternion(_axis.x * s, _axis.y * s, _axis.z * s, (float)Math.Cos(h));
		}
		internal static Quaternion mul(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y, _a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x, _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}
	}

	[Serializable]
	public struct Color
	{
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
	}

	[Serializable]
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float _x, float _y, float _w, float _h) { x = _x; y = _y; width = _w; height = _h; }
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 _center, Vector3 _size) { center = _center; size = _size; }
	}

	public static class Mathf
	{
		public static float Floor(float _f) { return (float)Math.Floor(_f); }
		public static int Abs(int _v) { return Math.Abs(_v); }
		public static float Abs(float _v) { return Math.Abs(_v); }
		public static int Max(int _a, int _b) { return Math.Max(_a, _b); }
		public static int Min(int _a, int _b) { return Math.Min(_a, _b); }
		public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
	}

	public static class Random
	{
		static System.Random s_rng = new System.Random();
		// int: max excluded; float: max included, as in Unity.
		public static int Range(int _min, int _max) { return _min >= _max ? _min : s_rng.Next(_min, _max); }
		public static float Range(float _min, float _max) { return _min + (float)(s_rng.Next() / (double)(int.MaxValue - 1)) * (_max - _min); }
	}
}
