using UnityEngine;

// a hive boost slot: shows a boost from a sprite sheet on its mesh, spins through the rolled boosts and stops on the
// chosen one, then tells the menu; a tap sends its slot index (the menu locks a rolled boost with toogleLock)
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteButtonSpinBoost : SpriteButtonBasic
{
	protected const float SPIN_FRAME_TIME = 0.06f;

	public int m_slotIndex;
	public GameObject m_lockSign;
	public bool m_animating = false;
	public bool m_isLocked = false;
	public bool m_funcLock = false;
	public onSlotAnimationDone m_animationDoneFunc;

	protected MeshFilter m_filter;
	protected SlotAnimationInfo[] m_spinFrames;
	protected int m_stopIndex;
	protected int m_frameIndex;
	protected float m_frameTime;

	protected override void Awake()
	{
		base.Awake();
		m_filter = GetComponent<MeshFilter>();
	}

	private void Update()
	{
		if (!m_animating)
			return;
		m_frameTime += Time.deltaTime;
		if (m_frameTime >= SPIN_FRAME_TIME)
		{
			m_frameTime = 0f;
			m_frameIndex = (m_frameIndex + 1) % m_spinFrames.Length;
			showSlot(m_spinFrames[m_frameIndex]);
		}
	}

	// the slot can never be used (not yet unlocked in the game)
	public void setFunctionLock(bool _lock)
	{
		m_funcLock = _lock;
	}

	// what the slot shows before any spin
	public void setOriginalSpinCondition(SlotAnimationInfo _info)
	{
		showSlot(_info);
	}

	public void startSpin(SlotAnimationInfo[] _frames, int _stopIndex)
	{
		m_spinFrames = _frames;
		m_stopIndex = _stopIndex;
		m_frameIndex = 0;
		m_frameTime = 0f;
		m_animating = true;
		showSlot(m_spinFrames[m_frameIndex]);
	}

	public void stopSpin()
	{
		m_animating = false;
		showSlot(m_spinFrames[m_stopIndex]);
		if (m_animationDoneFunc != null)
			m_animationDoneFunc(m_slotIndex);
	}

	// a locked boost is kept by the next spin
	public void toogleLock()
	{
		m_isLocked = !m_isLocked;
		m_lockSign.SetActive(m_isLocked);
	}

	protected void showSlot(SlotAnimationInfo _info)
	{
		m_renderer.material.mainTexture = _info.m_texturePack;
		m_filter.mesh.uv = _info.m_stillAni.getUVsByIndex(0);
	}

	protected override void onClicked()
	{
		sendMessageWithValue(m_slotIndex);
	}
}
