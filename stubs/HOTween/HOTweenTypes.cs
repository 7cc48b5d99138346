// Stand-in for HOTween's enums and callback delegate, with the values the game names.
namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutElastic }

	public enum UpdateType { TimeScaleIndependentUpdate }

	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}
