/*
 * Runs batches of tweened moves. Callers queue MoveData entries, then triggerMovement starts one
 * coroutine per entry, and the batch stays locked until every tween has completed. Each entry is
 * addressed by its list index, which iTween passes back to onDropUpdate and onMoveComplete, so
 * indices must stay stable until the list is cleared. MoveData is a struct, so each change is read
 * out of the list, edited and written back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-object move request; the object and the destroy and deactivate flags can only be set through
/// the constructor.
/// </summary>
public struct MoveData{
    GameObject m_moveObject;
    public Vector3 m_targetLocation;
    public float m_moveTime;
    public float m_delayTime;
    bool m_deleteObject;
    public bool m_moveDone;
	public GlobalDefination.MoveType m_moveType;
    public Audio m_soundType;
	
	public bool m_playSound;
	bool m_deactivateObject;

	/// <summary>
	/// Defaults are a 3 s move with no delay, and the object is destroyed on arrival.
	/// </summary>
	public MoveData(GameObject _obj, Vector3 _endLoc, float _moveTime = 3f, float _delayTime = 0.0f, bool _deleteOnMoved = true, GlobalDefination.MoveType _moveType = GlobalDefination.MoveType.DEFAULT, Audio _soundType = Audio.NONE, bool _deactivateOnMoved = false)
    {
        m_moveObject = _obj;
        m_targetLocation = _endLoc;
        m_moveTime = _moveTime;
		m_delayTime = _delayTime;
        m_deleteObject = _deleteOnMoved;
		m_moveType = _moveType;
        m_soundType = _soundType;
		
		m_deactivateObject = _deactivateOnMoved;
        m_moveDone = false;
		m_playSound = false;
    }

    public void resetTargetDestination(Vector3 _endLoc)
    {
        m_targetLocation = _endLoc;
    }
    public void setMoveDone()
    {
        m_moveDone = true;
    }
    public Vector3 TargetLocation
    {
        get{return m_targetLocation;}
    }
    public GameObject MoveAbleObject
    {
        get { return m_moveObject; }
    }
    public bool isObjectNeededDestory
    {
        get { return m_deleteObject; }
    }
	
	public bool isObjectDeactivated
	{
		get { return m_deactivateObject; }
	}
	
	public bool playSound
	{
		get {return m_playSound;}
	}
	
	public float sqrDistanceToTarget()
	{
		return Vector3.SqrMagnitude(m_targetLocation - m_moveObject.transform.position);
	}
	/// <summary>
	/// Clearing the sound type as well stops onMoveComplete from playing the same sound a second
	/// time.
	/// </summary>
	public void setSoundPlayed()
	{
		m_soundType = Audio.NONE;
		m_playSound = true;
	}
	public void clearSoundType()
	{
		m_soundType = Audio.NONE;
	}
}
public class MovementSystem : MonoBehaviour {
    protected List<MoveData> m_moveData;
    protected bool m_triggered;
    protected static MovementSystem m_instance;

	// Use this for initialization
	void Start () {
        init();
	}

    protected void init()
    {
        m_moveData = new List<MoveData>();
        m_triggered = false;
    }

    /// <summary>
    /// Returns false while a batch runs, since triggerMovement has already started coroutines for
    /// the entries it had.
    /// </summary>
    public bool addNewMoveData(MoveData _newData)
    {
        if (m_triggered)
            return false;

        m_moveData.Add(_newData);
        return true;
    }
    public bool addNewMoveData(MoveData _newData, out int _index)
    {
        // 0 when the add is rejected; otherwise the new entry's index, usable with
        // resetMoveDataTargetDestination until the batch is cleared.
        _index = 0;

        if (m_triggered)
            return false;
		
        m_moveData.Add(_newData);
        _index = m_moveData.Count - 1;
        return true;
    }
	
    public void resetMoveDataTargetDestination(int _index, Vector3 _newLoc)
    {
        MoveData temp = m_moveData[_index];
        temp.resetTargetDestination(_newLoc);
        m_moveData[_index] = temp;
    }

    /// <summary>
    /// Acts on the most recently added entry, whose object must carry a TileScript. Its sound is
    /// scheduled at 80% of the move time, e.g. 0.4 s for a 0.5 s move.
    /// </summary>
    public void setLastMoveDataSoundType(Audio _type){
        // For now only catch tile's sound.
        m_moveData[m_moveData.Count - 1].MoveAbleObject.GetComponent<TileScript>().setPlaySound(_type);
        m_moveData[m_moveData.Count - 1].MoveAbleObject.GetComponent<MonoBehaviour>().Invoke("playSound", m_moveData[m_moveData.Count - 1].m_moveTime * 0.8f);
    }

    public bool isMovementTriggered
    {
        get
        {
            return m_triggered;
        }
    }
    public bool hasAnimationQueue
    {
        get
        {
            return m_moveData.Count > 0;
        }
    }

    public void triggerMovement()
    {
        m_triggered = true;
        for (int i = 0; i < m_moveData.Count; i++)
        {
            StartCoroutine(startTweenObject(i));
        }
    }
    /// <summary>
    /// Ends the batch at once. Objects marked for destruction are destroyed; the rest are stopped,
    /// reactivated and placed at their target shifted by +1 on z. The batch is then cleared and
    /// unlocked.
    /// </summary>
    public void endAllEffects()
    {
        StopAllCoroutines();
        for (int i = 0; i < m_moveData.Count; i++)
        {
            if (m_moveData[i].isObjectNeededDestory)
            {
                DestroyImmediate(m_moveData[i].MoveAbleObject);
            }else{
                iTween.Stop(m_moveData[i].MoveAbleObject);
                m_moveData[i].MoveAbleObject.SetActive(true);
                m_moveData[i].MoveAbleObject.transform.position = (m_moveData[i].TargetLocation + new Vector3(0f, 0f, 1f));
            }
        }

        m_moveData.Clear();
        m_triggered = false;
    }

    IEnumerator startTweenObject(int _index)
    {
        // During the move the object sits 10 units lower on z; onMoveComplete adds the 10 back
        // unless the object is destroyed or deactivated.
        m_moveData[_index].MoveAbleObject.transform.position -= new Vector3(0f, 0f, 10f);
        // A delayed object stays hidden until its delay has passed.
        if (m_moveData[_index].m_delayTime > 0f)
        {
            m_moveData[_index].MoveAbleObject.SetActive(false);

            yield return new WaitForSeconds(m_moveData[_index].m_delayTime);

            m_moveData[_index].MoveAbleObject.SetActive(true);
        }

		// Only TILE_FALLING and DEFAULT start a tween here; falling tiles bounce and report
		// progress to onDropUpdate.
		if (m_moveData[_index].m_moveType == GlobalDefination.MoveType.TILE_FALLING)
		{
			iTween.MoveTo(m_moveData[_index].MoveAbleObject, iTween.Hash("position", m_moveData[_index].m_targetLocation - new Vector3(0f, 0f, 10f), "time", m_moveData[_index].m_moveTime, "oncomplete", "onMoveComplete", "oncompletetarget", gameObject, "oncompleteparams", _index,  "easeType", iTween.EaseType.easeOutBounce, "onupdate", "onDropUpdate", "onupdatetarget", gameObject, "onupdateparams", _index));
		}
		else if (m_moveData[_index].m_moveType == GlobalDefination.MoveType.DEFAULT)
		{
			iTween.MoveTo(m_moveData[_index].MoveAbleObject, iTween.Hash("position", m_moveData[_index].m_targetLocation - new Vector3(0f, 0f, 10f), "time", m_moveData[_index].m_moveTime, "oncomplete", "onMoveComplete", "oncompletetarget", gameObject, "oncompleteparams", _index, "easeType", iTween.EaseType.linear));
		}
    }
	
	void onDropUpdate(int _index)
	{
		MoveData m = m_moveData[_index];
		// Plays the sound once, when the object is within 11 units of its target (squared distance
		// 121).
		if (!m.playSound && m.sqrDistanceToTarget() <= 121f)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(m.m_soundType);
			m.setSoundPlayed();
			m_moveData[_index] = m;
		}
	}

    /// <summary>
    /// Marks the entry done and finishes its object; once every entry is done, the batch is cleared
    /// and unlocked.
    /// </summary>
    void onMoveComplete(int _index)
    {
        MoveData temp = m_moveData[_index];
        temp.m_moveDone = true;
        m_moveData[_index] = temp ;

        if (m_moveData[_index].isObjectNeededDestory)
        {
            DestroyImmediate(m_moveData[_index].MoveAbleObject);
		}else if (m_moveData[_index].isObjectDeactivated){
			m_moveData[_index].MoveAbleObject.SetActive(false);
		}else{
			m_moveData[_index].MoveAbleObject.transform.position +=  new Vector3(0f, 0f, 10f);
        }

        if (m_moveData[_index].m_soundType != Audio.NONE)
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(m_moveData[_index].m_soundType);

        bool checkAll = true;
        for (int i = 0; i < m_moveData.Count; i++)
        {
            if (!m_moveData[i].m_moveDone)
            {
                checkAll = false;
            }
        }

        if (checkAll)
        {
            m_moveData.Clear();
            m_triggered = false;
        }
    }
}
