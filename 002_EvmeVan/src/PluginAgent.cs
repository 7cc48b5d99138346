using UnityEngine;
using System;
using System.Collections.Generic;
using PelroLia.MetroCommon;

/// <summary>
/// The phone's native dialog, through the dialog plug-in (PelroLia.MetroCommon.Common).
/// The plug-in answers from the phone's side; as a native reply does, the answer reaches the game in the next frame.
/// </summary>
public class PluginAgent : MonoBehaviour
{
	protected static PluginAgent m_instance;

	protected List<Action> m_answers = new List<Action>();

	public static PluginAgent Instance
	{
		get
		{
			if (m_instance == null)
			{
				createInstanceIfNeed();
			}
			return m_instance;
		}
	}

	public static void createInstanceIfNeed()
	{
		if (m_instance == null)
		{
			// An existing "Plugins" object is reused. DontDestroyOnLoad keeps it, with the queue,
			// across scene loads.
			GameObject plugin = GameObject.Find("Plugins");
			if (plugin == null)
			{
				plugin = new GameObject("Plugins");
			}
			DontDestroyOnLoad(plugin);
			m_instance = plugin.AddComponent<PluginAgent>();
		}
	}

	// a message with one button; _onOk may be null
	public void callDialogBox(string _title, string _msg, string _okLabel, GlobalDefination.onVoidFunction _onOk, bool _cancelable)
	{
		// The answer is only queued here, under the lock. _onOk runs later from Update, on Unity's
		// main thread.
		Common.ShowMessageDialog(_title, _msg, _okLabel, () => { lock (m_answers) m_answers.Add(() =>
		{
			if (_onOk != null)
				_onOk();
		}); });
	}

	// a question with two buttons: _callback(true) for the first
	public void callDialogBox(string _title, string _msg, string _yesLabel, string _noLabel, GlobalDefination.onBoolFunction _callback, bool _cancelable)
	{
		Common.ShowOptionDialog(_title, _msg, _yesLabel, _noLabel, (bool _yes) => { lock (m_answers) m_answers.Add(() =>
		{
			if (_callback != null)
				_callback(_yes);
		}); });
	}

	void Update()
	{
		// Count is read without the lock. An answer queued just after this check runs in the next
		// frame.
		if (m_answers.Count == 0)
			return;

		Action[] answers;
		lock (m_answers)
		{
			// The queue is copied and cleared under the lock and the answers run outside it. An
			// answer that opens another dialog can then queue without blocking, and its reply
			// comes in a later frame.
			answers = m_answers.ToArray();
			m_answers.Clear();
		}
		for (int i = 0; i < answers.Length; i++)
		{
			answers[i]();
		}
	}
}
