/*
 * Maps between the cells of a square board centred on the origin and world positions, checks cells
 * against the board's edges and corners, and turns bug tiles through their facings, one bug at a
 * time or as a pair. The geometry methods share the constants below, so getTilePosAt and the
 * mouse-to-cell methods are inverses of each other. The other members load sprites by name from
 * one texture folder and compare MD5 hashes.
 */
using System;
using UnityEngine;

public static class Util
{
	// board geometry: tile pitch 46, board centred on the origin, x to the right, y index downward
	private const float TILE_SIZE = 46.0f;
	/// <summary>
	/// The left edge sits half the board width left of the origin, which works out to -23 *
	/// BOARD_SIZE.
	/// </summary>
	private const float BOARD_LEFT = -TILE_SIZE * GlobalDefination.BOARD_SIZE / 2;
	/// <summary>
	/// The top edge is positive because world y grows upward while the row index grows downward.
	/// </summary>
	private const float BOARD_TOP = TILE_SIZE * GlobalDefination.BOARD_SIZE / 2;

	// the six outward faces of a bug pair, clockwise: true = the start bug acts (start = left / lower bug)
	private static readonly bool[] m_hPairActors = { true, false, false, false, true, true };
	/// <summary>
	/// Each index pairs with the same index in m_hPairActors, so i names one face: the acting bug
	/// and the way it points.
	/// </summary>
	private static readonly TileScript.CELL_TYPE[] m_hPairDirs = { TileScript.CELL_TYPE.BUG_DAY_UP, TileScript.CELL_TYPE.BUG_DAY_UP, TileScript.CELL_TYPE.BUG_DAY_RIGHT, TileScript.CELL_TYPE.BUG_DAY_DOWN, TileScript.CELL_TYPE.BUG_DAY_DOWN, TileScript.CELL_TYPE.BUG_DAY_LEFT };
	private static readonly bool[] m_vPairActors = { false, false, true, true, true, false };
	private static readonly TileScript.CELL_TYPE[] m_vPairDirs = { TileScript.CELL_TYPE.BUG_DAY_UP, TileScript.CELL_TYPE.BUG_DAY_RIGHT, TileScript.CELL_TYPE.BUG_DAY_RIGHT, TileScript.CELL_TYPE.BUG_DAY_DOWN, TileScript.CELL_TYPE.BUG_DAY_LEFT, TileScript.CELL_TYPE.BUG_DAY_LEFT };

	public static Vector3 getTilePosAt(int _x, int _y, float _z)
	{
		// A cell's centre is half a tile inside its corner, so cell (0, 0) lands at (BOARD_LEFT +
		// 23, BOARD_TOP - 23).
		return new Vector3(BOARD_LEFT + (_x + 0.5f) * TILE_SIZE, BOARD_TOP - (_y + 0.5f) * TILE_SIZE, _z);
	}

	public static Vector3 getTilePosAt(Pos _pos, float _z)
	{
		return getTilePosAt(_pos.x, _pos.y, _z);
	}

	public static int getTileXByMousePos(float _x)
	{
		// Floor is used rather than a cast, so a point 10 units left of the board gives
		// floor(-10/46) = -1 instead of 0, and arePosOutOfBox then rejects it.
		return (int)Math.Floor((_x - BOARD_LEFT) / TILE_SIZE);
	}

	public static int getTileYByMousePos(float _y)
	{
		// The subtraction is reversed from the x case because rows are counted downward from
		// BOARD_TOP.
		return (int)Math.Floor((BOARD_TOP - _y) / TILE_SIZE);
	}

	public static int getTileXMagnet(float _x)
	{
		return getTileXByMousePos(_x);
	}

	public static int getTileYMagnet(float _y)
	{
		return getTileYByMousePos(_y);
	}

	public static bool arePosOutOfBox(Pos _pos)
	{
		return _pos.x < 0 || _pos.x >= GlobalDefination.BOARD_SIZE || _pos.y < 0 || _pos.y >= GlobalDefination.BOARD_SIZE;
	}

	public static bool isPosAtCorner(Pos _pos)
	{
		int last = GlobalDefination.BOARD_SIZE - 1;
		return (_pos.x == 0 || _pos.x == last) && (_pos.y == 0 || _pos.y == last);
	}

	// offsets to the neighbours inside the board
	public static Pos[] getAvailableDirectionPos(Pos _pos)
	{
		Pos[] offsets = { new Pos(-1, 0), new Pos(1, 0), new Pos(0, -1), new Pos(0, 1) };
		// Only the orthogonal offsets that stay on the board are kept: two for a corner cell,
		// three for an edge cell, four elsewhere.
		return Array.FindAll(offsets, o => !arePosOutOfBox(new Pos(_pos.x + o.x, _pos.y + o.y)));
	}

	public static GlobalDefination.Direction getDirectionByPos(Pos _offset)
	{
		// x is tested first, so a diagonal offset counts as LEFT or RIGHT; (0, 0) gives NONE.
		if (_offset.x < 0) return GlobalDefination.Direction.LEFT;
		if (_offset.x > 0) return GlobalDefination.Direction.RIGHT;
		if (_offset.y < 0) return GlobalDefination.Direction.UP;
		if (_offset.y > 0) return GlobalDefination.Direction.DOWN;
		return GlobalDefination.Direction.NONE;
	}

	// the cell a bug facing that way points at
	public static Pos getPosWithDirection(Pos _pos, TileScript.CELL_TYPE _bugType)
	{
		switch (_bugType)
		{
			case TileScript.CELL_TYPE.BUG_DAY_UP: return new Pos(_pos.x, _pos.y - 1);
			case TileScript.CELL_TYPE.BUG_DAY_DOWN: return new Pos(_pos.x, _pos.y + 1);
			case TileScript.CELL_TYPE.BUG_DAY_LEFT: return new Pos(_pos.x - 1, _pos.y);
			case TileScript.CELL_TYPE.BUG_DAY_RIGHT: return new Pos(_pos.x + 1, _pos.y);
		}
		// Any type that is not a facing, including idle, points at its own cell.
		return _pos;
	}

	public static TileScript.CELL_TYPE getNextClockWiseBugTile(TileScript.CELL_TYPE _bugType)
	{
		switch (_bugType)
		{
			case TileScript.CELL_TYPE.BUG_DAY_UP: return TileScript.CELL_TYPE.BUG_DAY_RIGHT;
			case TileScript.CELL_TYPE.BUG_DAY_RIGHT: return TileScript.CELL_TYPE.BUG_DAY_DOWN;
			case TileScript.CELL_TYPE.BUG_DAY_DOWN: return TileScript.CELL_TYPE.BUG_DAY_LEFT;
		}
		// LEFT and every other type map to UP, which closes the cycle.
		return TileScript.CELL_TYPE.BUG_DAY_UP;
	}

	// a bug pair: one bug faces outward, the other idles; each call moves to the next face clockwise
	public static void getDoubleBugNextDirection(TileScript.CELL_TYPE _start, TileScript.CELL_TYPE _end, GlobalDefination.TileMoveOrientation _orientation, out TileScript.CELL_TYPE _newStart, out TileScript.CELL_TYPE _newEnd, out bool _keepCurrent)
	{
		bool isHorizontal = _orientation == GlobalDefination.TileMoveOrientation.HORIZONTAL;
		bool[] actors = isHorizontal ? m_hPairActors : m_vPairActors;
		TileScript.CELL_TYPE[] dirs = isHorizontal ? m_hPairDirs : m_vPairDirs;
		TileScript.CELL_TYPE idle = TileScript.CELL_TYPE.BUG_DAY_IDLE;
		// When no face matches (both bugs idle, for example), next stays 0 and the pair restarts
		// at the first face.
		int next = 0;
		for (int i = 0; i < dirs.Length; ++i)
		{
			// A face matches only if the acting bug has that facing and the other bug is idle.
			if ((actors[i] ? _start : _end) == dirs[i] && (actors[i] ? _end : _start) == idle)
			{
				// Horizontal example: start UP with end idle matches i = 0, so next = 1; actors[1]
				// is false, and the facing passes to the end bug as UP.
				next = (i + 1) % dirs.Length;
				break;
			}
		}
		// true means the start bug is the one facing outward after the turn.
		_keepCurrent = actors[next];
		_newStart = _keepCurrent ? dirs[next] : idle;
		_newEnd = _keepCurrent ? idle : dirs[next];
	}

	// bugs facing any way are one kind
	public static bool areTileTypeSame(TileScript.CELL_TYPE _a, TileScript.CELL_TYPE _b)
	{
		return _a == _b || (isActiveBugType(_a) && isActiveBugType(_b));
	}

	private static bool isActiveBugType(TileScript.CELL_TYPE _type)
	{
		// This depends on the enum's order: every value from UP through IDLE counts as a bug.
		return _type >= TileScript.CELL_TYPE.BUG_DAY_UP && _type <= TileScript.CELL_TYPE.BUG_DAY_IDLE;
	}

	public static string getTextureUsePath()
	{
		return "Textures/";
	}

	// a blank sprite when no art of that name is found
	public static Sprite getSpriteByName(string _name, bool _isLocalized)
	{
		Sprite sprite = Resources.Load<Sprite>(getTextureUsePath() + _name);
		if (sprite == null)
		{
			// The 1x1 fallback means callers never receive null.
			sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		}
		return sprite;
	}

	public static string getMd5Hash(string _input)
	{
		return EvmevanUtils.getMd5Hash(_input);
	}

	public static bool verifyMd5Hash(string _input, string _hash)
	{
		// The comparison ignores case, so a hash that differs only in letter case still verifies.
		return string.Equals(getMd5Hash(_input), _hash, StringComparison.OrdinalIgnoreCase);
	}

	// amounts are kept plain: the saved form is the value itself
	public static int encryptInt(int _value)
	{
		return _value;
	}

	public static int decryptInt(int _value)
	{
		return _value;
	}
}
