// names build sprite names (CELL_TYPE_TILE_TYPE)
public enum TILE_TYPE
{
	STILL,
	STANCE,
	ANIMATION1,
	SILHOUETTE,
}
