/*
 * setInfoFromPackerInfos has to run before frames are read, because it builds the per-frame UV
 * quads; until then getUVsByIndex returns a quad of zero vectors. getNextIndex steps back only
 * when the animation is ping-pong and reversing, and does no range checking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// one animation on a packed sprite sheet: its frames' names, timing and the quad UVs of each frame
[Serializable]
public class tileAnimation
{
	public string m_animationName;
	public List<string> m_animationTextureList;
	public bool m_isPingPong;
	public bool m_isLooping;
	public float m_framePerSeconds;

	protected List<Vector2[]> m_uvs;

	public bool isAnimationTileInfo
	{
		get { return m_uvs != null && m_uvs.Count > 0; }
	}

	public void setInfoFromPackerInfos(float _texWidth, float _texHeight, Dictionary<string, Rect> _frames)
	{
		m_uvs = new List<Vector2[]>();
		for (int i = 0; i < m_animationTextureList.Count; i++)
		{
			// Throws if a listed frame name is not a key in the packer's dictionary.
			Rect frame = _frames[m_animationTextureList[i]];
			float left = frame.x / _texWidth;
			float right = (frame.x + frame.width) / _texWidth;
			// Pixel y counts down from the top while UV v counts up, so it is flipped: a 64-high
			// frame at y 0 on a 256 texture spans v 1.0 down to 0.75.
			float top = 1.0f - frame.y / _texHeight;
			float bottom = 1.0f - (frame.y + frame.height) / _texHeight;
			m_uvs.Add(new Vector2[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(left, top), new Vector2(right, top) });
		}
	}

	public Vector2[] getUVsByIndex(int _index)
	{
		if (!isAnimationTileInfo)
		{
			return new Vector2[4];
		}
		return m_uvs[_index];
	}

	public int getNextIndex(int _current, bool _reverse)
	{
		if (m_isPingPong && _reverse)
		{
			return _current - 1;
		}
		return _current + 1;
	}
}
