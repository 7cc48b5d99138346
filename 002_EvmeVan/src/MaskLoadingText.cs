/*
 * Shows the loading text only while the component is enabled, and clears it when disabled. Every
 * DOT_TIME seconds Update adds one more dot, wrapping after MAX_DOTS.
 */
using UnityEngine;

// the text on the loading mask: shown while enabled, its dots counting up
[RequireComponent(typeof(TextMesh))]
public class MaskLoadingText : MonoBehaviour
{
	private const float DOT_TIME = 0.3f;
	private const int MAX_DOTS = 3;

	protected TextMesh m_textMesh;
	protected string m_loadingStr = "LOADING";
	protected int m_dotCount;
	protected float m_timer;

	void Awake()
	{
		m_textMesh = GetComponent<TextMesh>();
		m_textMesh.text = string.Empty;
	}

	public void setLoadingText(string _str)
	{
		m_loadingStr = _str;
	}

	void OnEnable()
	{
		m_dotCount = 0;
		m_timer = 0f;
		m_textMesh.text = m_loadingStr;
	}

	void OnDisable()
	{
		m_textMesh.text = string.Empty;
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer < DOT_TIME)
			return;
		m_timer = 0f;
		// The count cycles 0, 1, 2, 3, 0, so the text goes "LOADING", "LOADING.", "LOADING..",
		// "LOADING...", then back. Resetting the timer to 0 drops any overshoot past 0.3 s.
		m_dotCount = (m_dotCount + 1) % (MAX_DOTS + 1);
		m_textMesh.text = m_loadingStr + new string('.', m_dotCount);
	}
}
