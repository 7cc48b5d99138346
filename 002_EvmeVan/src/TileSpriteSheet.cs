/*
 * Builds sprite frame data for three texture packs (main tiles, supreme blocks and boosts) and
 * serves the configured tileAnimation entries by name. Awake registers the component as the static
 * Instance and starts startPackTileSprite. That coroutine loads each pack's texture and its
 * same-named JSON from Resources, turns the JSON "frames" into rectangles, and hands the texture
 * size and rectangles to every tileAnimation in the matching list. SpriteSheetReady is false
 * during that work and true afterward, and the texture properties stay null until their pack is
 * loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileSpriteSheet : MonoBehaviour {
	
	/// <summary>
	/// Static, so it reflects the last component that ran the loading coroutine.
	/// </summary>
	protected static bool m_isSpriteSheetReady;
	public static bool SpriteSheetReady
	{
		get { return m_isSpriteSheetReady; }
	}

	public string m_texturePackConfigFile;
	public List<tileAnimation> m_listTileAnimation;
	protected Texture2D m_texturePack;

	public string m_textureSupremeConfigFile;
	public List<tileAnimation> m_listSupremeAnimation;
	protected Texture2D m_textureSupremePack;

	public string m_textureBoostConfigFile;
	public List<tileAnimation> m_listBoosts;
	protected Texture2D m_textureBoostPack;
	//Boost 
	public tileAnimation getBoostByName(string _name)
	{
		int data_index = findBoostIndexByName(_name);
		if (data_index != -1) {
			return m_listBoosts[data_index];
		}
		// With no match this returns a newly constructed tileAnimation instead of null, one that
		// was never given pack frame data.
		return new tileAnimation();
	}
	protected int findBoostIndexByName(string _name)
	{
		// FindIndex returns the first match, so with duplicate names the earlier list entry wins,
		// and -1 means no match.
		return m_listBoosts.FindIndex(delegate(tileAnimation ni) {
			return ni.m_animationName == _name;
		});
	}

	//for supreme block
	public tileAnimation getSupremeTileAnimationByName(string _supremeName)
	{
		int data_index = findSupremeIndexByAnimationName(_supremeName);
		if (data_index != -1) {
			return m_listSupremeAnimation[data_index];
		}
		return new tileAnimation();
	}
	protected int findSupremeIndexByAnimationName(string _supremeName)
	{
		return m_listSupremeAnimation.FindIndex(delegate(tileAnimation ni) {
			return ni.m_animationName == _supremeName;
		});
	}

	public tileAnimation getTileAnimationByName( string _aniName )
	{
		int data_index = findIndexByAnimationName(_aniName);
		if(data_index != -1)
		{
			return m_listTileAnimation[data_index];
		}
		return new tileAnimation();
	}
	protected int findIndexByAnimationName(string _aniName)
	{
		return m_listTileAnimation.FindIndex(delegate(tileAnimation ni) {
			return ni.m_animationName == _aniName;
		});
	}
	
	/// <summary>
	/// Runs synchronously up to its only yield at the end, so when it is started from Awake all
	/// three packs are processed before Awake returns.
	/// </summary>
	public IEnumerator startPackTileSprite()
	{
		Debug.Log("startPackTileSprite");
		m_isSpriteSheetReady = false;

		// The texture and its frame JSON share one Resources path and differ only by the requested
		// type.
		m_texturePack = Resources.Load(Util.getTextureUsePath() + m_texturePackConfigFile, typeof(Texture2D)) as Texture2D;
		TextAsset _txtAst = Resources.Load(Util.getTextureUsePath() + m_texturePackConfigFile, typeof(TextAsset)) as TextAsset;
		// Concatenating with an empty string uses TextAsset.ToString, which yields the asset's
		// text.
		var dict = MiniJSON.Json.Deserialize("" + _txtAst) as IDictionary;
		var _frames = dict["frames"] as IDictionary;
		float _width = m_texturePack.width;
		float _height = m_texturePack.height;
		Dictionary<string, Rect> _list = new Dictionary<string, Rect>();
		foreach (System.Collections.DictionaryEntry item in _frames) {
			var rectInfo = (item.Value as IDictionary)["frame"] as IDictionary;
			// Example: frame {x:0,y:32,w:16,h:16} under key "a" becomes _list["a"] =
			// Rect(0,32,16,16). Values go through ToString and int.Parse, so each must be a whole
			// number.
			_list.Add(item.Key.ToString(), new Rect(int.Parse(rectInfo["x"].ToString()), int.Parse(rectInfo["y"].ToString()), int.Parse(rectInfo["w"].ToString()), int.Parse(rectInfo["h"].ToString())));
		}
		for (int i = 0; i < m_listTileAnimation.Count; i++) { 
			// Each animation in the list is given the same pack size and the full rectangle map.
			m_listTileAnimation[i].setInfoFromPackerInfos(_width, _height, _list);
		}
		//-------------------------------------------------------------------------------------------
		//for supreme block loading
		m_textureSupremePack = Resources.Load(Util.getTextureUsePath() + m_textureSupremeConfigFile, typeof(Texture2D)) as Texture2D;
		TextAsset _txtSupremeAst = Resources.Load(Util.getTextureUsePath() + m_textureSupremeConfigFile, typeof(TextAsset)) as TextAsset;
		dict = MiniJSON.Json.Deserialize("" + _txtSupremeAst) as IDictionary;
		_frames = dict["frames"] as IDictionary;
		_width = m_textureSupremePack.width;
		_height = m_textureSupremePack.height;
		_list = new Dictionary<string, Rect>();
		foreach (System.Collections.DictionaryEntry item in _frames) {
			var rectInfo = (item.Value as IDictionary)["frame"] as IDictionary;
			_list.Add(item.Key.ToString(), new Rect(int.Parse(rectInfo["x"].ToString()), int.Parse(rectInfo["y"].ToString()), int.Parse(rectInfo["w"].ToString()), int.Parse(rectInfo["h"].ToString())));
		}
		for (int i = 0; i < m_listSupremeAnimation.Count; i++) { 
			m_listSupremeAnimation[i].setInfoFromPackerInfos(_width, _height, _list);
		}
		//-------------------------------------------------------------------------------------------
		//-------------------------------------------------------------------------------------------
		//for boost loading
		m_textureBoostPack = Resources.Load(Util.getTextureUsePath() + m_textureBoostConfigFile, typeof(Texture2D)) as Texture2D;
		TextAsset _txtBoostAst = Resources.Load(Util.getTextureUsePath() + m_textureBoostConfigFile, typeof(TextAsset)) as TextAsset;
		dict = MiniJSON.Json.Deserialize("" + _txtBoostAst) as IDictionary;
		_frames = dict["frames"] as IDictionary;
		_width = m_textureBoostPack.width;
		_height = m_textureBoostPack.height;
		_list = new Dictionary<string, Rect>();
		foreach (System.Collections.DictionaryEntry item in _frames) {
			var rectInfo = (item.Value as IDictionary)["frame"] as IDictionary;
			_list.Add(item.Key.ToString(), new Rect(int.Parse(rectInfo["x"].ToString()), int.Parse(rectInfo["y"].ToString()), int.Parse(rectInfo["w"].ToString()), int.Parse(rectInfo["h"].ToString())));
		}
		for (int i = 0; i < m_listBoosts.Count; i++) { 
			m_listBoosts[i].setInfoFromPackerInfos(_width, _height, _list);
		}

		m_isSpriteSheetReady = true;
		yield return null;
	}
	protected static TileSpriteSheet m_instance = null;
	public static TileSpriteSheet Instance
	{
		get { return m_instance; }
	}
	void Awake() 
	{
		// Each Awake overwrites the static reference, so the most recently awakened component
		// becomes Instance.
		m_instance = this;
		StartCoroutine("startPackTileSprite");
	}

	public Texture2D mainTex
	{
		get { return m_texturePack; }
	}

	public Texture2D supremeTex
	{
		get { return m_textureSupremePack; }
	}

	public Texture2D boostTex
	{
		get { return m_textureBoostPack; }
	}
}
