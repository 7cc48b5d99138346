/*
 * One spin-slot frame: a sprite sheet, its still animation and a level.
 */
using UnityEngine;

public struct SlotAnimationInfo
{
	public Texture2D m_texturePack;
	public tileAnimation m_stillAni;
	public int m_level;
}
