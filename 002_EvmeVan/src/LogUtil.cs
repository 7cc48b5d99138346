using UnityEngine;

/// <summary>
/// Logs the concatenated parts to the Unity console only while m_isDebugOn is true.
/// </summary>
public static class LogUtil
{
	public static bool m_isDebugOn = false;

	public static void Log(params object[] _parts)
	{
		if (m_isDebugOn)
		{
			Debug.Log(string.Concat(_parts));
		}
	}
}
