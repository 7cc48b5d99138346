// Stand-in for HOTween's TweenParms: the chained settings of one tween.
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> m_props = new List<KeyValuePair<string, object>>();
		internal EaseType m_ease;
		internal float m_delay;
		internal float m_timeScale = 1f;
		internal bool m_unscaled;
		internal TweenDelegate.TweenCallback m_onComplete;

		public TweenParms Prop(string _name, object _endValue)
		{
			m_props.Add(new KeyValuePair<string, object>(_name, _endValue));
			return this;
		}

		public TweenParms Ease(EaseType _ease)
		{
			m_ease = _ease;
			return this;
		}

		public TweenParms Delay(float _delay)
		{
			m_delay = _delay;
			return this;
		}

		public TweenParms TimeScale(float _timeScale)
		{
			m_timeScale = _timeScale;
			return this;
		}

		public TweenParms UpdateType(UpdateType _type)
		{
			// Only unscaled time is kept; tweens all step in Update, though HOTween also has
			// LateUpdate and FixedUpdate.
			m_unscaled = _type == Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback _callback)
		{
			m_onComplete = _callback;
			return this;
		}
	}
}
