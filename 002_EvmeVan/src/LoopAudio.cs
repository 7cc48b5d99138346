/// <summary>
/// Names the looped sounds; FP_TIMES_UP is its only value.
/// </summary>
public enum LoopAudio
{
	FP_TIMES_UP,
}
