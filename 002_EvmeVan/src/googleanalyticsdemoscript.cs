/*
 * Demo screen for the analytics agent. An immediate-mode GUI lets the user pick a screen,
 * category, action and label from fixed lists and type an integer value, then sends them through
 * GAAgent.Instance. Choosing a screen logs it at once; the other choices are sent only when Submit
 * Event is pressed. A GAAgent must have woken first, because its Instance is not created on
 * demand.
 */
using UnityEngine;
using System;

public class googleanalyticsdemoscript : MonoBehaviour
{
	private const string GA_KEY = "YOUR_GA_TRACKING_ID";
	protected string m_message;
	protected int m_selectedScreen;
	protected int m_selectedCat;
	protected int m_selectedAction;
	protected int m_selectedLabel;
	protected int m_eventValue;

	protected string[] m_screenNames = { "MainMenu", "InGame", "Shop", "EndGame"};
	protected string[] m_catNames = { "Coin", "Gem", "Zone", "Weapon"};
	protected string[] m_actionNames = { "Buy", "Use", "Unlock", "Upgrade"};
	protected string[] m_labelNames = { "CoinPack1", "CoinPack2", "GemPack1", "GemPack2", "CoralBay", "Frozen", "Weapon1", "Weapon2"};

	// Use this for initialization
	void Start()
	{
		// Logs the first screen at start so the initial view is recorded before any selection. The
		// action index is not set here and keeps its default of 0.
		m_selectedScreen = 0;
		GAAgent.Instance.setScreenName (m_screenNames [m_selectedScreen]);
		m_selectedCat = 0;
		m_selectedLabel = 0;
		m_eventValue = 1;
	}


	/// <summary>
	/// Runs on every GUI event. Each SelectionGrid returns the clicked index, and a change is
	/// detected by comparing it with the stored one. The grids lay out three buttons per row.
	/// </summary>
	void OnGUI()
	{
		GUILayout.BeginArea( new Rect( 0, 0, Screen.width, Screen.height ) );
		GUILayout.FlexibleSpace();
		if (!string.IsNullOrEmpty(m_message))
		{
			GUILayout.Label(m_message);
		}

		GUILayout.Label("Screen : " + m_screenNames [m_selectedScreen] );
		int selected = GUILayout.SelectionGrid( m_selectedScreen, m_screenNames, 3, GUILayout.Height( 50 ) );
		if( selected != m_selectedScreen ) {
			m_selectedScreen = selected;
			m_message = "Screen Changed to : " + m_screenNames[m_selectedScreen];
			GAAgent.Instance.setScreenName (m_screenNames [m_selectedScreen]);
		}

		GUILayout.Label("Category : " + m_catNames [m_selectedCat] );
		selected = GUILayout.SelectionGrid( m_selectedCat, m_catNames, 3, GUILayout.Height( 50 ) );
		if( selected != m_selectedCat ) {
			m_selectedCat = selected;
			m_message = "Category Changed to : " + m_catNames[m_selectedCat];
		}

		GUILayout.Label("Action : " + m_actionNames [m_selectedAction] );
		selected = GUILayout.SelectionGrid( m_selectedAction, m_actionNames, 3, GUILayout.Height( 50 ) );
		if( selected != m_selectedAction ) {
			m_selectedAction = selected;
			m_message = "Action Changed to : " + m_actionNames[m_selectedAction];
		}

		GUILayout.Label("Label : " + m_labelNames [m_selectedLabel] );
		selected = GUILayout.SelectionGrid( m_selectedLabel, m_labelNames, 3, GUILayout.Height( 75 ) );
		if( selected != m_selectedLabel ) {
			m_selectedLabel = selected;
			m_message = "Label Changed to : " + m_labelNames[m_selectedLabel];
		}

		GUILayout.BeginHorizontal ();
		GUILayout.Label("Event Value: ");
		int eventValue;
		// The field is capped at 9 characters, so any accepted number fits in an int. A failed
		// parse, such as an empty field or a lone minus sign, leaves 0, which the field then
		// shows. The value widens to long for sendEvent.
		int.TryParse( GUILayout.TextField(m_eventValue.ToString(), 9, GUILayout.Height (30)), out eventValue );
		m_eventValue = eventValue;
		GUILayout.EndHorizontal ();

		if (GUILayout.Button ("Submit Event", GUILayout.Height (30))) {
			m_message = "Submit Event";
			GAAgent.Instance.sendEvent(m_catNames[m_selectedCat], m_actionNames[m_selectedAction], m_labelNames[m_selectedLabel], m_eventValue);
		}

		if( GUILayout.Button( "Quit", GUILayout.Height (30) ) ) {
		    Application.Quit();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();

	}
}
