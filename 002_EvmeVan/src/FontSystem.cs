/*
 * Keeps a lazily created single instance with a cache of one Font per font definition and a list
 * of change listeners. getFont creates and stores a new Font the first time a definition is asked
 * for; init empties the cache. invokeFontChange calls the registered listeners in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontSystem
{
	public static FontSystem getInstance()
	{
		if (m_instance == null)
			m_instance = new FontSystem();
		return m_instance;
	}

	public void init()
	{
		m_fonts.Clear();
	}

	public Font getFont(GlobalDefination.FontDefination _defination)
	{
		Font font;
		if (!m_fonts.TryGetValue(_defination, out font))
		{
			// On a miss, the new Font is stored, so later calls for the same definition return the
			// same object until init clears the cache.
			font = new Font();
			m_fonts[_defination] = font;
		}
		return font;
	}

	public void registerCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callbacks.Add(_callback);
	}

	public void unRegisterCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callbacks.Remove(_callback);
	}

	public void invokeFontChange()
	{
		// The loop runs over a copy, so listeners can register or unregister during it. The
		// Contains check skips a listener removed by an earlier one in the same pass.
		foreach (GlobalDefination.onVoidFunction callback in m_callbacks.ToArray())
		{
			if (m_callbacks.Contains(callback))
				callback();
		}
	}

	protected Dictionary<GlobalDefination.FontDefination, Font> m_fonts = new Dictionary<GlobalDefination.FontDefination, Font>();
	protected List<GlobalDefination.onVoidFunction> m_callbacks = new List<GlobalDefination.onVoidFunction>();
	protected static FontSystem m_instance = null;
}
