/*
 * Gives each MonoBehaviour subclass T one live instance. Awake keeps the first one and calls its
 * init once, later copies destroy their GameObject, and Instance falls back to searching the
 * scene.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour를 상속받는 Singleton.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	protected static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// If no T exists in the scene, this logs an error and Instance returns null.
				m_Instance = (T) FindObjectOfType(typeof (T));

				if (m_Instance == null)
				{
					Debug.LogError("Missing MonoSingleton: " + typeof(T));
				}
			}

			return m_Instance;
		}
	}

	public static bool isInstanceReady
	{
		get
		{
			return m_Instance != null;
		}
	}

	public static void createInstance()
	{
		m_Instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
	}

	private void Awake()
	{
		if (m_Instance == null || m_Instance == this)
		{
			m_Instance = this as T;
			m_Instance.init();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	protected virtual void init()
	{

	}
	
	private void OnApplicationQuit()
	{
		m_Instance = null;
	}
}
