/// <summary>
/// A board cell coordinate, compared field by field with isTheSame.
/// </summary>
public struct Pos
{
	public int x;
	public int y;

	public Pos(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	public bool isTheSame(Pos _pos)
	{
		return x == _pos.x && y == _pos.y;
	}

	public bool isTheSame(int _x, int _y)
	{
		return x == _x && y == _y;
	}
}
