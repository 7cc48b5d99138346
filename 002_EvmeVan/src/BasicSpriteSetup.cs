using UnityEngine;

// a mesh quad: its UVs pick a frame of a sprite sheet, or its material takes a texture by name
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BasicSpriteSetup : MonoBehaviour
{
	public MeshFilter m_filter
	{
		get { return GetComponent<MeshFilter>(); }
	}

	public void setTextureByName(string _name)
	{
		GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>(Util.getTextureUsePath() + _name);
	}
}
