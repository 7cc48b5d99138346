/*
 * Drives a board tile's visuals: it looks up a sprite-sheet animation named "<cell
 * type>_<animation type>", writes the current frame's UVs into the tile mesh, and steps frames in
 * a coroutine. setupTile sets the type and still frame. setBoardTileType starts a half-second loop
 * that sometimes plays an idle animation. playTheAnimation runs one animation at a time, tracked
 * by m_isAnimationDone and followed by the one-shot callback in m_aniCallBack. iTween scale
 * wobbles animate the overlay held in m_freezedObj, and upgradeTile maps a type to its next tier
 * through enum ranges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public partial class TileScript : MonoBehaviour
{
	public Renderer m_renderer 
	{
		get;
		private set;
	}
	public Transform m_transform
	{
		get;
		private set;
	}
	public MeshFilter m_filter
	{
		get;
		private set;
	}

	/// <summary>
	/// Caches components before any other call; setupTile and the animation coroutines use these
	/// and need a Renderer and MeshFilter on the tile.
	/// </summary>
	void Awake()
	{
		m_renderer = gameObject.GetComponent<Renderer>();
		m_transform = gameObject.transform;
		m_filter = gameObject.GetComponent <MeshFilter>();
	}

	void Start()
	{
		m_renderer.sharedMaterial.mainTexture = TileSpriteSheet.Instance.mainTex;
	}

	public bool isAnimationDone
	{
		get{ return m_isAnimationDone; }
	}

    public void setupTile(CELL_TYPE type, float rotation = 0.0f, TILE_TYPE aniType = TILE_TYPE.STILL)
	{
		// setupTile can run before Start, for example right after Instantiate, so the atlas
		// texture is also set here.
		if (m_renderer.sharedMaterial.mainTexture == null)
		{
            m_renderer.sharedMaterial.mainTexture = TileSpriteSheet.Instance.mainTex;
        }

		// The same type returns early, so neither the rotation nor the animation stop is applied;
		// m_type starts as EMPTY_SLOT, so the first call with any other type proceeds.
		if (m_type == type) {
			return;
		}
		stopAnimationIfAny(false);

		m_type = type;
		// Each setup to BLANK_SLOT moves the tile another 2 units along +z.
		if ( m_type == CELL_TYPE.BLANK_SLOT){
			m_transform.position = m_transform.position + new Vector3(0,0,2f);
		}
		// Rotate is relative, so rotations add up over repeated setups with different types.
		m_transform.Rotate(new Vector3(0.0f,0.0f,1.0f),rotation);
		m_aniIndex = 0;

		m_tileAniInfo = TileSpriteSheet.Instance.getTileAnimationByName(type.ToString()+"_"+aniType.ToString());
		// MeshFilter.mesh gives this filter its own mesh instance, so the UVs change only this
		// tile.
		m_filter.mesh.uv = m_tileAniInfo.getUVsByIndex(m_aniIndex);

		// A random 0–15 s offset, counted down by checkTileAnimationProcess, staggers the first
		// idle animation across tiles.
		if (isTypeAnimatorType ()) {
			m_nextTimeAnimationStart = Random.Range(0.0f, 15.0f);
		}
	}

	protected tileAnimation m_tileAniInfo;
	protected int m_aniIndex;
	protected GlobalDefination.onVoidFunction m_aniCallBack = null;
	protected bool m_isBoardTileType = false;
	protected bool m_isAnimationDone = true;

	protected bool m_isStartCheckingTileAnimation = false;
	protected float m_nextTimeAnimationStart = 0.0f;

    protected bool m_isPlayingBigBubble = false;
	protected Coroutine m_aniRoutine;

	public void setBoardTileType(bool _isBoardTile)
	{
		m_isBoardTileType = _isBoardTile;
		if (m_isBoardTileType) {
			StartCoroutine ("checkTileAnimationProcess");
		}
	}

	/// <summary>
	/// m_aniRoutine is stopped only while an animation is marked running; without _showStill the
	/// last shown frame stays.
	/// </summary>
	public void stopAnimationIfAny(bool _showStill)
	{
		if (!m_isAnimationDone) {
			m_isAnimationDone = true;
			StopCoroutine (m_aniRoutine);
		}

		if (_showStill) 
		{
			showStillFrame();
		}
	}

	/// <summary>
	/// Unity stops coroutines when the GameObject is deactivated, so board tiles restart the
	/// idle-check loop here.
	/// </summary>
	void OnEnable()
	{
		if (m_isBoardTileType) {
			StartCoroutine ("checkTileAnimationProcess");
		}
	}

	/// <summary>
	/// Also used as the callback after an idle animation to return to frame 0 of STILL; EMPTY_SLOT
	/// tiles keep their UVs.
	/// </summary>
	void showStillFrame()
	{
		if (this.m_type == CELL_TYPE.EMPTY_SLOT) {
			return;
		}

		m_aniIndex = 0;
		m_tileAniInfo = TileSpriteSheet.Instance.getTileAnimationByName(m_type.ToString()+"_"+TILE_TYPE.STILL.ToString());
		m_filter.mesh.uv = m_tileAniInfo.getUVsByIndex(m_aniIndex);
	}

	/// <summary>
	/// Marking not done first makes playTheAnimation wait one frame and makes
	/// checkTileAnimationProcess skip idle animations until this one ends.
	/// </summary>
	public void playTileAnimation (CELL_TYPE type, TILE_TYPE aniType=TILE_TYPE.STANCE) 
	{
		m_isAnimationDone = false;
		m_tileAniInfo = TileSpriteSheet.Instance.getTileAnimationByName(type.ToString()+"_"+aniType.ToString());
		m_aniRoutine = StartCoroutine(playTheAnimation ());;
	}

	/// <summary>
	/// Plays the ALIEN_08 stance after 0.2 s; when it ends, onPlayFlyTail attaches the fly effect
	/// as a child so it moves with the tile.
	/// </summary>
	public void playMaxAlienFlyToSky()
	{
		CELL_TYPE type = CELL_TYPE.ALIEN_08;
		TILE_TYPE aniType = TILE_TYPE.STANCE;
		m_tileAniInfo = TileSpriteSheet.Instance.getTileAnimationByName(type.ToString()+"_"+aniType.ToString());
		m_aniCallBack = onPlayFlyTail;
		m_aniRoutine = StartCoroutine(playTheAnimation (0.2f, false));
	}

	void onPlayFlyTail()
	{
		GameObject effect = EffectSystem.addMaxAlienFlyEffect(m_transform.position);
        effect.transform.parent = m_transform;
	}
    
	/// <summary>
	/// Wobbles between 2.5% wider and 1.5% shorter and the opposite, e.g. scale (1,1) gives
	/// (1.025,0.985) and (0.975,1.015), with a random 0.35–0.5 s half-cycle so overlays drift out
	/// of phase.
	/// </summary>
	public void StartAnimateBugFreezePower()
	{
		float timeInterval = 0.35f + Random.Range(0.0f, 0.15f);
		Vector3 nextSize = new Vector3 (m_transform.localScale.x * 1.025f, m_transform.localScale.y * 0.985f, 1.0f);
		Vector3 size2=new Vector3 (m_transform.localScale.x * 0.975f, m_transform.localScale.y * 1.015f, 1.0f);

		m_transform.localScale = nextSize;
		iTween.ScaleTo(gameObject, iTween.Hash ("scale", size2, "time", timeInterval, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// A 0.225 s squash chained through iTween oncomplete callbacks: wide (1.25, 0.95 of oriScale),
	/// then tall in onMoveErrorHalfWay, then the wobble start size, then onMoveErrorDone resumes
	/// the endless wobble; m_isPlayingBigBubble blocks re-entry until then.
	/// </summary>
	public void StartAnimateMoveErrorPower(Vector3 oriScale)
	{
		if (!m_isPlayingBigBubble) 
		{
			iTween.Stop(gameObject);
			m_isPlayingBigBubble = true;
			float timeInterval = 0.075f;
			Vector3 size1 = new Vector3 (oriScale.x * 1.25f, oriScale.y * 0.95f, 1.0f);
		
			iTween.ScaleTo(gameObject, iTween.Hash ("scale", size1, "time", timeInterval, "easeType", iTween.EaseType.linear, "oncomplete", "onMoveErrorHalfWay", "oncompletetarget", gameObject, "oncompleteparams", oriScale));
		}
	}

	protected void onMoveErrorHalfWay(Vector3 oriScale)
	{
		float timeInterval = 0.075f;
		Vector3 size2 = new Vector3 (oriScale.x * 0.95f, oriScale.y * 1.25f, 1.0f);
		
		iTween.ScaleTo(gameObject, iTween.Hash ("scale", size2, "time", timeInterval, "easeType", iTween.EaseType.linear, "oncomplete", "onMoveErrorQuarterWay", "oncompletetarget", gameObject, "oncompleteparams", oriScale));
	}
	
	protected void onMoveErrorQuarterWay(Vector3 oriScale)
	{
		float timeInterval = 0.075f;
		Vector3 size1 = new Vector3 (oriScale.x * 1.025f, oriScale.y * 0.985f, 1.0f);
		Vector3 size2 = new Vector3 (oriScale.x * 0.975f, oriScale.y * 1.015f, 1.0f);
		
		iTween.ScaleTo(gameObject, iTween.Hash ("scale", size1, "time", timeInterval, "easeType", iTween.EaseType.linear, "oncomplete", "onMoveErrorDone", "oncompletetarget", gameObject, "oncompleteparams", size2));
	}
	
	
	/// <summary>
	/// Clears the guard and ping-pongs on, the same wobble StartAnimateBugFreezePower plays.
	/// </summary>
	protected void onMoveErrorDone (Vector3 nextSize)
	{
		m_isPlayingBigBubble = false;
		float timeInterval = 0.35f + Random.Range(0.0f, 0.15f);
		
		iTween.ScaleTo(gameObject, iTween.Hash ("scale", nextSize, "time", timeInterval, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.linear));
	}

	/// <summary>
	/// This tile's scale, which was copied onto the overlay when it was created, serves as the rest
	/// size for the squash.
	/// </summary>
	public void animateFreezeObjectBigBubble()
	{
		if (m_freezedObj != null) 
		{
			((TileScript)m_freezedObj.GetComponent(typeof(TileScript))).StartAnimateMoveErrorPower(m_transform.localScale);
		}
	}

	IEnumerator playTheAnimation (float _delay = 0.0f, bool _repeatOnce = false)
	{
		// playTileAnimation marks the animation running before starting it, so that path waits one
		// frame here.
		if (!m_isAnimationDone) {
			yield return null;
		}

		m_isAnimationDone = false;
		yield return new WaitForSeconds (_delay);

		m_aniIndex = 0;

		// Ping-pong plays forward and back without repeating the end frame: 4 frames give 4*2-1 =
		// 7 steps, with _reverse flipping at the last index and again at 0 to steer getNextIndex.
		int _iterationCount = m_tileAniInfo.m_animationTextureList.Count;
		if (m_tileAniInfo.m_isPingPong) {
			_iterationCount = _iterationCount * 2 - 1;
		}
		bool _reverse = false;
		bool _breakHappen = false;
		bool _isLooping = m_tileAniInfo.m_isLooping;

		do {
			for (int i = 0; i < _iterationCount; ++i) {
				// An info object without animation frames ends playback at once and also stops the
				// outer loop.
				if(!m_tileAniInfo.isAnimationTileInfo)
				{
					m_aniIndex = 0;
					_breakHappen = true;
					break;
				}

				m_filter.mesh.uv = m_tileAniInfo.getUVsByIndex (m_aniIndex);

				if (m_aniIndex == m_tileAniInfo.m_animationTextureList.Count - 1) {
					_reverse = true;
				} else if (m_aniIndex == 0) {
					_reverse = false;
				}

				m_aniIndex = m_tileAniInfo.getNextIndex (m_aniIndex, _reverse);
				yield return new WaitForSeconds (1.0f / m_tileAniInfo.m_framePerSeconds);
			}

			// A looping animation or a pending repeat resets to frame 0, which keeps the do-while
			// going; clearing _repeatOnce limits it to one extra pass.
			if (_repeatOnce || _isLooping) {
				m_aniIndex = 0;
				_repeatOnce = false;
			}

		} 
		while ( m_aniIndex == 0 && !_breakHappen );

		// The callback is cleared after it runs, so it fires once.
		m_isAnimationDone = true;
		m_aniIndex = 0;
		if (m_aniCallBack != null) 
		{
			m_aniCallBack();
			m_aniCallBack = null;
		}

		yield return null;
	}

	/// <summary>
	/// Checks every 0.5 s: an unfrozen, idle tile of an idle-capable type counts down by 0.5 and,
	/// at zero or below, plays ANIMATION1 (10% chance of twice) and schedules the next in 10–25 s.
	/// E.g. 1.0 becomes 0.5, then 0, and plays on the third check, 1 s later.
	/// </summary>
	IEnumerator checkTileAnimationProcess ()
	{
		while (true) 
		{
			if (isTypeAnimatorType() && !m_isFreezed && m_isAnimationDone) 
			{
				if (m_nextTimeAnimationStart > 0.0f) 
				{
					m_nextTimeAnimationStart -= 0.5f;
				} 
				else 
				{
					m_nextTimeAnimationStart = 10.0f + Random.Range(0.0f, 15.0f);
					TILE_TYPE aniType = TILE_TYPE.ANIMATION1;
					
					m_tileAniInfo = TileSpriteSheet.Instance.getTileAnimationByName (m_type.ToString () + "_" + aniType.ToString ());
					m_aniCallBack = showStillFrame;
					
					float _randomIdleEvent = Random.Range (0.0f, 1.0f);
					m_aniRoutine = StartCoroutine (playTheAnimation (0, _randomIdleEvent < 0.1f));
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// The range test depends on ALIEN_03 to ALIEN_07 staying contiguous in CELL_TYPE.
	/// </summary>
	bool isTypeAnimatorType()
	{
		return (m_type >= CELL_TYPE.ALIEN_03 && m_type <= CELL_TYPE.ALIEN_07) || m_type == CELL_TYPE.BUG_DAY_FROZE;
	}

	/// <summary>
	/// Only the multiplier value resets here; the overlay in m_freezedObj stays.
	/// </summary>
	void OnDisable()
	{
		m_multiplier = 1;
	}

	/// <summary>
	/// Returns the upgraded or current type; a countdown of 0 makes an idle-capable tile animate at
	/// the next check, within 0.5 s.
	/// </summary>
	public CELL_TYPE upgradeTile(int _chainCount)
	{
		CELL_TYPE _nextType = m_type;
		if(getUpgradedType(_chainCount, out _nextType))
		{
			setupTile(_nextType, 0.0f, TILE_TYPE.STILL);
		}

		if ( isTypeAnimatorType() && isAnimationDone) {
			m_nextTimeAnimationStart = 0;
		}

        return _nextType;
	}

	/// <summary>
	/// ALIEN_01..08 and FRUIT_01..05 go to m_type + 1 (FRUIT_05 becomes MINE_DAY); moving bugs
	/// become BUG_DAY_FROZE, and BUG_DAY_FROZE becomes COMBINED_FREEZEDBUG. MINE_DAY and later
	/// report COMBINED_MINED but return false, so upgradeTile returns it without calling setupTile.
	/// </summary>
	protected bool getUpgradedType(int _chainCount, out CELL_TYPE _cellType)
	{
		bool _isSet = false;
		_cellType = m_type;

		if (m_type >= CELL_TYPE.ALIEN_01 && m_type <= CELL_TYPE.ALIEN_08) 
		{
			_isSet = true;
            _cellType = m_type + 1;
		}
		else if (m_type >= CELL_TYPE.BUG_DAY_UP && m_type <= CELL_TYPE.BUG_DAY_FROZE) 
		{
			_isSet = true;
			if (m_type == CELL_TYPE.BUG_DAY_FROZE) 
			{
				_cellType = CELL_TYPE.COMBINED_FREEZEDBUG;
			} 
			else 
			{
				_cellType = CELL_TYPE.BUG_DAY_FROZE;
			}
		}
		else if (m_type >= CELL_TYPE.FRUIT_01 && m_type <= CELL_TYPE.FRUIT_05) 
		{
			_isSet = true;
            _cellType = m_type + 1;
		}
		else if (m_type >= CELL_TYPE.MINE_DAY) {
			_cellType = CELL_TYPE.COMBINED_MINED;
		}
		return _isSet;
	}

	/// <summary>
	/// Parented effects move and are destroyed with the tile; those for MINE_DAY, BUG_DAY_FROZE and
	/// FRUIT_04 stay in world space.
	/// </summary>
	public void showCombineEffect()
	{
		GameObject effect = EffectSystem.addCombineEffect (m_type, m_transform.position);
		if (m_type != CELL_TYPE.MINE_DAY && m_type != CELL_TYPE.BUG_DAY_FROZE && m_type != CELL_TYPE.FRUIT_04) 
		{
			effect.transform.parent = m_transform;
		}
	}

	/// <summary>
	/// Any type outside the listed ranges falls back to MATCH_ALIEN.
	/// </summary>
	public Audio combineSoundId()
	{
		if (m_type >= CELL_TYPE.ALIEN_01 && m_type <= CELL_TYPE.ALIEN_08) 
		{
			return Audio.MATCH_ALIEN;
		} 
		else if (m_type >= CELL_TYPE.BUG_DAY_UP && m_type <= CELL_TYPE.BUG_DAY_FROZE) 
		{
			return Audio.MATCH_ROBOT;
		}
		else if (m_type >= CELL_TYPE.FRUIT_01 && m_type <= CELL_TYPE.FRUIT_05) 
		{
			return Audio.MATCH_PLANT;
		}
		else if(m_type == CELL_TYPE.MINE_DAY || m_type == CELL_TYPE.PURE_CRYSTAL)
		{
			return Audio.MATCH_MINE;
		}
		return Audio.MATCH_ALIEN;
	}

	public CELL_TYPE convertToMine()
	{
		setupTile(CELL_TYPE.MINE_DAY, 0f, TILE_TYPE.STILL);
		return m_type;
	}
		
	/// <summary>
	/// setFreezed parents the overlay to the tile's parent, not the tile, so it is destroyed here
	/// explicitly.
	/// </summary>
	void OnDestroy()
	{
		if (m_freezedObj) {
			GameObject.Destroy (m_freezedObj);
			m_freezedObj = null;
		}
	}    
}
