// Stand-in for HOTween's Tweener: tweens float, Vector3 and Color properties or fields of any object by reflection.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		internal readonly object m_target;
		internal readonly TweenParms m_parms;
		private readonly float m_duration;
		private readonly object[] m_start, m_end;
		private float m_elapsed;
		private bool m_started;

		internal Tweener(object _target, float _duration, TweenParms _parms, bool _from)
		{
			m_target = _target;
			m_duration = _duration;
			m_parms = _parms;
			int n = _parms.m_props.Count;
			m_start = new object[n];
			m_end = new object[n];
			for (int i = 0; i < n; i++)
			{
				m_end[i] = _parms.m_props[i].Value;
				if (_from)
				{
					m_start[i] = m_end[i];
					m_end[i] = value(i, null);
					value(i, m_start[i]);
				}
			}
			m_started = _from;
		}

		// Advances by _dt; true once Delay + duration have passed and the end values are set.
		internal bool step(float _dt)
		{
			m_elapsed += _dt * m_parms.m_timeScale;
			if (m_elapsed < m_parms.m_delay)
				return false;
			if (!m_started)
			{
				m_started = true;
				for (int i = 0; i < m_start.Length; i++)
					m_start[i] = value(i, null);
			}
			float p = m_duration > 0f ? Math.Min(1f, (m_elapsed - m_parms.m_delay) / m_duration) : 1f;
			float e = p;
			// Only EaseOutElastic is shaped in this stub; every other EaseType falls back to
			// linear, unlike HOTween, which applies each ease curve.
			if (m_parms.m_ease == EaseType.EaseOutElastic && p < 1f)
				e = (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			for (int i = 0; i < m_start.Length; i++)
				value(i, lerp(m_start[i], m_end[i], e));
			return p >= 1f;
		}

		// Gets the member when _set is null, else sets it.
		private object value(int _i, object _set)
		{
			string name = m_parms.m_props[_i].Key;
			PropertyInfo p = m_target.GetType().GetProperty(name);
			FieldInfo f = p == null ? m_target.GetType().GetField(name) : null;
			if (_set == null)
				return p != null ? p.GetValue(m_target) : f.GetValue(m_target);
			if (p != null)
				p.SetValue(m_target, _set);
			else
				f.SetValue(m_target, _set);
			return _set;
		}

		/// <summary>
		/// Only float, Vector3 and Color are handled here; any other type reaches the Color cast
		/// and throws, whereas HOTween has plugins for more types.
		/// </summary>
		private static object lerp(object _a, object _b, float _t)
		{
			if (_a is float fa)
				return fa + (Convert.ToSingle(_b) - fa) * _t;
			if (_a is Vector3 va)
			{
				Vector3 vb = (Vector3)_b;
				return new Vector3(va.x + (vb.x - va.x) * _t, va.y + (vb.y - va.y) * _t, va.z + (vb.z - va.z) * _t);
			}
			Color ca = (Color)_a, cb = (Color)_b;
			return new Color(ca.r + (cb.r - ca.r) * _t, ca.g + (cb.g - ca.g) * _t, ca.b + (cb.b - ca.b) * _t, ca.a + (cb.a - ca.a) * _t);
		}
	}
}
