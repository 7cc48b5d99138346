// Stand-in for HOTween's static API: a hidden DontDestroyOnLoad driver advances every tween in its Update.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		private static HOTween s_driver;
		private static readonly List<Tweener> s_tweens = new List<Tweener>();

		public static Tweener To(object _target, float _duration, string _prop, object _endValue)
		{
			return To(_target, _duration, new TweenParms().Prop(_prop, _endValue));
		}

		public static Tweener To(object _target, float _duration, TweenParms _parms)
		{
			return add(new Tweener(_target, _duration, _parms, false));
		}

		public static Tweener From(object _target, float _duration, TweenParms _parms)
		{
			return add(new Tweener(_target, _duration, _parms, true));
		}

		public static int Complete(object _target)
		{
			List<Tweener> list = s_tweens.FindAll(t => t.m_target == _target);
			foreach (Tweener t in list)
			{
				t.step(float.MaxValue);
				finish(t);
			}
			return list.Count;
		}

		public static int Kill(object _target)
		{
			return s_tweens.RemoveAll(t => t.m_target == _target);
		}

		public static bool IsTweening(object _target)
		{
			return s_tweens.Exists(t => t.m_target == _target);
		}

		private static Tweener add(Tweener _tween)
		{
			if (s_driver == null)
			{
				s_tweens.Clear();
				GameObject go = new GameObject("HOTween");
				DontDestroyOnLoad(go);
				s_driver = go.AddComponent<HOTween>();
			}
			s_tweens.Add(_tween);
			return _tween;
		}

		private static void finish(Tweener _tween)
		{
			s_tweens.Remove(_tween);
			if (_tween.m_parms.m_onComplete != null)
				_tween.m_parms.m_onComplete();
		}

		private void Update()
		{
			foreach (Tweener t in s_tweens.ToArray())
			{
				if (!s_tweens.Contains(t))
					continue;
				if (t.m_target is Object o && o == null)
					s_tweens.Remove(t);
				else if (t.step(t.m_parms.m_unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
					finish(t);
			}
		}
	}
}
