/*
 * Keeps one persistent analytics component for the game and passes screen, event, dispatch and
 * purchase calls to a GoogleAnalyticsV3 component cloned from the GAV3 prefab. Awake sets up the
 * shared instance. Every public method then checks m_runnable, so on platforms other than Android
 * and iOS each call does nothing.
 */
using UnityEngine;

public class GAAgent : MonoBehaviour
{
#region CONSTS
	private const string STORE_NAME = "GooglePlay";
#endregion

#region Instance
	protected static GAAgent m_instance = null;
	public UnityEngine.GameObject GAV3;
	protected GoogleAnalyticsV3 m_analytics;
	protected bool m_runnable;

	public static GAAgent Instance
	{
		get
		{
			return m_instance;
		}
	}
#endregion

	/// <summary>
	/// The first agent to wake becomes the shared instance and survives scene loads. Any later copy
	/// destroys its own GameObject, so the analytics clone is only made once.
	/// </summary>
	void Awake()
	{
		if (m_instance == null) 
		{
			m_instance = this;
			// keep the gameobject in stage
			DontDestroyOnLoad(gameObject);
			m_analytics = Instantiate(GAV3).GetComponent<GoogleAnalyticsV3>();

			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				m_runnable = true;
			}
		} 
		else 
		{
			Destroy (this.gameObject);
		}
	}

	public void setScreenName( string _name )
	{
		if ( m_runnable ) {
			m_analytics.LogScreen (_name);
		}
	}

	public void sendEvent( string _category, 
	                      string _action,
	                      string _label,
	                      long _value )
	{
		if ( m_runnable ) {
			m_analytics.LogEvent (_category, _action, _label, _value);
		}
	}

	public void manualDisptachEvents()
	{
		if ( m_runnable ) {
			m_analytics.DispatchHits ();
		}
	}

	public void sendEcommerceEvent( string _transId,
	                              string _productName,
	                              string _sku,
	                              string _cat,
	                              string _code,
	                              double _revenue,
	                              double _tax,
	                              double _shipping,
	                              double _price )
	{
		if ( m_runnable ) {
			// Records one transaction under STORE_NAME, then one item line with quantity 1. Both
			// share _transId and _code; _revenue goes only to the transaction and _price only to
			// the item.
			m_analytics.LogTransaction (	_transId, STORE_NAME, 
			                            _revenue, _tax, _shipping, _code );

			m_analytics.LogItem ( _transId, _productName, _sku, _cat, 
			                     _price, 1, _code );
		}
	}
}
