/*
 * Draws an experience bar by clipping a quad's right edge and UVs to a fraction, and shows the
 * experience and level text from the player's game data. init must run before updateBar, because
 * it caches the mesh's original vertices and UVs.
 */
using UnityEngine;

public class ExpScript : MonoBehaviour {

    public TextMesh m_tx;
    public TextMesh m_lvltx;
    public GameObject m_expBar;
    public GameObject m_lvlText;
    protected MeshFilter m_meshFil;
    protected Vector3[] m_startingVertex;
    protected Vector2[] m_startingUV;
	
	// Use this for initialization
	void Start () {
	}
	
    public void init(){
        m_meshFil = m_expBar.GetComponent(typeof(MeshFilter)) as MeshFilter;
        m_startingVertex = m_meshFil.mesh.vertices;
        m_startingUV = m_meshFil.mesh.uv;
        m_lvltx = m_lvlText.GetComponent(typeof(TextMesh)) as TextMesh;
    }
    /// <summary>
    /// Starts from the cached originals on every call, so changes never compound. Vertices at x =
    /// 0.5 move to -0.5 + percentage and UVs at u = 1 become percentage, which crops the texture
    /// instead of stretching it; for example 0.25 puts the edge at -0.25.
    /// </summary>
    public void updateBar(float percentage = 1f)
    {
        Vector3[] tempVertex = m_startingVertex.Clone() as Vector3[];
        for (int i = 0; i < tempVertex.Length; i++)
        {
            if (tempVertex[i].x == 0.5f)
            {
                tempVertex[i].x = -0.5f + (percentage * 1f);
            }
        }
        m_meshFil.mesh.vertices = tempVertex;


        Vector2[] tempUV = m_startingUV.Clone() as Vector2[];
        for (int i = 0; i < tempUV.Length; i++)
        {
            if (tempUV[i].x == 1f)
            {
                tempUV[i].x = percentage * 1f;
            }
        }
        m_meshFil.mesh.uv = tempUV;
    }
    public void updateExpAmount()
    {
        int _curExp = PlayerSystem.getInstance().getGameData().getExpValue();
        int _nextExp = PlayerSystem.getInstance().getGameData().getNextLevelExpRequirement();
        // Float division, so 30 of 120 gives 0.25 rather than 0.
        float temp = (float)_curExp / (float)_nextExp;
        m_tx.text = _curExp + "/" + _nextExp;
        updateBar(temp);
    }
    public void updateLvlAmount(){
		m_lvltx.text = string.Format(StringTable.getString(83), PlayerSystem.getInstance().getGameData().getLvlValue());
    }
}
