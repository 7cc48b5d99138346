/*
 * Tracks one achievement: a running count compared against one or more events, each with its own
 * target, parsed from an "id:total" list in the constructor. The count is raised through
 * setAchievementFromGame or addAchievementFromGame, and each such change reports every event's
 * progress fraction to GameAgent. getAchievementDataString writes the count and per-event reported
 * flags to a string. The two setAchievementFromData methods read the event part back in a '%' or
 * '*' layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Achievement entry.
/// </summary>
public class achievementEntry
{
	protected const string ACHIEVEMENT_PREFIX = "";
	
	protected GlobalDefination.AchievementType 	m_type;
	protected string 							m_achievementSecondData;
	
	/// <summary>
	/// Shared by all events; each event compares it against its own m_achvTotal.
	/// </summary>
	protected int m_achvCount;
	protected List<achievementEvent> m_achievementEvents;
	
	// invalid for replay progression
	protected bool m_keenProgression;
	
	/// <summary>
	/// Empty items are dropped, so "a1:10,a2:50," gives two events with targets 10 and 50, while an
	/// entry without ':' or a number after it throws. A list with no events is logged as an error,
	/// but the object is still built.
	/// </summary>
	public achievementEntry(GlobalDefination.AchievementType 	_type, string _secondData, string _eventsStr, bool _keenProgression)
	{
		m_type					= _type;
		m_achievementSecondData = _secondData;
		m_achievementEvents 	= new List<achievementEvent>();
		m_achvCount				= 0;
		
		m_keenProgression = _keenProgression;
		
		// set event details
		string[] eventDetails = _eventsStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		
		for(int i = 0; i < eventDetails.Length; i++)
		{
			string[] 			tmpDetail = eventDetails[i].Split(':');
			achievementEvent 	newEvent;
			
				newEvent = new achievementEvent();
			
			newEvent.m_achievementEventId 	= tmpDetail[0];
			newEvent.m_achvTotal			= int.Parse(tmpDetail[1]);		

			m_achievementEvents.Add(newEvent);
		}
		
		if(m_achievementEvents.Count <=0)
		{
			Debug.LogError("Achievement Setting Improper!!!: "+_type+" - "+_secondData);
		}
	}
	
	public string getAchievementDataString()
	{
		string dataStr = string.Empty;
		
		// The layout is type, second data and count, each followed by '-', then "id%flag" pairs
		// joined by '&'. The flag is 0 for reported and 1 for not, e.g. "3-x-7-a1%0&a2%1".
		dataStr += ((int)m_type).ToString()+'-'+m_achievementSecondData+'-'+m_achvCount.ToString()+'-';
		
		for(int i = 0; i < m_achievementEvents.Count; i++)
		{
			dataStr += m_achievementEvents[i].m_achievementEventId+'%'+(m_achievementEvents[i].m_isReported ? 0:1).ToString();
			
			if(i != m_achievementEvents.Count-1)
			{
				dataStr += '&';
			}
		}
		
		return dataStr;
	}
	
	/// <summary>
	/// Reads the '*' layout, where the flag is bool text such as "True". Ids with no matching event
	/// are skipped.
	/// </summary>
	public void setAchievementFromData_2(int _amount, string _extData)
	{
		// set amount
		m_achvCount = _amount;
		
		// set event data
		string[] eventDetails = _extData.Split('&');
		
		for(int i= 0; i < eventDetails.Length; i++)
		{
			string[] 	eventDetailStr 	= eventDetails[i].Split('*');
			
			int			idx				= m_achievementEvents.FindIndex(ni => ni.m_achievementEventId == eventDetailStr[0]);
			
			if(idx != -1)
			{
				achievementEvent	tmpAchv = m_achievementEvents[idx];
				
				tmpAchv.m_isReported  = bool.Parse(eventDetailStr[1]);
				
				m_achievementEvents[idx] = tmpAchv;
			}
		}			
	
	}
	
	/// <summary>
	/// Reads the pairs written by getAchievementDataString: "a1%0&amp;a2%1" marks a1 reported and
	/// a2 not. Any number other than 0 counts as not reported, and ids with no matching event are
	/// skipped.
	/// </summary>
	public void setAchievementFromData(int _amount, string _extData)
	{
		// set amount
		m_achvCount = _amount;
		
		// set event data
		string[] eventDetails = _extData.Split('&');
		
		for(int i= 0; i < eventDetails.Length; i++)
		{
			string[] 	eventDetailStr 	= eventDetails[i].Split('%');
			
			int			idx				= m_achievementEvents.FindIndex(ni => ni.m_achievementEventId == eventDetailStr[0]);
			
			if(idx != -1)
			{
				achievementEvent	tmpAchv = m_achievementEvents[idx];
				
				tmpAchv.m_isReported  = int.Parse(eventDetailStr[1]) == 0 ? true:false;
				
				m_achievementEvents[idx] = tmpAchv;
			}
		}		
	}
	
	/// <summary>
	/// Keeps the highest count seen: a smaller amount returns false and reports nothing, while an
	/// equal amount still reports again.
	/// </summary>
	public bool setAchievementFromGame(int _amount)
	{
		if(_amount >= m_achvCount)
		{
			m_achvCount = _amount;
			
			checkCommitGameCenter();
			
			return true;
		}
		
		return false;
		
		
	}
	
	/// <summary>
	/// Adds without a ceiling, so the count can pass every target; the reported fraction is capped
	/// below.
	/// </summary>
	public void addAchievementFromGame(int _amount)
	{
		m_achvCount += _amount;
		
		checkCommitGameCenter(_amount);
	}
	
	protected void checkCommitGameCenter(int _addedAmount = 0)
	{
		for(int i = 0; i < m_achievementEvents.Count; i++)
		{				
			// A count of 5 against a target of 10 reports 0.5, while a count of 15 gives 1.5,
			// which is sent as 1.0. Every event is reported on each call, regardless of
			// m_isReported.
			float tmpVal = (float)m_achvCount / (float)m_achievementEvents[i].m_achvTotal;
			
			if(tmpVal > 1.0f)	tmpVal = 1.0f;
			
			GameAgent.Instance.reportAchievement(ACHIEVEMENT_PREFIX+m_achievementEvents[i].m_achievementEventId, tmpVal, null);
		}
	}
	
	//set for replay all achievement
	public void setReportToFalse()
	{
		// Afterwards, getAchievementDataString writes flag 1 for every event.
		for(int i = 0; i < m_achievementEvents.Count; i++)
		{
			achievementEvent 	achvEvent 	= m_achievementEvents[i];
			
				achvEvent.m_isReported 		= false;
			
			m_achievementEvents[i] = achvEvent;
		}		
		
	}
	
	public GlobalDefination.AchievementType AchvType
	{
		get
		{
			return m_type;
		}
	}
	
	public string Type2
	{
		get
		{
			return m_achievementSecondData;
		}
	}
	
	public int AchvCounter
	{
		get
		{
			return m_achvCount;
		}
	}
}
