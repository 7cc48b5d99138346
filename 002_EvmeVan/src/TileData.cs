using UnityEngine;

/*
 * One cell of the board: the tile object on it and what the board knows of it.
 */
public class TileData
{
	public GameObject obj;
	public TileScript script;
	public TileScript.CELL_TYPE type = TileScript.CELL_TYPE.EMPTY_SLOT;
	public GlobalDefination.TileDataStatus status = GlobalDefination.TileDataStatus.NONE;

	// Where the tile object rests.
	public Vector3 objPos;

	// The cell itself.
	public Pos objOriLoc;

	// The cell a found chain merges on, and the chain's length.
	public Pos combineTileLoc;
	public int combineChainCount;

	// Visited by the chain search.
	public bool chainCheck;

	public GlobalDefination.Direction bugPartner = GlobalDefination.Direction.NONE;

	public void setCheck()
	{
		status = GlobalDefination.TileDataStatus.CHECK;
	}

	public void setFreeze()
	{
		status = GlobalDefination.TileDataStatus.FREEZE;
	}

	public void setLoc(int _x, int _y)
	{
		objOriLoc = new Pos(_x, _y);
	}

	public void setObjPos(Vector3 _pos)
	{
		objPos = _pos;
	}

	public bool isLocSame(Pos _pos)
	{
		return objOriLoc.isTheSame(_pos);
	}

	// The cell is left empty; its object has gone to the pool or elsewhere.
	public void clearTile()
	{
		obj = null;
		script = null;
		type = TileScript.CELL_TYPE.EMPTY_SLOT;
		status = GlobalDefination.TileDataStatus.NONE;
		combineTileLoc = objOriLoc;
		combineChainCount = 0;
		chainCheck = false;
		bugPartner = GlobalDefination.Direction.NONE;
	}
}
