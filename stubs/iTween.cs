// Stand-in for the iTween plug-in: each tween is a component on its target, run in Update on scaled time; callbacks go by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutQuad, easeInQuad, easeOutCirc, easeInCirc, easeInBack, easeInCubic, easeOutBounce }
	public enum LoopType { pingPong }

	private enum Kind { Move, Scale, Fade, Punch }

	private static readonly List<iTween> s_tweens = new List<iTween>();

	private GameObject m_go;
	private Hashtable m_args;
	private Kind m_kind;
	private EaseType m_ease;
	private bool m_from, m_local, m_pingPong, m_child, m_running, m_done;
	private float m_time, m_delay, m_elapsed;
	// Move/Scale: the vector; Punch: m_end is the amount; Fade: x = renderer alpha, y = TextMesh alpha.
	private Vector3 m_start, m_end;

	public static Hashtable Hash(params object[] _args)
	{
		Hashtable h = new Hashtable();
		// A trailing key without a value is silently dropped here; iTween's Hash rejects an odd
		// number of arguments and returns null.
		for (int i = 0; i + 1 < _args.Length; i += 2)
			h[_args[i]] = _args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject _target, Hashtable _args) { launch(_target, _args, Kind.Move, false, false); }
	public static void MoveTo(GameObject _target, Vector3 _position, float _time) { MoveTo(_target, Hash("position", _position, "time", _time)); }
	public static void MoveFrom(GameObject _target, Hashtable _args) { launch(_target, _args, Kind.Move, true, false); }
	public static void ScaleTo(GameObject _target, Hashtable _args) { launch(_target, _args, Kind.Scale, false, false); }
	public static void ScaleTo(GameObject _target, Vector3 _scale, float _time) { ScaleTo(_target, Hash("scale", _scale, "time", _time)); }
	public static void ScaleFrom(GameObject _target, Vector3 _scale, float _time) { launch(_target, Hash("scale", _scale, "time", _time), Kind.Scale, true, false); }
	public static void FadeTo(GameObject _target, Hashtable _args) { launch(_target, _args, Kind.Fade, false, false); }
	public static void FadeTo(GameObject _target, float _alpha, float _time) { FadeTo(_target, Hash("alpha", _alpha, "time", _time)); }
	public static void FadeFrom(GameObject _target, Hashtable _args) { launch(_target, _args, Kind.Fade, true, false); }
	public static void FadeFrom(GameObject _target, float _alpha, float _time) { FadeFrom(_target, Hash("alpha", _alpha, "time", _time)); }
	public static void PunchScale(GameObject _target, Vector3 _amount, float _time) { launch(_target, Hash("amount", _amount, "time", _time), Kind.Punch, false, false); }

	public static void Stop(GameObject _target)
	{
		foreach (iTween t in s_tweens.ToArray())
			if (t.m_go == _target)
				t.dispose();
	}

	private static void launch(GameObject _target, Hashtable _args, Kind _kind, bool _from, bool _child)
	{
		s_tweens.RemoveAll(t => t == null);
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in _args)
			a[((string)e.Key).ToLowerInvariant()] = e.Value;
		iTween tw = _target.AddComponent<iTween>();
		s_tweens.Add(tw);
		tw.m_go = _target;
		tw.m_args = a;
		tw.m_kind = _kind;
		tw.m_from = _from;
		tw.m_child = _child;
		tw.m_time = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
		tw.m_delay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		// Only an EaseType value is read, and the fallback is linear; iTween also accepts ease
		// names as strings and defaults to easeOutExpo.
		tw.m_ease = a["easetype"] is EaseType ease ? ease : EaseType.linear;
		tw.m_local = a["islocal"] is bool local && local;
		tw.m_pingPong = a.Contains("looptype");
		Vector3 v;
		if (_kind == Kind.Fade)
		{
			float alpha = Convert.ToSingle(a.Contains("amount") ? a["amount"] : a["alpha"]);
			v = new Vector3(alpha, alpha, 0f);
			// Children are always faded as well; iTween's includechildren option, which can switch
			// this off, is not read here.
			foreach (Transform child in _target.transform)
				launch(child.gameObject, a, _kind, _from, true);
		}
		else
			v = (Vector3)a[_kind == Kind.Move ? "position" : _kind == Kind.Scale ? "scale" : "amount"];
		if (_from)
		{
			tw.m_end = tw.read();
			tw.m_start = v;
			tw.write(v);
		}
		else
			tw.m_end = v;
	}

	private void Update()
	{
		if (m_done)
			return;
		// Tweens always run on scaled time here; iTween's ignoretimescale option is not read.
		float dt = Time.deltaTime;
		if (!m_running)
		{
			if ((m_delay -= dt) > 0f)
				return;
			m_running = true;
			foreach (iTween t in s_tweens.ToArray())
				if (t != this && t.m_go == m_go && t.m_kind == m_kind && t.m_running)
					t.dispose();
			if (!m_from)
				m_start = read();
		}
		m_elapsed += dt;
		float p = m_time > 0f ? m_elapsed / m_time : 1f;
		if (m_pingPong || p < 1f)
		{
			p %= 2f;
			apply(p > 1f ? 2f - p : p);
			callback("onupdate");
			return;
		}
		apply(1f);
		dispose();
		callback("oncomplete");
	}

	private void apply(float _p)
	{
		if (m_kind == Kind.Punch)
			write(m_start + m_end * ((float)Math.Sin(_p * Math.PI * 3.0) * (1f - _p)));
		else
			write(m_start + (m_end - m_start) * ease(_p));
	}

	private float ease(float _t)
	{
		switch (m_ease)
		{
			case EaseType.easeInQuad: return _t * _t;
			case EaseType.easeOutQuad: return _t * (2f - _t);
			case EaseType.easeInCubic: return _t * _t * _t;
			case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1f - _t * _t);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(_t * (2f - _t));
			case EaseType.easeInBack: return _t * _t * (2.70158f * _t - 1.70158f);
			default: return _t;
		}
	}

	private Vector3 read()
	{
		Transform tr = m_go.transform;
		if (m_kind == Kind.Move)
			return m_local ? tr.localPosition : tr.position;
		if (m_kind != Kind.Fade)
			return tr.localScale;
		Renderer r = m_go.GetComponent<Renderer>();
		TextMesh tm = m_go.GetComponent<TextMesh>();
		return new Vector3(r != null ? r.material.color.a : 0f, tm != null ? tm.color.a : 0f, 0f);
	}

	private void write(Vector3 _v)
	{
		Transform tr = m_go.transform;
		if (m_kind == Kind.Move)
		{
			if (m_local)
				tr.localPosition = _v;
			else
				tr.position = _v;
			return;
		}
		if (m_kind != Kind.Fade)
		{
			tr.localScale = _v;
			return;
		}
		Renderer r = m_go.GetComponent<Renderer>();
		if (r != null)
		{
			Color c = r.material.color;
			c.a = _v.x;
			r.material.color = c;
		}
		TextMesh tm = m_go.GetComponent<TextMesh>();
		if (tm != null)
		{
			Color c = tm.color;
			c.a = _v.y;
			tm.color = c;
		}
	}

	private void callback(string _key)
	{
		if (m_child || !(m_args[_key] is string method))
			return;
		GameObject target = m_args[_key + "target"] as GameObject ?? m_go;
		if (m_args.Contains(_key + "params"))
			target.SendMessage(method, m_args[_key + "params"]);
		else
			target.SendMessage(method);
	}

	private void dispose()
	{
		m_done = true;
		s_tweens.Remove(this);
		Destroy(this);
	}
}
