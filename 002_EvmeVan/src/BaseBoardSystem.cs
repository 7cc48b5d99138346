using System.Collections.Generic;
using UnityEngine;

/*
 * The board both game modes stand on: the 6x6 cells, the state machine stepped every frame on m_boardStatus,
 * the input on the tiles, the map, new tiles, the combination rule and the two ways of moving tiles.
 * y of a cell grows downward (Util.getTilePosAt).
 */
public abstract class BaseBoardSystem : MonoBehaviour
{
	protected const int ROW = GlobalDefination.BOARD_SIZE;
	protected const int COL = GlobalDefination.BOARD_SIZE;

	protected const float TILE_COMBINE_TIME = 0.2f;
	protected const float TILE_FALLING_TIME = 0.1f;
	protected const float TILE_RANDOM_FALLING_COST = 0.1f;

	private const float TILE_SIZE = 46.0f;
	// A drag shorter than this picks no line yet (a tap stays a tap).
	private const float MOVE_START_DISTANCE = 10.0f;

	public static GlobalDefination.BoardStatus m_boardStatus = GlobalDefination.BoardStatus.ERROR_INPUT;

	// Set while the game is forced into pause (the app went to the background): the board takes no input.
	public static bool m_emergencyClickStatus = false;

	public static bool isAvailableForInput
	{
		get { return m_boardStatus == GlobalDefination.BoardStatus.WAITING_FOR_INPUT && !m_emergencyClickStatus; }
	}

	public GameObject m_tileInstancePrefab;
	public MovementSystem m_movementScript;
	public DropSystem m_dropScript;
	public BasicUnitySpriteSetup m_bgSprite;

	// z of the tiles; the blank lies 2 behind, moving clones 1 in front.
	public float m_tileDepth = 90.0f;

	protected TileData[,] m_tileData;
	protected arrangementTileData[] m_newTilesData;
	protected List<GameObject> m_unUsedObjects;
	protected List<TileData> m_affectedTileList;

	protected Pos m_lastBlankPos;
	protected Pos m_startClickedTile;
	protected Vector3 m_startClickedPos;
	protected GlobalDefination.TileMoveOrientation m_orientation;

	// The wrap-around images of a line moved wormhole style.
	protected GameObject m_clonedTile;
	protected GameObject m_clonedTile2;
	protected Vector3 m_clonedPos;
	protected Vector3 m_clonedPos2;

	protected bool m_isBoardInit;

	// Called every frame when set.
	protected GlobalDefination.onVoidFunction m_update;

	// A new board takes no input until its mode starts it.
	private void Awake()
	{
		m_boardStatus = GlobalDefination.BoardStatus.ERROR_INPUT;
	}

	protected void initBase()
	{
		m_affectedTileList = new List<TileData>();
		m_unUsedObjects = new List<GameObject>();
		m_orientation = GlobalDefination.TileMoveOrientation.NONE;
		m_startClickedTile = new Pos();
		m_clonedTile = null;
		m_clonedTile2 = null;
		m_emergencyClickStatus = false;
	}

	private void Update()
	{
		if (m_update != null)
		{
			m_update();
		}

		switch (m_boardStatus)
		{
			case GlobalDefination.BoardStatus.TILE_INHAND_MOVING:
				onStatusTileInHandMoving();
				break;
			case GlobalDefination.BoardStatus.ITEM_INHAND_MOVING:
				onStatusItemInHandMoving();
				break;
			case GlobalDefination.BoardStatus.MAGNET_TARGETTING:
				onStatusMagnetTargetting();
				break;
			case GlobalDefination.BoardStatus.TILE_MOVING_ITSELF:
				onStatusTileMovingItSelf();
				break;
			case GlobalDefination.BoardStatus.CHECK_BREAK_STONE:
				onStatusCheckBreakStone();
				break;
			case GlobalDefination.BoardStatus.CHECK_COMBINATION:
				onStatusCheckCombination();
				break;
			case GlobalDefination.BoardStatus.COMBINING:
				onStatusCheckCombining();
				break;
			case GlobalDefination.BoardStatus.REACH_TOP_TILE_PRE_ACTION:
				onStatusCheckBeforeDepart();
				break;
			case GlobalDefination.BoardStatus.REACH_TOP_TILE_ACTION:
				onStatusCheckReachTop();
				break;
			case GlobalDefination.BoardStatus.GENERATE_NEW_TILES:
				onStatusGenerateNewTilesIfAny();
				break;
			case GlobalDefination.BoardStatus.TILES_FALLING:
				onStatusTilesFalling();
				break;
			case GlobalDefination.BoardStatus.TILES_SHUFFLING:
				onStatusTileShuffling();
				break;
			case GlobalDefination.BoardStatus.SAVE_GAME:
				onStatusSaveGame();
				break;
			case GlobalDefination.BoardStatus.CHECK_END_GAME:
				onStatusCheckEndGame();
				break;
			case GlobalDefination.BoardStatus.END_GAME_PRE:
				onStatusEndGamePre();
				break;
		}

		if (m_emergencyClickStatus)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0) && m_boardStatus == GlobalDefination.BoardStatus.WAITING_FOR_INPUT && !m_movementScript.isMovementTriggered)
		{
			RaycastHit hit;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
			{
				onMouseDown(hit.collider.gameObject);
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			switch (m_boardStatus)
			{
				case GlobalDefination.BoardStatus.TILE_INHAND_MOVING:
					onMouseUpTileInHand(Camera.main.ScreenToWorldPoint(Input.mousePosition));
					break;
				case GlobalDefination.BoardStatus.ITEM_INHAND_MOVING:
					onMouseUpItemInHand();
					break;
				case GlobalDefination.BoardStatus.MAGNET_TARGETTING:
					onMouseUpMagnetTargetting();
					break;
			}
		}
	}

	protected virtual void setBoardStatus(GlobalDefination.BoardStatus _status)
	{
		m_boardStatus = _status;
	}

	#region input
	// A press on a tile takes it in hand (the blank cannot be taken).
	protected virtual bool onMouseDown(GameObject _mouseDownObj)
	{
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				if (m_tileData[x, y].obj != _mouseDownObj)
				{
					continue;
				}

				if (m_tileData[x, y].type == TileScript.CELL_TYPE.BLANK_SLOT)
				{
					return false;
				}

				m_startClickedTile = new Pos(x, y);
				m_startClickedPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				setBoardStatus(GlobalDefination.BoardStatus.TILE_INHAND_MOVING);
				return true;
			}
		}
		return false;
	}

	protected abstract void onStatusTileInHandMoving();

	protected abstract void onMouseUpTileInHand(Vector3 _mousePosition);

	protected virtual void onStatusItemInHandMoving()
	{
	}

	protected virtual void onMouseUpItemInHand()
	{
	}

	protected virtual void onStatusMagnetTargetting()
	{
	}

	protected virtual void onMouseUpMagnetTargetting()
	{
	}

	protected virtual void onStatusTileMovingItSelf()
	{
	}
	#endregion

	#region state hooks
	// No stones on this board: straight to the combination.
	protected virtual void onStatusCheckBreakStone()
	{
		setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
	}

	protected abstract void onStatusCheckCombination();

	protected abstract void triggerCombining();

	// The merging tiles have moved in: go on.
	protected virtual void onStatusCheckCombining()
	{
		if (!m_movementScript.isMovementTriggered)
		{
			onStatusCombinedActionDone();
		}
	}

	protected abstract void onStatusCombinedActionDone();

	protected abstract void onStatusCheckBeforeDepart();

	protected virtual void onStatusCheckReachTop()
	{
	}

	protected abstract void onStatusGenerateNewTilesIfAny();

	// Once the new tiles are in, fill again if any cell is still empty.
	protected void onStatusTilesFalling()
	{
		if (!m_movementScript.isMovementTriggered)
		{
			setBoardStatus(GlobalDefination.BoardStatus.GENERATE_NEW_TILES);
		}
	}

	protected abstract void onStatusTileShuffling();

	protected virtual void onStatusSaveGame()
	{
	}

	protected abstract void onStatusCheckEndGame();

	protected virtual void onStatusEndGamePre()
	{
	}
	#endregion

	#region map
	protected void createEmptyMap()
	{
		m_tileData = new TileData[COL, ROW];
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				m_tileData[x, y] = new TileData();
				m_tileData[x, y].setLoc(x, y);
				m_tileData[x, y].combineTileLoc = new Pos(x, y);
			}
		}
	}

	// Every empty cell gets one of m_newTilesData's tiles, in random order.
	protected virtual void createNewMap()
	{
		List<TileScript.CELL_TYPE> newTiles = new List<TileScript.CELL_TYPE>();
		for (int i = 0; i < m_newTilesData.Length; ++i)
		{
			for (int j = 0; j < m_newTilesData[i]._number; ++j)
			{
				newTiles.Add(m_newTilesData[i]._type);
			}
		}

		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				if (m_tileData[x, y].type == TileScript.CELL_TYPE.EMPTY_SLOT && newTiles.Count > 0)
				{
					int index = Random.Range(0, newTiles.Count);
					m_tileData[x, y].type = newTiles[index];
					newTiles.RemoveAt(index);
				}
			}
		}
	}

	// Every cell gets its tile object, which falls in from above the board.
	protected virtual void mapDataToTiles()
	{
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				m_tileData[x, y].obj = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(x, -1, m_tileDepth), Quaternion.identity);
				m_tileData[x, y].obj.transform.parent = this.gameObject.transform;

				m_tileData[x, y].script = m_tileData[x, y].obj.GetComponent<TileScript>();
				m_tileData[x, y].script.setBoardTileType(true);
				m_tileData[x, y].script.setupTile(m_tileData[x, y].type, 0, TILE_TYPE.STILL);

				m_tileData[x, y].objPos = Util.getTilePosAt(x, y, m_tileDepth);
				if (m_tileData[x, y].type == TileScript.CELL_TYPE.BLANK_SLOT)
				{
					m_tileData[x, y].objPos += new Vector3(0, 0, 2);
				}
				m_tileData[x, y].setLoc(x, y);

				m_movementScript.addNewMoveData(new MoveData(m_tileData[x, y].obj,
					m_tileData[x, y].objPos,
					TILE_FALLING_TIME * (y + 1) + Random.Range(0.0f, TILE_RANDOM_FALLING_COST),
					TILE_FALLING_TIME * (ROW - y - 1),
					false, GlobalDefination.MoveType.TILE_FALLING, Audio.TILE_DROP, false));
			}
		}

		setBoardStatus(GlobalDefination.BoardStatus.TILES_FALLING);
		m_movementScript.triggerMovement();
	}

	// Each empty cell gets the next drop, on a pooled object if any is left, falling in from above; it is to be checked.
	// The caller triggers the movement.
	protected bool generateNewTiles()
	{
		bool isGenerated = false;
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				if (m_tileData[x, y].type != TileScript.CELL_TYPE.EMPTY_SLOT)
				{
					continue;
				}

				GameObject newObj;
				if (m_unUsedObjects.Count > 0)
				{
					newObj = m_unUsedObjects[0];
					m_unUsedObjects.RemoveAt(0);
					newObj.name = m_tileInstancePrefab.name + "(Clone)";
					newObj.SetActive(true);
					newObj.transform.position = Util.getTilePosAt(x, -1, m_tileDepth);
					newObj.transform.localRotation = Quaternion.identity;
				}
				else
				{
					newObj = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(x, -1, m_tileDepth), Quaternion.identity);
					newObj.transform.parent = this.gameObject.transform;
					newObj.GetComponent<TileScript>().setBoardTileType(true);
				}

				TileScript newScript = newObj.GetComponent<TileScript>();
				newScript.setFreezed(false);
				newScript.resetMultiplier();

				m_tileData[x, y].obj = newObj;
				m_tileData[x, y].script = newScript;
				m_tileData[x, y].type = m_dropScript.getNextDrops();
				newScript.setupTile(m_tileData[x, y].type, 0, TILE_TYPE.STILL);

				m_tileData[x, y].objPos = Util.getTilePosAt(x, y, m_tileDepth);
				m_tileData[x, y].setLoc(x, y);
				m_tileData[x, y].setCheck();

				m_movementScript.addNewMoveData(new MoveData(newObj,
					m_tileData[x, y].objPos,
					TILE_FALLING_TIME * (y + 1) + Random.Range(0.0f, TILE_RANDOM_FALLING_COST),
					0.0f,
					false, GlobalDefination.MoveType.TILE_FALLING, Audio.TILE_DROP, false));

				isGenerated = true;
			}
		}
		return isGenerated;
	}

	public bool checkHasTile(TileScript.CELL_TYPE _type)
	{
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				if (m_tileData[x, y].type == _type)
				{
					return true;
				}
			}
		}
		return false;
	}
	#endregion

	#region combination
	// Stones break their own way (CHECK_BREAK_STONE); the blank, empty cells and what has left the board never merge.
	private bool isCombinableType(TileScript.CELL_TYPE _type)
	{
		return _type > TileScript.CELL_TYPE.BLANK_SLOT && _type != TileScript.CELL_TYPE.STONE && _type != TileScript.CELL_TYPE.MYSTERY_STONE;
	}

	// From each cell to be checked: three or more connected tiles of its kind merge on it.
	protected bool checkCombinationTrigger()
	{
		return findCombination(true);
	}

	// As checkCombinationTrigger, changing nothing: would any cell to be checked merge?
	protected bool checkAnyCombine()
	{
		return findCombination(false);
	}

	// The chain of each cell to be checked. _isMarking: a chain of three or more is marked to merge on that cell, a
	// shorter one's cell is checked no more. Otherwise nothing changes and the first such chain answers.
	private bool findCombination(bool _isMarking)
	{
		bool isFound = false;
		for (int y = 0; y < ROW; ++y)
		{
			for (int x = 0; x < COL; ++x)
			{
				if (m_tileData[x, y].status != GlobalDefination.TileDataStatus.CHECK || !isCombinableType(m_tileData[x, y].type))
				{
					continue;
				}

				List<Pos> recordList;
				Pos chainTilePos;
				Pos[] chainList = checkTile(x, y, m_tileData[x, y].type, out recordList, out chainTilePos);
				for (int i = 0; i < recordList.Count; ++i)
				{
					m_tileData[recordList[i].x, recordList[i].y].chainCheck = false;
				}

				if (chainList.Length < 3)
				{
					if (_isMarking)
					{
						m_tileData[x, y].status = GlobalDefination.TileDataStatus.NONE;
					}
					continue;
				}

				if (!_isMarking)
				{
					return true;
				}

				for (int i = 0; i < chainList.Length; ++i)
				{
					m_tileData[chainList[i].x, chainList[i].y].status = GlobalDefination.TileDataStatus.FOUND_MATCH;
					m_tileData[chainList[i].x, chainList[i].y].combineTileLoc = chainTilePos;
					m_tileData[chainList[i].x, chainList[i].y].combineChainCount = chainList.Length;
				}
				isFound = true;
			}
		}
		return isFound;
	}

	// The tiles of _type's kind connected to (x, y); _recordList holds the cells marked visited (chainCheck), for the
	// caller to clear; _chainPos is the cell the chain merges on: the one it was searched from.
	protected Pos[] checkTile(int _x, int _y, TileScript.CELL_TYPE _type, out List<Pos> _recordList, out Pos _chainPos)
	{
		_recordList = new List<Pos>();
		_chainPos = new Pos(_x, _y);
		collectChain(new Pos(_x, _y), _type, _recordList);
		return _recordList.ToArray();
	}

	private void collectChain(Pos _pos, TileScript.CELL_TYPE _type, List<Pos> _recordList)
	{
		TileData cell = m_tileData[_pos.x, _pos.y];
		if (cell.chainCheck || !Util.areTileTypeSame(_type, cell.type))
		{
			return;
		}

		cell.chainCheck = true;
		_recordList.Add(_pos);

		Pos[] dirs = Util.getAvailableDirectionPos(_pos);
		for (int i = 0; i < dirs.Length; ++i)
		{
			collectChain(new Pos(_pos.x + dirs[i].x, _pos.y + dirs[i].y), _type, _recordList);
		}
	}

	// The _count - 1 cells nearest _center (ring by ring, the cells already of _type first in each ring), without the
	// blank: together with _center they are connected. _checkedTile marks the cells already taken.
	protected List<Pos> getNearbyTile(Pos _center, bool[,] _checkedTile, TileScript.CELL_TYPE _type, int _count)
	{
		List<Pos> nearby = new List<Pos>();
		List<Pos> ring = new List<Pos>();
		ring.Add(_center);
		_checkedTile[_center.x, _center.y] = true;

		while (nearby.Count < _count - 1 && ring.Count > 0)
		{
			List<Pos> sameRing = new List<Pos>();
			List<Pos> otherRing = new List<Pos>();
			for (int i = 0; i < ring.Count; ++i)
			{
				Pos[] dirs = Util.getAvailableDirectionPos(ring[i]);
				for (int j = 0; j < dirs.Length; ++j)
				{
					Pos next = new Pos(ring[i].x + dirs[j].x, ring[i].y + dirs[j].y);
					if (_checkedTile[next.x, next.y])
					{
						continue;
					}
					_checkedTile[next.x, next.y] = true;

					TileScript.CELL_TYPE nextType = m_tileData[next.x, next.y].type;
					if (nextType == TileScript.CELL_TYPE.BLANK_SLOT || nextType == TileScript.CELL_TYPE.EMPTY_SLOT)
					{
						continue;
					}

					if (nextType == _type)
					{
						sameRing.Add(next);
					}
					else
					{
						otherRing.Add(next);
					}
				}
			}

			ring = sameRing;
			ring.AddRange(otherRing);
			for (int i = 0; i < ring.Count && nearby.Count < _count - 1; ++i)
			{
				nearby.Add(ring[i]);
			}
		}
		return nearby;
	}
	#endregion

	#region movement
	// The two cells trade their tiles; both are to be checked. Outside a move by hand the tiles glide to their new
	// cells (the caller triggers the movement); a line moved by hand is put in place by the move itself.
	protected virtual void swapTile(Pos _pos1, Pos _pos2)
	{
		TileData tile1 = m_tileData[_pos1.x, _pos1.y];
		TileData tile2 = m_tileData[_pos2.x, _pos2.y];

		GameObject obj = tile1.obj;
		tile1.obj = tile2.obj;
		tile2.obj = obj;

		TileScript script = tile1.script;
		tile1.script = tile2.script;
		tile2.script = script;

		TileScript.CELL_TYPE type = tile1.type;
		tile1.type = tile2.type;
		tile2.type = type;

		GlobalDefination.Direction bugPartner = tile1.bugPartner;
		tile1.bugPartner = tile2.bugPartner;
		tile2.bugPartner = bugPartner;

		tile1.objPos = Util.getTilePosAt(_pos1, m_tileDepth);
		tile2.objPos = Util.getTilePosAt(_pos2, m_tileDepth);
		tile1.setCheck();
		tile2.setCheck();

		if (m_orientation == GlobalDefination.TileMoveOrientation.NONE)
		{
			m_movementScript.addNewMoveData(new MoveData(tile1.obj, tile1.objPos, TILE_COMBINE_TIME, 0.0f, false, GlobalDefination.MoveType.DEFAULT, Audio.NONE, false));
			m_movementScript.addNewMoveData(new MoveData(tile2.obj, tile2.objPos, TILE_COMBINE_TIME, 0.0f, false, GlobalDefination.MoveType.DEFAULT, Audio.NONE, false));
		}
	}

	// After a move by hand: no clones, no line, no tile in hand.
	protected void clearMovingCalculationSet()
	{
		if (m_clonedTile != null)
		{
			Destroy(m_clonedTile);
			m_clonedTile = null;
		}
		if (m_clonedTile2 != null)
		{
			Destroy(m_clonedTile2);
			m_clonedTile2 = null;
		}

		m_affectedTileList.Clear();
		m_orientation = GlobalDefination.TileMoveOrientation.NONE;
		m_startClickedTile = new Pos();
	}

	// Blank position style: the pressed tile and those between it and the blank can slide one cell into the blank.
	// A frozen tile on the way stops it.
	protected bool mouseDownCheckBlankStyle()
	{
		if (m_startClickedTile.x != m_lastBlankPos.x && m_startClickedTile.y != m_lastBlankPos.y)
		{
			return false;
		}

		int stepX = System.Math.Sign(m_lastBlankPos.x - m_startClickedTile.x);
		int stepY = System.Math.Sign(m_lastBlankPos.y - m_startClickedTile.y);

		m_affectedTileList.Clear();
		for (Pos cell = m_startClickedTile; !cell.isTheSame(m_lastBlankPos); cell = new Pos(cell.x + stepX, cell.y + stepY))
		{
			if (m_tileData[cell.x, cell.y].script.isFrozen)
			{
				m_tileData[cell.x, cell.y].script.animateFreezeObjectBigBubble();
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ERROR_TILE);
				m_affectedTileList.Clear();
				return false;
			}
			m_affectedTileList.Add(m_tileData[cell.x, cell.y]);
		}

		if (m_startClickedTile.y == m_lastBlankPos.y)
		{
			m_orientation = GlobalDefination.TileMoveOrientation.HORIZONTAL;
		}
		else
		{
			m_orientation = GlobalDefination.TileMoveOrientation.VERTICAL;
		}
		return true;
	}

	// The world direction from the pressed tile toward the blank.
	private Vector3 getBlankDirection()
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.HORIZONTAL)
		{
			return new Vector3(System.Math.Sign(m_lastBlankPos.x - m_startClickedTile.x), 0, 0);
		}
		return new Vector3(0, -System.Math.Sign(m_lastBlankPos.y - m_startClickedTile.y), 0);
	}

	// How far the drag went toward the blank, within one tile.
	private float getBlankMoveDistance(Vector3 _delta)
	{
		Vector3 dir = getBlankDirection();
		float distance = _delta.x * dir.x + _delta.y * dir.y;
		if (distance < 0)
		{
			return 0;
		}
		if (distance > TILE_SIZE)
		{
			return TILE_SIZE;
		}
		return distance;
	}

	protected void blankPosStyleMoving(Vector3 _delta)
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.NONE)
		{
			return;
		}

		Vector3 offset = getBlankDirection() * getBlankMoveDistance(_delta);
		for (int i = 0; i < m_affectedTileList.Count; ++i)
		{
			m_affectedTileList[i].obj.transform.position = m_affectedTileList[i].objPos + offset;
		}
	}

	// Released past half a tile: the tiles take their new cells and the blank lands where the press was.
	// Otherwise they go back.
	protected bool isBlankPosStyleMovementHappens(Vector3 _mousePosition)
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.NONE)
		{
			return false;
		}

		bool isMoved = getBlankMoveDistance(_mousePosition - m_startClickedPos) >= TILE_SIZE * 0.5f;
		Pos blankPos = m_lastBlankPos;
		if (isMoved)
		{
			Pos emptyPos = blankPos;
			for (int i = m_affectedTileList.Count - 1; i >= 0; --i)
			{
				swapTile(emptyPos, m_affectedTileList[i].objOriLoc);
				emptyPos = m_affectedTileList[i].objOriLoc;
			}
			m_tileData[blankPos.x, blankPos.y].obj.transform.position = m_tileData[blankPos.x, blankPos.y].objPos;
		}

		for (int i = 0; i < m_affectedTileList.Count; ++i)
		{
			m_affectedTileList[i].obj.transform.position = m_affectedTileList[i].objPos;
		}
		return isMoved;
	}

	// Wormhole style: the whole row or column turns round; what leaves one end comes in at the other.
	protected void wormHoleStyleMoving(Vector3 _delta)
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.NONE)
		{
			if (Mathf.Abs(_delta.x) < MOVE_START_DISTANCE && Mathf.Abs(_delta.y) < MOVE_START_DISTANCE)
			{
				return;
			}
			startWormHoleLine(Mathf.Abs(_delta.x) >= Mathf.Abs(_delta.y));
		}

		int count = m_affectedTileList.Count;
		float shift = getLineShift(_delta);
		shift -= Mathf.Floor(shift / count) * count;

		for (int i = 0; i < count; ++i)
		{
			TileData tile = m_affectedTileList[i];
			float index = i + shift;
			if (index >= count)
			{
				index -= count;
			}
			tile.obj.transform.position = getLinePos(index, tile.objPos.z);

			if (index < count - 1)
			{
				tile.script.setAlpha(1);
				continue;
			}

			// Across the end: the tile fades out there (m_clonedTile2) while it fades in at the start (m_clonedTile).
			tile.script.setAlpha(0);
			setupClone(m_clonedTile, tile, getLinePos(index - count, m_tileDepth - 1.0f), index - (count - 1));
			setupClone(m_clonedTile2, tile, getLinePos(index, m_tileDepth - 1.0f), count - index);
		}
	}

	// The line through the pressed tile, in cell order, and its two clones, as FastPaceBoard sets them for its own moves.
	private void startWormHoleLine(bool _isHorizontal)
	{
		m_affectedTileList.Clear();
		if (_isHorizontal)
		{
			m_orientation = GlobalDefination.TileMoveOrientation.HORIZONTAL;
			for (int x = 0; x < COL; ++x)
			{
				m_affectedTileList.Add(m_tileData[x, m_startClickedTile.y]);
			}
			m_clonedTile = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(0, m_startClickedTile.y, m_tileDepth - 1.0f), Quaternion.identity);
			m_clonedTile2 = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(COL - 1, m_startClickedTile.y, m_tileDepth - 1.0f), Quaternion.identity);
		}
		else
		{
			m_orientation = GlobalDefination.TileMoveOrientation.VERTICAL;
			for (int y = 0; y < ROW; ++y)
			{
				m_affectedTileList.Add(m_tileData[m_startClickedTile.x, y]);
			}
			m_clonedTile = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(m_startClickedTile.x, 0, m_tileDepth - 1.0f), Quaternion.identity);
			m_clonedTile2 = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(m_startClickedTile.x, ROW - 1, m_tileDepth - 1.0f), Quaternion.identity);
		}

		TileData lastTile = m_affectedTileList[m_affectedTileList.Count - 1];

		m_clonedTile.transform.parent = this.gameObject.transform;
		m_clonedTile.GetComponent<TileScript>().setupTile(lastTile.type, 0, TILE_TYPE.STILL);
		m_clonedTile.GetComponent<TileScript>().setAlpha(0);
		m_clonedPos = m_clonedTile.transform.position;

		m_clonedTile2.transform.parent = this.gameObject.transform;
		m_clonedTile2.GetComponent<TileScript>().setupTile(lastTile.type, 0, TILE_TYPE.STILL);
		m_clonedTile2.GetComponent<TileScript>().setAlpha(1);
		m_clonedPos2 = m_clonedTile2.transform.position;
	}

	private void setupClone(GameObject _clone, TileData _tile, Vector3 _pos, float _alpha)
	{
		TileScript cloneScript = _clone.GetComponent<TileScript>();
		cloneScript.setupTile(_tile.type, 0, TILE_TYPE.STILL);
		cloneScript.m_renderer.enabled = _tile.script.m_renderer.enabled;
		cloneScript.setAlpha(_alpha);
		_clone.transform.position = _pos;
	}

	// Cells the drag went along the line (toward higher cell indices).
	private float getLineShift(Vector3 _delta)
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.HORIZONTAL)
		{
			return _delta.x / TILE_SIZE;
		}
		return -_delta.y / TILE_SIZE;
	}

	// The world position of a (fractional) cell index on the line.
	private Vector3 getLinePos(float _index, float _z)
	{
		Vector3 pos = Util.getTilePosAt(m_affectedTileList[0].objOriLoc, _z);
		if (m_orientation == GlobalDefination.TileMoveOrientation.HORIZONTAL)
		{
			pos.x += _index * TILE_SIZE;
		}
		else
		{
			pos.y -= _index * TILE_SIZE;
		}
		return pos;
	}

	// Released: the line turns by the nearest whole number of cells; none and it goes back.
	protected bool isWormHoleStyleMovementHappens(Vector3 _mousePosition)
	{
		if (m_orientation == GlobalDefination.TileMoveOrientation.NONE)
		{
			return false;
		}

		int count = m_affectedTileList.Count;
		int shift = (int)Mathf.Floor(getLineShift(_mousePosition - m_startClickedPos) + 0.5f) % count;
		if (shift < 0)
		{
			shift += count;
		}

		// Each turn by one cell: the first cell trades with every other in order.
		for (int s = 0; s < shift; ++s)
		{
			for (int i = 1; i < count; ++i)
			{
				swapTile(m_affectedTileList[0].objOriLoc, m_affectedTileList[i].objOriLoc);
			}
		}

		for (int i = 0; i < count; ++i)
		{
			m_affectedTileList[i].obj.transform.position = m_affectedTileList[i].objPos;
			m_affectedTileList[i].script.setAlpha(1);
		}
		return shift != 0;
	}
	#endregion
}
