/// <summary>
/// Value pair of a tile cell type and an integer, with no behaviour.
/// </summary>
public struct arrangementTileData
{
	public TileScript.CELL_TYPE _type;
	public int _number;
}
