using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Audio manager.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
	// 기본 사운드의 id
	[HideInInspector]
	public Audio[] m_sIds;
	
	// 기본 사운드의 id에 따른 사운드 리소스에 연결(id와 같은 index)
	[HideInInspector]
	public AudioClip[] m_sClips;

	// bgm의 id
	[HideInInspector]
	public Music[] m_mIds;

	// bgm의 id에 따른 리소스연결
	[HideInInspector]
	public AudioClip[] m_mClips;

	// 루프사운드 id
	[HideInInspector]
	public LoopAudio[] m_lIds;
	
	// 루프사운드 리소스
	[HideInInspector]
	public AudioClip[] m_lClips; 

	// 배경음악 ON/OFF
	public bool m_bgmOnOff 
	{
		get;
		private set;
	}
	
	// 효과음 ON/OFF
	public bool m_sfxOnOff
	{
		get;
		private set;
	}
	
	// player pref key값
	private const string PREFS_MUSIC_NAME = "MusicSet";
	private const string PREFS_SOUND_NAME = "SoundSet";
	
	// data 로딩완료이벤트
	private System.Action m_dataLoadedEvent;
	
	// audio manager가 준비가 되었는지
	private bool m_isAudioManagerReady = false;
	
	// 효과음dic
	protected Dictionary<Audio, AudioClip> m_soundClipList;

	// 배경음
	protected Dictionary<Music, AudioClip> m_bgmClipList;

	// 루프사운드
	protected Dictionary<LoopAudio, AudioSource> m_loopSoundClipList;

	// 루프사운드 재생중인 id 목록
	protected List<LoopAudio> m_loopList;

	public AudioSource m_bgm; // 배경음 전용 컴포넌트
	public AudioSource m_soundEffect; // 효과음 재생용 컴포넌트
	public GameObject m_loopSound;

	// 매니저준비
	protected override void init()
	{
		// The manager survives scene loads, so the loop sources and the BGM source persist with
		// it.
		DontDestroyOnLoad(gameObject);
		m_isAudioManagerReady = false;
		m_loopList = new List<LoopAudio>();
		
		m_dataLoadedEvent = null;

		// Both settings default to on (1) when nothing has been saved yet.
		m_bgmOnOff = PlayerPrefs.GetInt(PREFS_MUSIC_NAME, 1) == 1 ? true : false;
		m_sfxOnOff = PlayerPrefs.GetInt(PREFS_SOUND_NAME, 1) == 1 ? true : false;

	}

	// 배경음 토글
	public void ToggleBGM()
	{
		if( m_bgmOnOff )
		{
			// Stop before clearing the flag, because StopBGM returns early while BGM is off.
			StopBGM(true, 0.6f);
			m_bgmOnOff = false;
		}
		else
		{
			// Set the flag before playing, because PlayBGM returns early while BGM is off.
			m_bgmOnOff = true;
			PlayBGM(true, 0.6f);
		}

		// save
		SaveSetting();
	}
	
	// 잠시 배경음 크기 줄이기.
	public void TuneDownBgm( float _volume, float _time = 0.5f)
	{
		if( m_bgmOnOff && m_bgm.isPlaying )
		{
			// Finishing the running tween first keeps two volume tweens from fighting over the
			// same source.
			HOTween.Complete(m_bgm);
			HOTween.To(m_bgm, _time, "volume", _volume);
		}
		else
		{
			if(m_bgm.clip != null)
				m_bgm.volume = _volume;
		}
	}
	public void TuneUpBgm( float _volume = 1.0f, float _time = 0.5f)
	{
		if( m_bgmOnOff && m_bgm.isPlaying )
		{
			HOTween.Complete(m_bgm);
			HOTween.To(m_bgm, _time, "volume", _volume);
		}
		else
		{
			if(m_bgm.clip != null)
				m_bgm.volume = _volume;
		}
	}
	
	// 사운드 토글
	public void ToggleSFX()
	{
		// The same ordering applies here. TemporaryStopAllLoopSound and ResumeAllLoopSound both
		// return early while SFX is off.
		if( m_sfxOnOff )
		{
			// stop loop sound
			TemporaryStopAllLoopSound();

			m_sfxOnOff  = false;
		}
		else
		{
			m_sfxOnOff = true;

			// continue loop sound
			ResumeAllLoopSound();
		}

		// save
		SaveSetting();
	}
	
	// 세팅된 음향 설정 저장
	void SaveSetting()
	{
		PlayerPrefs.SetInt(PREFS_MUSIC_NAME, m_bgmOnOff == true ? 1 : 0);
		PlayerPrefs.SetInt(PREFS_SOUND_NAME, m_sfxOnOff == true ? 1 : 0);
		PlayerPrefs.Save();
	}

	// single sound 재생
	public void PlaySoundEffect( Audio _soundId )
	{
		if (_soundId == Audio.NONE)
		{
			return;
		}
        
		// Any exception is logged as a missing id. This includes an unknown key, or a call made
		// before the clip table is built.
		try
		{
			if( m_sfxOnOff )
			{
				m_soundEffect.PlayOneShot( m_soundClipList[_soundId] );
			}
		}
		catch
		{
			Debug.LogWarning("Audio Id Not Found!: " + _soundId);
		}
	}
	
	// 루프사운드 재생
	public void PlayLoopSound( LoopAudio _loopAudioId )
	{
		try
		{
			// The list prevents a second Play of the same loop. An id is recorded only after Play
			// succeeds, and never while SFX is off, so ResumeAllLoopSound will not start it later.
			if( m_sfxOnOff && m_loopList.Contains(_loopAudioId) == false )
			{
				m_loopSoundClipList[_loopAudioId].Play();
				m_loopList.Add(_loopAudioId);
			}
		}
		catch
		{
			Debug.LogWarning("LoopAudio Id Not Found!: " + _loopAudioId);
		}
	}
	
	// 루프사운드 정지 - 재생중이 아닌 id는 무시
	public void StopLoopSound( LoopAudio _loopAudioId )
	{
		if( m_loopList.Contains(_loopAudioId) )
		{
			m_loopSoundClipList[_loopAudioId].Stop();
			m_loopList.Remove(_loopAudioId);
		}
	}
	
	// 재생중인 루프사운드의 재생비율 변경
	public void ModifyLoopSoundPitch( LoopAudio _loopAudioId, float  _percentage)
	{
		if( m_sfxOnOff && m_loopList.Contains(_loopAudioId) )
		{
			m_loopSoundClipList[_loopAudioId].pitch = _percentage;
		}
	}

	// 모든 루프사운드 stop - 기존 재생목록 날림.
	public void StopAllLoopSound()
	{
		// While SFX is off the sources were already stopped, so only the list needs clearing.
		if( m_sfxOnOff == false )
		{
			m_loopList.Clear();
			return;
		}

		while( m_loopList.Count > 0 )
		{
			m_loopSoundClipList[m_loopList[0]].Stop();
			m_loopList.RemoveAt(0);
		}
	}

	// 잠시 모든 루프사운드 stop - 기존 재생목록 유지
	public void TemporaryStopAllLoopSound()
	{
		if( m_sfxOnOff == false )
			return;

		// The list is kept, so ResumeAllLoopSound can restart the same loops.
		for( int i=0; i<m_loopList.Count; i++)
		{
			m_loopSoundClipList[m_loopList[i]].Stop();
		}
	}
	
	public void ResumeAllLoopSound()
	{
		if( m_sfxOnOff == false )
			return;

		for( int i=0; i<m_loopList.Count; i++)
		{
			m_loopSoundClipList[m_loopList[i]].Play();
		}
	}

	// bgm 재생.
	public void PlayBGM( bool _animate = true, float _inTime = 0.6f)
	{
		if( m_bgmOnOff == false )
			return;

		// The volume starts at 0 and tweens to 1 over _inTime. The tween ignores Time.timeScale,
		// so it still runs while the game is paused.
		m_bgm.Play();

		if( _animate )
		{
			// fade in
			m_bgm.volume = 0.0f;
			fadeMusicIn(_inTime);
		}
		else
		{
			m_bgm.volume = 1.0f;
		}
	}

	// bgm 정지
	public void StopBGM(bool _animate = true, float _outTime = 0.6f)
	{
		if( m_bgmOnOff == false )
			return;

		if( _animate )
		{
			// A fade only lowers the volume and never calls Stop. A silent or stopped source is
			// stopped directly.
			if( m_bgm.isPlaying && m_bgm.volume > 0.0f )
			{
				fadeMusicOut(_outTime);
			}
			else
			{
				m_bgm.Stop();
			}
		}
		else
		{
			m_bgm.Stop();
		}
	}

	// 애니메이션 없이 바로 변경 - BGM OFF 상태에서도 음원변경해줌
	public void ChangeBGMDirectly( Music _newMusic)
	{
		// An unknown id throws KeyNotFoundException here; it is not caught.
		if( m_bgmOnOff == false )
		{
			m_bgm.clip = m_bgmClipList[_newMusic];
			return;
		}

		// 중복 체크.
		if( m_bgm.clip == m_bgmClipList[ _newMusic] )
			return;

		// change
		m_bgm.clip = m_bgmClipList[_newMusic];
		m_bgm.volume = 1.0f;

		// 재생
		m_bgm.Play();
	}

	// bgm 변경 - BGM OFF 상태에서도 음원변경해줌
	public void ChangeBGM( Music _newMusic, float _inTime = 0.6f, float _outTime = 0.6f)
	{
		// BGM OFF, just change clip
		if( m_bgmOnOff == false )
		{
			m_bgm.clip = m_bgmClipList[_newMusic];
			return;
		}

		// 중복 체크.
		if( m_bgm.clip == m_bgmClipList[ _newMusic] && m_bgm.isPlaying )
			return;

		// 변경
		StartCoroutine( internalChangeBGM(_newMusic, _inTime, _outTime) );
	}

	IEnumerator internalChangeBGM( Music _newMusic, float _inTime, float _outTime)
	{
		// A stopped source starts at volume 0. fadeMusicOut then has nothing to tween, but the
		// full _outTime wait still happens.
		if( m_bgm.isPlaying == false )
		{
			m_bgm.volume = 0.0f;
			m_bgm.Play();
		}
		// 우선 fade out 시작.
		fadeMusicOut( _outTime);
		// fade out 끝나면.
		yield return new WaitForSeconds( _outTime);
		// change
		m_bgm.clip = m_bgmClipList[ _newMusic];
		// Play restarts from the start of the new clip, and it then fades up to volume 1.
		m_bgm.Play();
		// bgm은 _inTime만큼 페이드 인 된다.
		fadeMusicIn( _inTime );
	}

	// 음악 볼륨 fade in
	void fadeMusicIn( float _inTime)
	{
		// Killing any running tween keeps a fade-in and a fade-out from running together.
		if( HOTween.IsTweening(m_bgm) )
		{
			HOTween.Kill(m_bgm);
		}
		
		HOTween.To(m_bgm, _inTime, new TweenParms().Prop("volume", 1.0f).TimeScale(1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}

	// 음악 볼륨 fade out
	void fadeMusicOut( float _outTime)
	{
		if( HOTween.IsTweening(m_bgm) )
		{
			HOTween.Kill(m_bgm);
		}
		
		if( m_bgm.isPlaying && m_bgm.volume > 0.0f)
		{
			HOTween.To(m_bgm, _outTime, new TweenParms().Prop("volume", 0.0f).TimeScale(1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
	}

	// data 로드 시작
	public void startLoadData( System.Action _event)
	{
		// Loading runs once. The coroutine body runs entirely before its only yield, so the
		// tables, the ready flag and the callback are all set before StartCoroutine returns.
		if( m_isAudioManagerReady == false )
		{
			m_dataLoadedEvent = _event;
			StartCoroutine( loadDataFromClips() );
		}
	}

	// 클립으로 부터 데이터 생성
	IEnumerator loadDataFromClips()
	{
		m_bgmClipList = new Dictionary<Music, AudioClip>();
		m_soundClipList = new Dictionary<Audio, AudioClip>();
		m_loopSoundClipList = new Dictionary<LoopAudio, AudioSource>();

		// 배경음
		for( int i = 0; i < m_mIds.Length; i++ )
		{
			m_bgmClipList.Add(m_mIds[i], m_mClips[i]);
		}
		
		// 음향
		for( int i = 0; i < m_sIds.Length; i++ )
		{
			m_soundClipList.Add(m_sIds[i], m_sClips[i]);
		}
		
		// 전용 컴포넌트 만들기
		for(int i = 0; i < m_lIds.Length; i++)
		{
			// Each loop id gets its own looping AudioSource, so several loops can play at once.
			AudioSource source = m_loopSound.AddComponent<AudioSource>();

			source.clip = m_lClips[i];
			source.playOnAwake = false;
			source.loop = true;
			
			m_loopSoundClipList.Add(m_lIds[i], source);
		}

		// The source arrays are released after loading. Calls to setMusic, setSound or
		// setLoopSound made afterwards have no effect.
		m_mIds = null;
		m_mClips = null;
		m_sIds = null;
		m_sClips = null;
		m_lIds = null;
		m_lClips = null;

		// audiomanager 준비
		m_isAudioManagerReady = true;

		if (m_dataLoadedEvent != null)
		{
			m_dataLoadedEvent();
			m_dataLoadedEvent = null;
		}

		yield return null;
	}

	// auto create에서 사용하는 부분
	public void setMusic( Music[] _ids, AudioClip[] _clips)
	{
		m_mIds = _ids;
		m_mClips = _clips;
	}
	
	public void setSound( Audio[] _ids, AudioClip[] _clips)
	{
		m_sIds = _ids;
		m_sClips = _clips;
	}

	public void setLoopSound( LoopAudio[] _ids, AudioClip[] _clips)
	{
		m_lIds = _ids;
		m_lClips = _clips;
	}
}
