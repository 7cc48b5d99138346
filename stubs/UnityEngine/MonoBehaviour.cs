// Stands in for UnityEngine.MonoBehaviour (coroutines, Invoke) and the coroutine yield types.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_live, m_started;

		// Calls Awake once the object is active, then OnEnable/OnDisable as the behaviour goes live or not.
		internal void refresh()
		{
			if (m_destroyed || !gameObject.m_inScene) return;
			if (gameObject.activeInHierarchy && !m_awoken)
			{
				m_awoken = true;
				EngineLoop.send(this, "Awake");
			}
			bool live = m_enabled && gameObject.activeInHierarchy && !m_destroyed;
			if (live != m_live)
			{
				m_live = live;
				EngineLoop.send(this, live ? "OnEnable" : "OnDisable");
			}
			if (!gameObject.activeInHierarchy) StopAllCoroutines();
		}

		public Coroutine StartCoroutine(IEnumerator _routine) { return start(_routine, null); }
		public Coroutine StartCoroutine(string _method) { return StartCoroutine(_method, null); }
		public Coroutine StartCoroutine(string _method, object _value)
		{
			foreach (MethodInfo m in EngineLoop.methods(GetType(), _method))
			{
				int n = m.GetParameters().Length;
				if (n <= 1 && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
					return start((IEnumerator)m.Invoke(this, n == 0 ? null : new[] { _value }), _method);
			}
			Debug.LogError("Coroutine '" + _method + "' couldn't be started!");
			return null;
		}
		Coroutine start(IEnumerator _routine, string _name)
		{
			if (!gameObject.activeInHierarchy || !gameObject.m_inScene)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return startNested(_routine, _name);
		}
		internal Coroutine startNested(IEnumerator _routine, string _name)
		{
			Coroutine c = new Coroutine { m_owner = this, m_routine = _routine, m_name = _name };
			EngineLoop.s_coroutines.Add(c);
			c.step();
			return c;
		}

		public void StopCoroutine(string _method) { stop(c => c.m_name == _method); }
		public void StopCoroutine(Coroutine _routine) { stop(c => c == _routine); }
		public void StopAllCoroutines() { stop(c => true); }
		void stop(Predicate<Coroutine> _match)
		{
			foreach (Coroutine c in EngineLoop.s_coroutines.ToArray())
				if (ReferenceEquals(c.m_owner, this) && _match(c)) c.finish();
		}

		public void Invoke(string _method, float _time)
		{
			EngineLoop.s_invokes.Add(new EngineLoop.Invocation { m_owner = this, m_method = _method, m_at = Time.time + _time });
		}
		public void CancelInvoke(string _method) { EngineLoop.s_invokes.RemoveAll(i => ReferenceEquals(i.m_owner, this) && i.m_method == _method); }
		public void CancelInvoke() { EngineLoop.s_invokes.RemoveAll(i => ReferenceEquals(i.m_owner, this)); }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// A running coroutine: one step a frame once what it yielded on is over.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_name;
		internal bool m_done;
		object m_wait;
		int m_frame;
		float m_until;

		internal bool ready()
		{
			if (EngineLoop.s_frame <= m_frame) return false;
			if (m_wait is Coroutine c) return c.m_done;
			if (m_wait is AsyncOperation op) return op.isDone;
			// Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
			// on the first frame after the yield. Unity instead resumes WaitForEndOfFrame at the
			// end of the same frame and WaitForFixedUpdate after the next physics step.
			return !(m_wait is WaitForSeconds) || Time.time >= m_until;
		}

		internal void step()
		{
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (m_done) return;
			if (!more)
			{
				finish();
				return;
			}
			m_frame = EngineLoop.s_frame;
			m_wait = m_routine.Current;
			if (m_wait is IEnumerator e2) m_wait = m_owner.startNested(e2, null);
			if (m_wait is WaitForSeconds w) m_until = Time.time + w.m_seconds;
		}

		internal void finish()
		{
			m_done = true;
			EngineLoop.s_coroutines.Remove(this);
		}
	}
}
