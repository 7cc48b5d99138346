// Stand-in for Google Analytics for Unity (GoogleAnalyticsV3): sends nothing, only keeps a list of what was logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public List<string> logged = new List<string>();

	/// <summary>
	/// Hits are only added to logged here; the real plug-in sends them to Google Analytics.
	/// </summary>
	public void LogScreen(string _title)
	{
		logged.Add("screen " + _title);
	}

	public void LogEvent(string _category, string _action, string _label, long _value)
	{
		logged.Add(string.Join(" ", "event", _category, _action, _label, _value));
	}

	public void DispatchHits()
	{
		logged.Add("dispatch");
	}

	public void LogTransaction(string _id, string _affiliation, double _revenue, double _tax, double _shipping, string _currency)
	{
		logged.Add(string.Join(" ", "transaction", _id, _affiliation, _revenue, _tax, _shipping, _currency));
	}

	public void LogItem(string _id, string _name, string _sku, string _category, double _price, long _quantity, string _currency)
	{
		logged.Add(string.Join(" ", "item", _id, _name, _sku, _category, _price, _quantity, _currency));
	}
}
