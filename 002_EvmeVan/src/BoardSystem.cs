/*
 * Runs the main tile board as a state machine on top of BaseBoardSystem. Each onStatus handler
 * does one step of a turn and hands over by calling setBoardStatus, so a player move or an item
 * passes through CHECK_COMBINATION, COMBINING, upgrade and reach-top handling, GENERATE_NEW_TILES,
 * SAVE_GAME and CHECK_END_GAME before input is accepted again. Every step shares m_tileData,
 * indexed [x, y], and m_lastBlankPos, which swapTile keeps pointing at the BLANK_SLOT tile. At the
 * end of each turn with no combination, decideBugPower picks a facing for every active bug and
 * displayBugPower freezes the tile each bug faces. Items, the magnet and the second-chance offer
 * branch out of this loop and rejoin it by setting a later status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 主要遊戲盤面系統
 */
public class BoardSystem : BaseBoardSystem
{
	/// <summary>
	/// Receives the turn scoring, energy, warp and end-game calls; most state steps report their
	/// results to it.
	/// </summary>
	public UiPanel m_uiPanelScript;

	// Specifically for Item use.
	protected GameObject m_dragObj;

	// For fix combine not finish sometimes.
	protected List<TileScript> m_animatedTileList;

	/// <summary>
	/// Arrow shown while the player aims the magnet; it is activated in triggerMagnet and
	/// deactivated on mouse up.
	/// </summary>
	public MagnetArrow m_magnetEffect;
	/// <summary>
	/// Tile the magnet will pull toward. (-1, -1) or a default Pos means no valid target, and the
	/// highlight is redrawn only when this value changes.
	/// </summary>
	protected Pos m_magnetTargetPos;

	/// <summary>
	/// Two collider-less copies of the tile prefab used as overlay markers. Index 0 marks the
	/// hovered or target tile; index 1 marks the fruit partner tile.
	/// </summary>
	protected GameObject[] m_highlights;

	/// <summary>
	/// Gold earned by the current item use. useItem zeroes it, each item coroutine adds to it
	/// before its first yield, and useItem then pays it out and zeroes it again.
	/// </summary>
	protected int m_goldCount;

	private void Start()
	{
		// The sprite sheet is packed by a coroutine on its own singleton, so the board does not
		// wait for it here.
		if (!TileSpriteSheet.SpriteSheetReady)
		{
			TileSpriteSheet.Instance.StartCoroutine("startPackTileSprite");
		}

		m_dragObj = null;
		m_animatedTileList = new List<TileScript>();

		initBase();

		// Input stays blocked until init runs. When a tutorial exists, init is not called here and
		// the board remains in ERROR_INPUT until something calls init.
		setBoardStatus(GlobalDefination.BoardStatus.ERROR_INPUT);

		if (!TutorialSystem.hasTutorial)
		{
			init();
		}
	}

	/// <summary>
	/// Builds the highlight markers, fills the board from the save or fresh, then opens input. If
	/// onStatusSaveGame runs at the end, it leaves the status at CHECK_END_GAME, and that handler
	/// returns to WAITING_FOR_INPUT when the game is not over.
	/// </summary>
	public void init()
	{
		generateStatusTileObjects();
		onStatusGenerateMaps();

		m_update = null;
		setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
		// Set only after the tile objects exist, because turnAllTilesCollider uses this flag to
		// avoid touching tiles that have not been built yet.
		m_isBoardInit = true;

		if (PlayerSystem.getInstance().getSetting().isBasicTutorialDone)
		{
			onStatusSaveGame();
		}
		TutorialSystem.checkPowerUpIntroTutorial();
	}

	public bool isInit
	{
		get { return m_isBoardInit; }
	}

	/// <summary>
	/// Both markers are parented to the board so they move with it. Their colliders are destroyed
	/// so clicks reach the real tiles beneath.
	/// </summary>
	private void generateStatusTileObjects()
	{
		m_highlights = new GameObject[2];
		m_highlights[0] = Instantiate(m_tileInstancePrefab);
		m_highlights[0].SetActive(false);
		m_highlights[0].name = "highlight_tile_0";
		m_highlights[0].transform.parent = this.gameObject.transform;
		Destroy(m_highlights[0].GetComponent<Collider>());

		m_highlights[1] = Instantiate(m_tileInstancePrefab);
		m_highlights[1].SetActive(false);
		m_highlights[1].name = "highlight_tile_1";
		m_highlights[1].transform.parent = this.gameObject.transform;
		Destroy(m_highlights[1].GetComponent<Collider>());
	}

	private void clearAllHighLights()
	{
		m_highlights[0].SetActive(false);
		m_highlights[1].SetActive(false);
	}

	/// <summary>
	/// _tileCount picks marker 0 or 1. The marker is set up as a still tile of the highlight type
	/// and placed one unit lower in z than the tile at [_x, _y], so the two do not share a depth.
	/// </summary>
	private void setHighLight(TileScript.CELL_TYPE _highLightType, int _x, int _y, int _tileCount)
	{
		m_highlights[_tileCount].GetComponent<TileScript>().setupTile(_highLightType, 0.0f, TILE_TYPE.STILL);
		m_highlights[_tileCount].transform.position = (m_tileData[_x, _y].obj.transform.position - new Vector3(0.0f, 0.0f, 1));
		m_highlights[_tileCount].SetActive(true);
	}

	// Map stage.
	protected void onStatusGenerateMaps()
	{
		// The empty map is built first so both the load path and the new-map path write into a
		// complete grid.
		createEmptyMap();
		if (PlayerSystem.getInstance().getGameData().HasSaveGame)
		{
			loadOldMap();
		}
		else
		{
			createNewMap();
		}

		generateTilesOnMap();
		setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
	}

	/// <summary>
	/// The save array is row-major: entry i * BOARD_SIZE + j holds the tile at x = j, y = i. For
	/// example, the tile at x = 2, y = 1 is read from index BOARD_SIZE + 2. If several entries are
	/// BLANK_SLOT, the last one in scan order becomes m_lastBlankPos; if none are, m_lastBlankPos
	/// keeps its earlier value.
	/// </summary>
	protected void loadOldMap()
	{
		TileScript.CELL_TYPE[] tileSaveData = PlayerSystem.getInstance().getGameData().getTiles();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				m_tileData[j, i].type = tileSaveData[i * GlobalDefination.BOARD_SIZE + j];
				if (m_tileData[j, i].type == TileScript.CELL_TYPE.BLANK_SLOT)
				{
					m_lastBlankPos = m_tileData[j, i].objOriLoc;
				}
			}
		}
	}

	/// <summary>
	/// The blank is placed at (3, 3) and the drop script's tile list is stored in m_newTilesData
	/// before base.createNewMap runs with that data.
	/// </summary>
	protected override void createNewMap()
	{
		m_lastBlankPos = new Pos(3, 3);
		m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].type = TileScript.CELL_TYPE.BLANK_SLOT;

		m_newTilesData = m_dropScript.getCreateMapTilesData();
		base.createNewMap();
	}

	private void generateTilesOnMap()
	{
		mapDataToTiles();

		// A loaded board already carries each bug's facing in its saved types, so facings are
		// chosen only for a new board.
		if (!PlayerSystem.getInstance().getGameData().HasSaveGame)
		{
			decideBugPower();
		}

		// In warp mode all bugs are shown idle and the blank is hidden, matching what
		// activateWarpPower does when warp starts mid-game.
		if (PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			setAllBugIdle();

			m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
		}
		displayBugPower();
	}

	private void setAllBugIdle()
	{
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].script.isActiveBug)
				{
					changeTheTile(j, i, TileScript.CELL_TYPE.BUG_DAY_IDLE);
				}
			}
		}
	}


	/// <summary>
	/// Removes the freeze visual from every non-empty tile. Tile statuses are left unchanged.
	/// </summary>
	private void clearAllFreezePower()
	{
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].type != TileScript.CELL_TYPE.EMPTY_SLOT)
				{
					m_tileData[j, i].script.setFreezed(false, null, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// Each active bug not yet marked BUG_CHECK pairs with the first adjacent active bug in
	/// getAvailableDirectionPos order. The pair, or the single bug, then tries facings until
	/// tryFreezeTile accepts the faced tile. Both bugs of a pair get BUG_CHECK so the partner is
	/// skipped when the scan reaches it. displayBugPower clears these statuses afterwards.
	/// </summary>
	private void decideBugPower()
	{
		// In warp mode the stored bug types are kept as they are.
		if (PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			return;
		}

		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].script.isActiveBug && m_tileData[j, i].status != GlobalDefination.TileDataStatus.BUG_CHECK)
				{
					// The partner found last turn decides the next step: if it is the same, the
					// facing sequence continues from the current types; if it changed, the
					// sequence restarts.
					GlobalDefination.Direction lastBugPartner = m_tileData[j, i].bugPartner;
					Pos startBugPos = new Pos(j, i);
					Pos endBugPos = new Pos(-1, -1);
					GlobalDefination.TileMoveOrientation moveOrientation = GlobalDefination.TileMoveOrientation.NONE;
					Pos[] availableDirs = Util.getAvailableDirectionPos(new Pos(j, i));
					bool isValidPair = false;
					for (int index = 0; index < availableDirs.Length; ++index)
					{
						int newTileX = j + availableDirs[index].x;
						int newTileY = i + availableDirs[index].y;
						if (m_tileData[newTileX, newTileY].script.isActiveBug)
						{
							// Only the first adjacent active bug is taken, because the loop breaks
							// there.
							m_tileData[j, i].bugPartner = Util.getDirectionByPos(availableDirs[index]);
							isValidPair = true;
							// The pair is ordered before its next facings are chosen. When the
							// partner lies LEFT or DOWN, the partner becomes start and this bug
							// becomes end; for RIGHT or UP, this bug stays start and the partner
							// is end.
							if (m_tileData[j, i].bugPartner == GlobalDefination.Direction.LEFT || m_tileData[j, i].bugPartner == GlobalDefination.Direction.DOWN)
							{
								startBugPos = new Pos(newTileX, newTileY);
								endBugPos = new Pos(j, i);
							}
							else
							{
								endBugPos = new Pos(newTileX, newTileY);
							}

							// The orientation tells getDoubleBugNextDirection whether the pair
							// lies side by side or one above the other.
							if (m_tileData[j, i].bugPartner == GlobalDefination.Direction.LEFT || m_tileData[j, i].bugPartner == GlobalDefination.Direction.RIGHT)
							{
								moveOrientation = GlobalDefination.TileMoveOrientation.HORIZONTAL;
							}
							else
							{
								moveOrientation = GlobalDefination.TileMoveOrientation.VERTICAL;
							}
							break;
						}
					}
					if (!isValidPair)
					{
						m_tileData[j, i].bugPartner = GlobalDefination.Direction.NONE;
					}

					// Same partner as last turn: the pair, or the lone bug, carries on from the
					// types it already has.
					if (m_tileData[j, i].bugPartner == lastBugPartner)
					{
						if (m_tileData[j, i].bugPartner != GlobalDefination.Direction.NONE)
						{
							TileScript.CELL_TYPE newStartBugType = m_tileData[startBugPos.x, startBugPos.y].type;
							TileScript.CELL_TYPE newEndBugType = m_tileData[endBugPos.x, endBugPos.y].type;
							// Up to BOARD_SIZE attempts. Each attempt gets the next pair of types.
							// If keepCurrent is set and the start type is not idle, the tile faced
							// by start is tested; otherwise, if the end type is not idle, the tile
							// faced by end is tested. If neither branch runs, newPos keeps its
							// previous value.
							int loopCount = 0;

							bool keepCurrent = false;
							Pos newPos = new Pos();
							do
							{
								Util.getDoubleBugNextDirection(newStartBugType, newEndBugType, moveOrientation, out newStartBugType, out newEndBugType, out keepCurrent);
								if (keepCurrent && newStartBugType != TileScript.CELL_TYPE.BUG_DAY_IDLE)
								{
									newPos = Util.getPosWithDirection(startBugPos, newStartBugType);
								}
								else if (newEndBugType != TileScript.CELL_TYPE.BUG_DAY_IDLE)
								{
									newPos = Util.getPosWithDirection(endBugPos, newEndBugType);
								}

								// On success, both bug types are written, both bugs are marked
								// BUG_CHECK, and the one faced tile is frozen.
								if (tryFreezeTile(newPos))
								{
									changeTheTile(startBugPos.x, startBugPos.y, newStartBugType);
									m_tileData[startBugPos.x, startBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

									changeTheTile(endBugPos.x, endBugPos.y, newEndBugType);
									m_tileData[endBugPos.x, endBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

									// The activating Tile.
									m_tileData[newPos.x, newPos.y].setFreeze();

									break;
								}
								++loopCount;
							}
							while (loopCount < GlobalDefination.BOARD_SIZE);

							// loopCount reaches BOARD_SIZE only when every attempt failed, because
							// a success leaves the loop through break with a smaller count. Both
							// bugs then go idle and are marked checked.
							if (loopCount == GlobalDefination.BOARD_SIZE)
							{
								changeTheTile(startBugPos.x, startBugPos.y, TileScript.CELL_TYPE.BUG_DAY_IDLE);
								m_tileData[startBugPos.x, startBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

								changeTheTile(endBugPos.x, endBugPos.y, TileScript.CELL_TYPE.BUG_DAY_IDLE);
								m_tileData[endBugPos.x, endBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;
							}
						}
						else
						{
							// A lone bug in a corner is made idle without trying any facing.
							if (Util.isPosAtCorner(new Pos(j, i)))
							{
								changeTheTile(j, i, TileScript.CELL_TYPE.BUG_DAY_IDLE);
							}
							else
							{
								// A lone bug rotates clockwise from its current type for up to
								// four steps. startBugPos is still this bug here, because it moves
								// only when a LEFT or DOWN partner is found.
								TileScript.CELL_TYPE newBugType = m_tileData[j, i].type;
								Pos newFreezgPos = new Pos();
								int loopCount = 0;
								do
								{
									newBugType = Util.getNextClockWiseBugTile(newBugType);
									newFreezgPos = Util.getPosWithDirection(startBugPos, newBugType);
									if (tryFreezeTile(newFreezgPos))
									{
										changeTheTile(j, i, newBugType);
										m_tileData[j, i].status = GlobalDefination.TileDataStatus.BUG_CHECK;
										m_tileData[newFreezgPos.x, newFreezgPos.y].setFreeze();
										break;
									}
									++loopCount;
								}
								while (loopCount < 4);

								// All four facings were rejected, so the bug idles.
								if (loopCount == 4)
								{
									changeTheTile(j, i, TileScript.CELL_TYPE.BUG_DAY_IDLE);
									m_tileData[j, i].status = GlobalDefination.TileDataStatus.BUG_CHECK;
								}
							}
						}
					}
					else
					{
						// The partner changed to a new one, so the facing sequence starts from an
						// idle pair rather than from the current types.
						if (m_tileData[j, i].bugPartner != GlobalDefination.Direction.NONE)
						{
							TileScript.CELL_TYPE newStartBugType = TileScript.CELL_TYPE.BUG_DAY_IDLE;
							TileScript.CELL_TYPE newEndBugType = TileScript.CELL_TYPE.BUG_DAY_IDLE;
							int loopCount = 0;
							bool keepCurrent = false;
							Pos newPos = new Pos();
							do
							{
								Util.getDoubleBugNextDirection(newStartBugType, newEndBugType, moveOrientation, out newStartBugType, out newEndBugType, out keepCurrent);
								if (keepCurrent && newStartBugType != TileScript.CELL_TYPE.BUG_DAY_IDLE) {
									newPos = Util.getPosWithDirection(startBugPos, newStartBugType);
								}
								else if (newEndBugType != TileScript.CELL_TYPE.BUG_DAY_IDLE) {
									newPos = Util.getPosWithDirection(endBugPos, newEndBugType);
								}

								if (tryFreezeTile(newPos))
								{
									changeTheTile(startBugPos.x, startBugPos.y, newStartBugType);
									m_tileData[startBugPos.x, startBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

									changeTheTile(endBugPos.x, endBugPos.y, newEndBugType);
									m_tileData[endBugPos.x, endBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

									// The activating Tile.
									m_tileData[newPos.x, newPos.y].setFreeze();

									break;
								}
								++loopCount;
							}
							while (loopCount < GlobalDefination.BOARD_SIZE);

							if (loopCount == GlobalDefination.BOARD_SIZE)
							{
								changeTheTile(startBugPos.x, startBugPos.y, TileScript.CELL_TYPE.BUG_DAY_IDLE);
								m_tileData[startBugPos.x, startBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;

								changeTheTile(endBugPos.x, endBugPos.y, TileScript.CELL_TYPE.BUG_DAY_IDLE);
								m_tileData[endBugPos.x, endBugPos.y].status = GlobalDefination.TileDataStatus.BUG_CHECK;
							}
						}
						else
						{
							if (Util.isPosAtCorner(new Pos(j, i)))
							{
								changeTheTile(j, i, TileScript.CELL_TYPE.BUG_DAY_IDLE);
							}
							else
							{
								TileScript.CELL_TYPE newBugType = m_tileData[j, i].type;

								//
								// Sometime the bug still move.
								//
								if ((lastBugPartner == GlobalDefination.Direction.LEFT
									&& newBugType == TileScript.CELL_TYPE.BUG_DAY_LEFT)
								|| (lastBugPartner == GlobalDefination.Direction.RIGHT
									&& newBugType == TileScript.CELL_TYPE.BUG_DAY_RIGHT)
								|| (lastBugPartner == GlobalDefination.Direction.UP
									&& newBugType == TileScript.CELL_TYPE.BUG_DAY_UP)
								|| (lastBugPartner == GlobalDefination.Direction.DOWN
									&& newBugType == TileScript.CELL_TYPE.BUG_DAY_DOWN))
								{
									// The bug still faces the side where its old partner was.
									// Resetting it to idle makes the clockwise rotation below
									// start from the idle type instead of from that facing.
									newBugType = TileScript.CELL_TYPE.BUG_DAY_IDLE;
								}

								Pos newFreezgPos = new Pos();
								int loopCount = 0;
								do
								{
									newBugType = Util.getNextClockWiseBugTile(newBugType);
									newFreezgPos = Util.getPosWithDirection(startBugPos, newBugType);
									if (tryFreezeTile(newFreezgPos))
									{
										changeTheTile(j, i, newBugType);
										m_tileData[j, i].status = GlobalDefination.TileDataStatus.BUG_CHECK;
										m_tileData[newFreezgPos.x, newFreezgPos.y].setFreeze();
										break;
									}
									++loopCount;
								}
								while (loopCount < 4);

								if (loopCount == 4)
								{
									changeTheTile(j, i, TileScript.CELL_TYPE.BUG_DAY_IDLE);
									m_tileData[j, i].status = GlobalDefination.TileDataStatus.BUG_CHECK;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears every tile's status to NONE, which drops the BUG_CHECK marks from decideBugPower. It
	/// then shows a freeze on the neighbour each directional bug faces. UP reads y - 1, DOWN y + 1,
	/// LEFT x - 1 and RIGHT x + 1, with freeze rotations 0, 180, 90 and -90. The faced neighbour is
	/// indexed without a bounds check, and nothing is frozen when that neighbour is itself an
	/// active bug.
	/// </summary>
	private void displayBugPower()
	{
		Pos tutorialRef = new Pos(-1, -1);
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				m_tileData[j, i].status = GlobalDefination.TileDataStatus.NONE;
				switch (m_tileData[j, i].type)
				{
					case TileScript.CELL_TYPE.BUG_DAY_UP:
					{
						if (!m_tileData[j, i - 1].script.isActiveBug)
						{
							m_tileData[j, i - 1].script.setFreezed(true, m_tileInstancePrefab, 0);
							tutorialRef = new Pos(j, i);
						}
						break;
					}

					case TileScript.CELL_TYPE.BUG_DAY_DOWN:
					{
						if (!m_tileData[j, i + 1].script.isActiveBug)
						{
							m_tileData[j, i + 1].script.setFreezed(true, m_tileInstancePrefab, 180);
							tutorialRef = new Pos(j, i);
						}
						break;
					}

					case TileScript.CELL_TYPE.BUG_DAY_LEFT:
					{
						if (!m_tileData[j - 1, i].script.isActiveBug)
						{
							m_tileData[j - 1, i].script.setFreezed(true, m_tileInstancePrefab, 90);
							tutorialRef = new Pos(j, i);
						}
						break;
					}

					case TileScript.CELL_TYPE.BUG_DAY_RIGHT:
					{
						if (!m_tileData[j + 1, i].script.isActiveBug)
						{
							m_tileData[j + 1, i].script.setFreezed(true, m_tileInstancePrefab, -90);
							tutorialRef = new Pos(j, i);
						}
						break;
					}

					default:
					{
						break;
					}
				}
			}
		}

		// tutorialRef holds the last bug in scan order that froze a tile, and the naughty-bots
		// tutorial points at it.
		if (!tutorialRef.isTheSame(-1, -1) && TutorialSystem.checkNaughtyBotsTutorial())
		{
			TutorialSystem.getInstance().setupNaughtyBotsTutorial(tutorialRef);
		}
	}

	/// <summary>
	/// Checks run in order: out of board, already FREEZE, the blank tile itself, or an active bug
	/// is rejected first. Only then does the distance to the blank matter.
	/// </summary>
	private bool tryFreezeTile(Pos _nPos)
	{
		//
		//	_nPos: The desired target freeze pos.
		//	return: 
		//		true: The target pos can be freezed.
		//		false: The target pos can not be freezed.
		//

		if (_nPos.x < 0 || _nPos.x >= GlobalDefination.BOARD_SIZE || _nPos.y < 0 || _nPos.y >= GlobalDefination.BOARD_SIZE)
		{
			return false;
		}

		if (m_tileData[_nPos.x, _nPos.y].status == GlobalDefination.TileDataStatus.FREEZE
			|| m_tileData[_nPos.x, _nPos.y].script.isBlankTile
			|| m_tileData[_nPos.x, _nPos.y].script.isActiveBug)
		{
			return false;
		}

		// If He's Far Away, He's Free!
		if ((Mathf.Abs(_nPos.x - m_lastBlankPos.x) + Mathf.Abs(_nPos.y - m_lastBlankPos.y)) > 1)
		{
			return true;
		}

		// Counts the blank's neighbours whose status is not FREEZE; the target counts as one of
		// them. Example: the blank sits in a corner with two neighbours, the target is one and the
		// other is already FREEZE, so the count is 1 and the result is false. With neither
		// neighbour frozen, the count is 2 and the target may freeze. This keeps at least one
		// other neighbour of the blank free.
		Pos[] avaDirs = Util.getAvailableDirectionPos(m_lastBlankPos);

		int halfLocCounter = 0;
		for (int i = 0; i < avaDirs.Length; ++i)
		{
			if (m_tileData[m_lastBlankPos.x + avaDirs[i].x, m_lastBlankPos.y + avaDirs[i].y].status != GlobalDefination.TileDataStatus.FREEZE)
			{
				++halfLocCounter;
			}
		}

		return (halfLocCounter > 1);
	}

	/// <summary>
	/// When generateNewTiles adds tiles, they fall and the combination check decides what follows.
	/// Otherwise the board moves straight to CHECK_COMBINATION.
	/// </summary>
	protected override void onStatusGenerateNewTilesIfAny()
	{
		if (generateNewTiles())
		{
			setBoardStatus(GlobalDefination.BoardStatus.TILES_FALLING);
			m_movementScript.triggerMovement();

			// The fallen tiles formed no combination, so the turn is scored now and every tile
			// status is reset.
			if(!checkAnyCombine())
			{
				m_uiPanelScript.applyTurnCalculation();
				setAllTileDone();
			}
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
		}
	}

	private void setAllTileDone()
	{
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				m_tileData[j, i].status = GlobalDefination.TileDataStatus.NONE;
			}
		}
	}

	/// <summary>
	/// checkAllCombination upgrades all matched tiles and returns true when at least one flies to
	/// the top. Animated max aliens first go through the pre-action state, which waits for them;
	/// other cases start the fly movement at once.
	/// </summary>
	protected override void onStatusCombinedActionDone()
	{
		if (checkAllCombination())
		{
			if (m_animatedTileList.Count > 0)
			{
				setBoardStatus(GlobalDefination.BoardStatus.REACH_TOP_TILE_PRE_ACTION);
			}
			else
			{
				setBoardStatus(GlobalDefination.BoardStatus.REACH_TOP_TILE_ACTION);
				m_movementScript.triggerMovement();
			}
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.GENERATE_NEW_TILES);
		}
	}

	/// <summary>
	/// Stays in this state until the movement script reports no triggered movement. Only then are
	/// new tiles generated and the UI refreshed.
	/// </summary>
	protected override void onStatusCheckReachTop()
	{
		if (!m_movementScript.isMovementTriggered)
		{
			setBoardStatus(GlobalDefination.BoardStatus.GENERATE_NEW_TILES);
			m_uiPanelScript.onRefreshUiPanel();
			m_uiPanelScript.onCheckMaxAliensEvolve();
		}
	}

	/// <summary>
	/// Drops finished animations in place. The index advances only when nothing was removed, so the
	/// element that shifts into slot i is not skipped.
	/// </summary>
	protected override void onStatusCheckBeforeDepart()
	{
		for (int i = 0; i < m_animatedTileList.Count;)
		{
			if (m_animatedTileList[i].isAnimationDone)
			{
				m_animatedTileList.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}

		// Once every tracked animation is done, the board moves on exactly as the no-animation
		// path does in onStatusCombinedActionDone.
		if (m_animatedTileList.Count == 0)
		{
			setBoardStatus(GlobalDefination.BoardStatus.REACH_TOP_TILE_ACTION);
			m_movementScript.triggerMovement();
		}
	}

	/// <summary>
	/// Matched positions are all collected before any upgrade, so upgrading or clearing one tile
	/// cannot change which tiles this scan finds.
	/// </summary>
	private bool checkAllCombination()
	{
		bool result = false;

		List<Pos> upgradedTiles = new List<Pos>();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].status == GlobalDefination.TileDataStatus.FOUND_MATCH)
				{
					upgradedTiles.Add(new Pos(j, i));
				}
			}
		}

		// The combo count gets every matched tile, including tiles that then leave the board.
		PlayerSystem.getInstance().getGameData().addComboCount(upgradedTiles.Count);

		for (int i = 0; i < upgradedTiles.Count; ++i)
		{
			if (upgradeTile(upgradedTiles[i].x, upgradedTiles[i].y))
			{
				result = true;
			}
		}

		return result;
	}

	/// <summary>
	/// Writes the upgraded type and scores it. It returns true only when the tile leaves the board
	/// by flying to its UI target.
	/// </summary>
	private bool upgradeTile(int x, int y)
	{
		TileScript.CELL_TYPE newType = m_tileData[x, y].script.upgradeTile(m_tileData[x, y].combineChainCount);
		TileScript.CELL_TYPE orgType = m_tileData[x, y].type;
		// Achievements are checked on the new type, not the old one.
		checkUpgradeTileAchievement(newType);

		m_tileData[x, y].type = newType;
		m_uiPanelScript.processTileCombinationCalculation(orgType, newType, m_tileData[x, y].combineChainCount);

		Vector3 targetScreenPos = new Vector3();
		bool reachTop = false;
		// If the UI reports that the new type leaves the board, the object is renamed, pooled in
		// m_unUsedObjects and set empty before it animates.
		if (m_uiPanelScript.checkTileReachTop(newType, out targetScreenPos, out reachTop))
		{
			m_tileData[x, y].obj.name = "unUsedTile";
			m_unUsedObjects.Add(m_tileData[x, y].obj);
			m_tileData[x, y].script.setTypeToEmpty();

			Audio soundId = Audio.ITEMS_PURCHASED;
			// ALIEN_08 also plays its sky animation, and onStatusCheckBeforeDepart waits for it
			// through m_animatedTileList. It uses its own sound.
			if (newType == TileScript.CELL_TYPE.ALIEN_08)
			{
				m_tileData[x, y].script.playMaxAlienFlyToSky();
				m_animatedTileList.Add(m_tileData[x, y].script);
				soundId = Audio.MAX_ALIEN;
			}
			// reachTop sends the object to targetScreenPos over 0.4 seconds; otherwise it is
			// hidden at once. In both cases the slot is cleared for new tiles.
			if (reachTop)
			{
				m_movementScript.addNewMoveData(new MoveData(m_tileData[x, y].obj, targetScreenPos, 0.4f, 0.0f, false, GlobalDefination.MoveType.DEFAULT, soundId, true));
			}
			else
			{
				m_tileData[x, y].obj.SetActive(false);
			}
			m_tileData[x, y].clearTile();
			return reachTop;
		}
		else
		{
			// The tile stays on the board and is marked by setCheck.
			m_tileData[x, y].setCheck();
		}

		return false;
	}

	/// <summary>
	/// ALIEN_04 and ALIEN_07 use setIntoAchievement, while FRUIT_05 and COMBINED_FREEZEDBUG use
	/// addIntoAchievement. All of them use the type name as key and the value 1. Other types record
	/// nothing.
	/// </summary>
	private void checkUpgradeTileAchievement(TileScript.CELL_TYPE _type)
	{
		switch (_type)
		{
			case TileScript.CELL_TYPE.ALIEN_04:
			{
				PlayerSystem.getInstance().getMetaData().setIntoAchievement(
					GlobalDefination.AchievementType.EVOLVE,
					_type.ToString(),
					1
				);
				break;
			}

			case TileScript.CELL_TYPE.ALIEN_07:
			{
				PlayerSystem.getInstance().getMetaData().setIntoAchievement(
					GlobalDefination.AchievementType.EVOLVE,
					_type.ToString(),
					1
				);
				break;
			}

			case TileScript.CELL_TYPE.FRUIT_05:
			{
				PlayerSystem.getInstance().getMetaData().addIntoAchievement(
					GlobalDefination.AchievementType.EVOLVE,
					_type.ToString(),
					1
				);
				break;
			}

			case TileScript.CELL_TYPE.COMBINED_FREEZEDBUG:
			{
				PlayerSystem.getInstance().getMetaData().addIntoAchievement(
					GlobalDefination.AchievementType.EVOLVE,
					_type.ToString(),
					1
				);
				break;
			}
		}
	}
	/// <summary>
	/// Game over leads to one of two endings. Example: before the first game ends, the GAMECOUNT
	/// counter is 0, so the game ends for good and the counter becomes 1. The second ending also
	/// takes this path and the counter becomes 2. From then on, the extra-life offer is made unless
	/// the second chance was already given.
	/// </summary>
	protected override void onStatusCheckEndGame()
	{
		if (m_uiPanelScript.isGameOver)
		{
			if (PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) < 2
				|| PlayerSystem.getInstance().getGameData().is2ndChanceGiven)
			{
				// Last Game.
				PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 1);

				setBoardStatus(GlobalDefination.BoardStatus.END_GAME);
				stackTutorialIfAny();
				MonoSingleton<PopUpManager>.Instance.stackPop(GlobalDefination.PopType.POP_ENDGAME);

				EffectSystem.addEndGameEffects();

				// The 3.5-second delay lets the end effects play before the next stacked pop
				// opens. Invoke finds the method by name, so renaming endTheGame breaks this call.
				Invoke("endTheGame", 3.5f);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.WINNING);
                MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);

				// Unlock Submit Score Board.
				m_uiPanelScript.showEndGame();
			}
			else
			{
				// First Game.
				setBoardStatus(GlobalDefination.BoardStatus.END_GAME_PRE);
				EffectSystem.addEndGameEffects();

				// The offer opens after the same 3.5-second delay, from the END_GAME_PRE status.
				Invoke("showExtraLifePop", 3.5f);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.WINNING);
                MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);
			}
		}
		else
		{
			// When the game is not over, the blank's renderer is restored unless warp mode hides
			// it.
			if (PlayerSystem.getInstance().getGameData().isWarpActive())
			{
				m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
			}
			else
			{
				m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = true;
				// The blank goes back to depth m_tileDepth + 2 and its stored position is synced.
				// swapTile uses the same offset.
				m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.transform.position = Util.getTilePosAt(m_lastBlankPos, m_tileDepth + 2);
				m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].setObjPos(m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.transform.position);
			}
			setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);

			if (TutorialSystem.hasTutorial && TutorialSystem.isTutorialRunning)
			{
				TutorialSystem.getInstance().onTutorialStepFinish();
			}
		}
	}

	/// <summary>
	/// Input is reopened so the confirmation can be answered. The 5000 in the message matches the
	/// gold taken in on2ndChanceCallback.
	/// </summary>
	private void showExtraLifePop()
	{
		setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
		PopUpConfirmation popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.QUEUE) as PopUpConfirmation;
		popComv.setTextMessage(string.Format(StringTable.getString(225).ToUpper(), 5000, 50));
		popComv.setTheCallback(on2ndChanceCallback);
	}

	/// <summary>
	/// Declining ends the game at once, without the 3.5-second delay. Accepting with enough gold
	/// pays 5000 and resumes at SAVE_GAME. Accepting without enough gold opens the shop, and
	/// closing the shop reopens this offer through onEndGameShopDone. The offer repeats until the
	/// player declines or pays.
	/// </summary>
	private void on2ndChanceCallback(bool _yes)
	{
		if (!_yes)
		{
			PlayerSystem.getInstance().getGameData().set2ndChance(true);
			GAAgent.Instance.sendEvent("HiveMode_EndGame", "SecondChance", "NO", 1);

			// Last Game.
			PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 1);

			setBoardStatus(GlobalDefination.BoardStatus.END_GAME);
			stackTutorialIfAny();
			MonoSingleton<PopUpManager>.Instance.stackPop(GlobalDefination.PopType.POP_ENDGAME);

			// Unlock Submit Score Board.
			m_uiPanelScript.showEndGame();
			
			endTheGame();
		}
		else
		{
			if (PlayerSystem.getInstance().getInventory().isItemEnough(ItemID.GOLD, 5000))
			{
				// The cost is taken by adding -5000, after the enough-gold check above.
				PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, -5000);
				PlayerSystem.getInstance().getGameData().set2ndChance(true);
				PlayerSystem.getInstance().getGameData().give2ndChance();
				GAAgent.Instance.sendEvent("HiveMode_EndGame", "SecondChance", "YES", 1);

				m_uiPanelScript.m_energyUi.checkEnergyNeedWarn();
				m_uiPanelScript.onRefreshUiPanel();
                MonoSingleton<AudioManager>.Instance.PlayBGM(true, 0.6f);
				// SAVE_GAME passes on to CHECK_END_GAME, which asks the UI again whether the game
				// is over.
				setBoardStatus(GlobalDefination.BoardStatus.SAVE_GAME);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
			}
			else
			{
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ERROR_TILE);
				PopUpShop popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, GlobalDefination.PopInsertType.QUEUE) as PopUpShop;
				popComv.setShopTabType(GlobalDefination.ShopTabType.GOLD);
				popComv.setTheCallback(m_uiPanelScript.onRefreshUiPanel);
				popComv.setTxtMsg(StringTable.getString(StringTable.RD_ENUM.RD_NOT_ENOUGH_GOLD).ToUpper());
				popComv.setCloseCallback(onEndGameShopDone);
				popComv.setOpenPlace(PopUpShop.ShopOpenPlace.HIVE_2NDLIFE);
			}
		}
	}

	private void onEndGameShopDone()
	{
		showExtraLifePop();
	}

	/// <summary>
	/// Runs after the GAMECOUNT increment, so a counter value of 1 means the first game just ended.
	/// A value of 1 unlocks items and grants 3 of each of four items plus 5000 gold. A value of 2
	/// grants 5000 gold. A value of 3 only shows a pop. Any other value does nothing.
	/// </summary>
	private void stackTutorialIfAny()
	{
		int achievementGameCountValue = PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty);
		if (achievementGameCountValue == 1)
		{
			PopUpTutorialBigPrompt popComv = MonoSingleton<PopUpManager>.Instance.stackPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP) as PopUpTutorialBigPrompt;
			popComv.setTitle(string.Empty);
			popComv.setTextMessage(StringTable.getString(117));
			popComv.setbgScale(new Vector3(1.0f, 1.1f, 1.0f));
			popComv.setMsgOffsetPos(new Vector3(0, 7, 0));
			popComv.setContinueButtonOffset(new Vector3(0, -5, 0));
			popComv.setTutorialPic(Util.getSpriteByName("ttr_pic_08reward", false));
			popComv.setTutorialPicOffsetPos(new Vector3(0, -5, 0));
			popComv.setAppearingCallback(onUnlockItemsAppear);

			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.SHUFFLE, 3);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.K_BUG, 3);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.G_PLANT, 3);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.CONVERTER, 3);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 5000);
			// Both the inventory and the player save are written, so the granted items survive a
			// restart.
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();
		}
		else if (achievementGameCountValue == 2)
		{
			PopUpTutorialBigPrompt popComv = MonoSingleton<PopUpManager>.Instance.stackPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP) as PopUpTutorialBigPrompt;
			popComv.setTitle(string.Empty);
			popComv.setTextMessage(StringTable.getString(82));
			popComv.setbgScale(new Vector3(1.0f, 1.1f, 1.0f));
			popComv.setMsgOffsetPos(new Vector3(0, 7, 0));
			popComv.setContinueButtonOffset(new Vector3(0, -5, 0));
			popComv.setTutorialPic(Util.getSpriteByName("ttr_pic_09boost", false));
			popComv.setTutorialPicOffsetPos(new Vector3(0, -5, 0));
			popComv.setAppearingCallback(onUnlockBoostAppear);

			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 5000);
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();
		}
		else if (achievementGameCountValue == 3)
		{
			PopUpTutorialBigPrompt popComv = MonoSingleton<PopUpManager>.Instance.stackPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP) as PopUpTutorialBigPrompt;
			popComv.setTitle(StringTable.getString(163));
			popComv.setTutorialPic(Util.getSpriteByName("ttr_pic_11blitz", true));
			popComv.setTextMessage(StringTable.getString(58));
			popComv.setAppearingCallback(onUnlockBoostAppear);
		}
	}

	private void onUnlockItemsAppear()
	{
		m_uiPanelScript.removeItemLockedSign();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LEVEL_UP2);
	}

	private void onUnlockBoostAppear()
	{
		m_uiPanelScript.onRefreshUiPanel();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.LEVEL_UP2);
	}

	/// <summary>
	/// Opens the next stacked pop, such as the end-game or tutorial pops queued before it.
	/// </summary>
	private void endTheGame()
	{
		MonoSingleton<PopUpManager>.Instance.checkNextPop();
	}

	/// <summary>
	/// Writes the board in the same row-major layout that loadOldMap reads. Saving is skipped while
	/// a tutorial exists or runs. The status always moves on to CHECK_END_GAME.
	/// </summary>
	protected override void onStatusSaveGame()
	{
		if (!TutorialSystem.hasTutorial && !TutorialSystem.isTutorialRunning)
		{
			TileScript.CELL_TYPE[] tileSaveData = new TileScript.CELL_TYPE[GlobalDefination.BOARD_SIZE * GlobalDefination.BOARD_SIZE];
			for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
			{
				for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
				{
					tileSaveData[i * GlobalDefination.BOARD_SIZE + j] = m_tileData[j, i].type;
				}
			}
			PlayerSystem.getInstance().getGameData().setTiles(tileSaveData);

			PlayerSystem.getInstance().saveEachTurn();
		}

		setBoardStatus(GlobalDefination.BoardStatus.CHECK_END_GAME);
	}

	protected override void onStatusCheckCombination()
	{
		// Last turn's freeze visuals are removed before matching. They are redrawn below only when
		// no combination remains.
		clearAllFreezePower();

		if (checkCombinationTrigger())
		{
			triggerCombining();
			setBoardStatus(GlobalDefination.BoardStatus.COMBINING);
			m_movementScript.triggerMovement();
		}
		else
		{
			m_uiPanelScript.onUpdateEachEndTurn();
			PlayerSystem.getInstance().getGameData().setTurnWormhole(false);
			PlayerSystem.getInstance().getGameData().setShockWave(false);

			// decideBugPower must run before displayBugPower. It leaves BUG_CHECK statuses, and
			// displayBugPower both clears them and draws freezes from the new types.
			decideBugPower();
			displayBugPower();
			setBoardStatus(GlobalDefination.BoardStatus.SAVE_GAME);
		}
	}

	public void setupHiveBg(Sprite _sp)
	{
		m_bgSprite.setSprite(_sp);
	}

	public Transform getTileObjectTransform(int x, int y)
	{
		return m_tileData[x, y].obj.transform;
	}

	/// <summary>
	/// Keeps the data type and the visual tile in step; changing only one of them would let them
	/// disagree.
	/// </summary>
	private void changeTheTile(int _x, int _y, TileScript.CELL_TYPE _type, float _rotation = 0.0f)
	{
		m_tileData[_x, _y].type = _type;
		m_tileData[_x, _y].script.setupTile(_type, _rotation, TILE_TYPE.STILL);
	}

	/// <summary>
	/// After the base swap, whichever position now holds BLANK_SLOT becomes m_lastBlankPos. Its
	/// stored position is pushed to depth m_tileDepth + 2.
	/// </summary>
	protected override void swapTile(Pos _pos1, Pos _pos2)
	{
		base.swapTile(_pos1, _pos2);

		if (m_tileData[_pos1.x, _pos1.y].type == TileScript.CELL_TYPE.BLANK_SLOT)
		{
			m_lastBlankPos = _pos1;
			m_tileData[_pos1.x, _pos1.y].setObjPos(Util.getTilePosAt(_pos1.x, _pos1.y, m_tileDepth + 2));
		}
		if (m_tileData[_pos2.x, _pos2.y].type == TileScript.CELL_TYPE.BLANK_SLOT)
		{
			m_lastBlankPos = _pos2;
			m_tileData[_pos2.x, _pos2.y].setObjPos(Util.getTilePosAt(_pos2.x, _pos2.y, m_tileDepth + 2));
		}
	}

	protected override void onStatusTileShuffling()
	{
		// Waits for the shuffle or magnet movement to end before matching begins.
		if (!m_movementScript.isMovementTriggered)
		{
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
		}
	}

	// For Items.

	private IEnumerator growAllSmallPlantToBig()
	{
		// Every FRUIT_01 becomes FRUIT_02 after its effect plays. With none on the board, the item
		// goes straight to CHECK_END_GAME and no tile changes.
		List<Pos> _listOfFruit1 = new List<Pos>();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].type == TileScript.CELL_TYPE.FRUIT_01)
				{
					EffectSystem.addFertilizerPowerUpEffect(j, i);
					_listOfFruit1.Add(new Pos(j, i));
				}
			}
		}

		if (_listOfFruit1.Count > 0)
		{
			// POWERUP_EFFECTS holds the board while the coroutine waits.
			setBoardStatus(GlobalDefination.BoardStatus.POWERUP_EFFECTS);
			m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;

			yield return new WaitForSeconds(0.6f);

			for (int i = 0; i < _listOfFruit1.Count; ++i)
			{
				changeTheTile(_listOfFruit1[i].x, _listOfFruit1[i].y, TileScript.CELL_TYPE.FRUIT_02);
				// setCheck marks each grown tile after its type changes.
				m_tileData[_listOfFruit1[i].x, _listOfFruit1[i].y].setCheck();
			}

			yield return new WaitForSeconds(0.8f);

			setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_END_GAME);
		}
	}

	private IEnumerator convertEggToMine()
	{
		// Same flow as the fruit item: every ALIEN_01 becomes MINE_DAY, with shorter waits of 0.4
		// and 0.6 seconds.
		List<Pos> _listOfEgg = new List<Pos>();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].type == TileScript.CELL_TYPE.ALIEN_01)
				{
					EffectSystem.addConverterPowerUpEffect(j, i);
					_listOfEgg.Add(new Pos(j, i));
				}
			}
		}

		if (_listOfEgg.Count > 0)
		{
			setBoardStatus(GlobalDefination.BoardStatus.POWERUP_EFFECTS);
			m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;

			yield return new WaitForSeconds(0.4f);

			for (int i = 0; i < _listOfEgg.Count; ++i)
			{
				changeTheTile(_listOfEgg[i].x, _listOfEgg[i].y, TileScript.CELL_TYPE.MINE_DAY);
				m_tileData[_listOfEgg[i].x, _listOfEgg[i].y].setCheck();
			}

			yield return new WaitForSeconds(0.6f);

			setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_END_GAME);
		}
	}

	private IEnumerator killAllBugs()
	{
		// Freeze visuals are cleared first because the bugs causing them are about to be removed.
		clearAllFreezePower();
		List<Pos> _bugList = new List<Pos>();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].script.isActiveBug)
				{
					EffectSystem.addBotsKillerEffect(j, i);
					_bugList.Add(new Pos(j, i));
				}
			}
		}

		if (_bugList.Count > 0)
		{
			// This bonus is added before the first yield. StartCoroutine runs until that point, so
			// the gold is already in m_goldCount when useItem pays out. Example: 3 bugs with
			// m_intVar1 = 10 add 30.
			if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_20))
			{
				HiveBoostInGame hiveBoost = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_20);
				m_goldCount += (hiveBoost.m_intVar1 * _bugList.Count);
				LogUtil.Log("Supreme_20 : " + _bugList.Count);
			}

			PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.KILL_BOT, string.Empty, _bugList.Count);

			setBoardStatus(GlobalDefination.BoardStatus.POWERUP_EFFECTS);
			yield return new WaitForSeconds(0.2f);

			// Each bug's object is hidden, renamed, emptied and pooled, and its slot is cleared so
			// GENERATE_NEW_TILES refills it.
			for (int i = 0; i < _bugList.Count; ++i)
			{
				m_tileData[_bugList[i].x, _bugList[i].y].obj.SetActive(false);
				m_tileData[_bugList[i].x, _bugList[i].y].obj.name = "unUsedTile";
				m_tileData[_bugList[i].x, _bugList[i].y].script.setTypeToEmpty();
				m_unUsedObjects.Add(m_tileData[_bugList[i].x, _bugList[i].y].obj);
				m_tileData[_bugList[i].x, _bugList[i].y].clearTile();
			}

			yield return new WaitForSeconds(0.3f);

			m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
			setBoardStatus(GlobalDefination.BoardStatus.GENERATE_NEW_TILES);
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_END_GAME);
		}
	}

	private void shuffleTheTiles()
	{
		clearAllFreezePower();
		// Every board position goes into a list, including the blank.
		List<Pos> originalPos = new List<Pos>();
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				originalPos.Add(new Pos(j, i));
			}
		}

		// Each pass removes two random positions and swaps them, so every position takes part in
		// exactly one swap. swapTile keeps m_lastBlankPos on the moved blank.
		while (originalPos.Count > 0)
		{
			int finderIndex = UnityEngine.Random.Range(0, originalPos.Count);
			Pos source1 = originalPos[finderIndex];
			originalPos.RemoveAt(finderIndex);

			finderIndex = UnityEngine.Random.Range(0, originalPos.Count);
			Pos source2 = originalPos[finderIndex];
			originalPos.RemoveAt(finderIndex);
			swapTile(source1, source2);
		}

		setBoardStatus(GlobalDefination.BoardStatus.TILES_SHUFFLING);
		// The shockwave flag stays set until the end of the turn; onStatusCheckCombination resets
		// it.
		PlayerSystem.getInstance().getGameData().setShockWave(true);
		m_movementScript.triggerMovement();

		m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
	}


	/// <summary>
	/// m_affectedTileList holds the two tiles picked in onStatusItemInHandMoving. The tile under
	/// the cursor stays as a match; the other slides onto it and is cleared.
	/// </summary>
	private IEnumerator onFruitUsed()
	{
		clearAllHighLights();
		for (int i = 0; i < m_affectedTileList.Count; ++i)
		{
			Pos orgPos = m_affectedTileList[i].objOriLoc;

			if (m_affectedTileList[i].isLocSame(m_startClickedTile))
			{
				m_tileData[orgPos.x, orgPos.y].status = GlobalDefination.TileDataStatus.FOUND_MATCH;
				// A chain count of 3 is passed to script.upgradeTile when checkAllCombination
				// upgrades this tile.
				m_tileData[orgPos.x, orgPos.y].combineChainCount = 3;

				GameObject newCube = EffectSystem.addMagicFruitPowerUpEffect(orgPos.x, orgPos.y);
				newCube.transform.parent = m_tileData[orgPos.x, orgPos.y].obj.transform;
			}
			else
			{
				m_tileData[orgPos.x, orgPos.y].obj.name = "unUsedTile";
				m_tileData[orgPos.x, orgPos.y].script.setTypeToEmpty();
				m_unUsedObjects.Add(m_tileData[orgPos.x, orgPos.y].obj);
				// The partner's object moves onto the clicked tile over TILE_COMBINE_TIME and is
				// pooled; its slot then empties.
				m_movementScript.addNewMoveData(new MoveData(m_tileData[orgPos.x, orgPos.y].obj, Util.getTilePosAt(m_startClickedTile.x, m_startClickedTile.y, m_tileDepth), TILE_COMBINE_TIME, 0.0f, false, GlobalDefination.MoveType.DEFAULT, Audio.NONE, true));
				m_tileData[orgPos.x, orgPos.y].clearTile();
			}
		}

		setBoardStatus(GlobalDefination.BoardStatus.POWERUP_EFFECTS);
		yield return new WaitForSeconds(0.4f);
		m_affectedTileList.Clear();

		clearAllFreezePower();
		m_movementScript.triggerMovement();
		setBoardStatus(GlobalDefination.BoardStatus.COMBINING);

		m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
	}

	private IEnumerator onForkUsed()
	{
		// Kill achievements and the Supreme_20 gold are handled before the first yield, so
		// useItem's payout includes them.
		setBoardStatus(GlobalDefination.BoardStatus.POWERUP_EFFECTS);
		for (int i = 0; i < m_affectedTileList.Count; ++i)
		{
			EffectSystem.addBlasterEffect(m_affectedTileList[i].objOriLoc.x, m_affectedTileList[i].objOriLoc.y);
			if (m_affectedTileList[i].script.isActiveBug)
			{
				PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.KILL_BOT, string.Empty, 1);

				if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_20))
				{
					HiveBoostInGame hiveBoost = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_20);
					m_goldCount += hiveBoost.m_intVar1;
					LogUtil.Log("Supreme_20 : 1");
				}
			}
		}

		yield return new WaitForSeconds(0.3f);

		clearAllHighLights();

		for (int i = 0; i < m_affectedTileList.Count; ++i)
		{
			// Each removed tile's type is passed to CalcRemoveTilePunishment before its slot is
			// cleared.
			PlayerSystem.getInstance().getGameData().CalcRemoveTilePunishment(m_affectedTileList[i].type);

			Pos orgPos = m_affectedTileList[i].objOriLoc;
			m_tileData[orgPos.x, orgPos.y].obj.SetActive(false);
			m_tileData[orgPos.x, orgPos.y].obj.name = "unUsedTile";
			m_tileData[orgPos.x, orgPos.y].script.setTypeToEmpty();
			m_unUsedObjects.Add(m_tileData[orgPos.x, orgPos.y].obj);
			m_tileData[orgPos.x, orgPos.y].clearTile();
		}

		yield return new WaitForSeconds(0.2f);
		m_affectedTileList.Clear();

		clearAllFreezePower();
		m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
		setBoardStatus(GlobalDefination.BoardStatus.GENERATE_NEW_TILES);
	}

	public void useItem(ItemID _itemId)
	{
		// Reset first so gold from an earlier item cannot carry over.
		m_goldCount = 0;
		switch (_itemId)
		{
			case ItemID.FRUIT:
				StartCoroutine(onFruitUsed());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_MAGIC_FRUIT);
				break;

			case ItemID.FORK:
				StartCoroutine(onForkUsed());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_SLOT_REMOVE);
				break;

			case ItemID.K_BUG:
				StartCoroutine(killAllBugs());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_ROBOTS_KILL);
				break;

			case ItemID.SHUFFLE:
				shuffleTheTiles();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_SHUFFLE);
				break;

			case ItemID.CONVERTER:
				StartCoroutine(convertEggToMine());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_EGG2MINE);
				break;

			case ItemID.G_PLANT:
				StartCoroutine(growAllSmallPlantToBig());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_FOSTER);
				break;
		}

		PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.USE_ITEM, _itemId.ToString(), 1);
		PlayerSystem.getInstance().getGameData().addPowerItemUseCount(1);
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			// Gold booster adds half the item gold, cut down by the int cast. Example: 45 becomes
			// 45 + (int)22.5 = 67. Supreme_11 then adds a flat amount, even when the item itself
			// earned nothing.
			m_goldCount += (int)(m_goldCount * 0.5f);
		}

		if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_11))
		{
			HiveBoostInGame hiveBoost = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_11);
			m_goldCount += hiveBoost.m_intVar1;
		}

		if (m_goldCount > 0)
		{
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, m_goldCount);
			m_uiPanelScript.addMoneyEffect(m_goldCount.ToString("N0"));
			m_uiPanelScript.onRefreshUiPanel();
			m_goldCount = 0;
		}

		if (!TutorialSystem.isTutorialRunning)
		{
			GAAgent.Instance.sendEvent("HiveMode_InGame", "UseItem", PlayerSystem.getInstance().getInventory().getItemName(_itemId), 1);
		}
	}

	/// <summary>
	/// Replaces any earlier drag object with a tile showing the item. The hover state is reset so
	/// the first move over the board recomputes the targets.
	/// </summary>
	public void dragItem(ItemID _itemId)
	{
		if (m_dragObj != null)
		{
			Destroy(m_dragObj);
		}

		// The z from ScreenToWorldPoint is replaced with -1 on every frame of
		// onStatusItemInHandMoving.
		m_dragObj = (GameObject)Instantiate(m_tileInstancePrefab, Camera.main.ScreenToWorldPoint(Input.mousePosition), new Quaternion(0, 0, 0, 0));
		m_dragObj.GetComponent<TileScript>().setupTile(PlayerSystem.getInstance().getInventory().getItemCellTypeName(_itemId), 0.0f, TILE_TYPE.STILL);
		if (m_dragObj != null)
		{
			m_dragObj.transform.parent = this.gameObject.transform;
		}

		setBoardStatus(GlobalDefination.BoardStatus.ITEM_INHAND_MOVING);

		m_affectedTileList.Clear();
		m_startClickedTile = new Pos();
	}

	public void activateWarpPower()
	{
		// Entering warp idles every bug, clears freezes and hides the blank, then saves the board
		// in that state.
		setAllBugIdle();
		clearAllFreezePower();
		m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;
		onStatusSaveGame();

        TutorialSystem.checkMagnetoIntroTutorial();
	}

	public void onBoardWormHoleMoveTile(bool _yes)
	{
		// Example: true moves every tile 15 units lower in z and lowers m_tileDepth by 15; false
		// moves them all 15 units higher. A true call followed by a false call restores the
		// depths.
		float moveBackDistance = 15;
		if (!_yes)
		{
			moveBackDistance *= -1;
		}
		m_tileDepth -= moveBackDistance;
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				m_tileData[j, i].obj.transform.position -= new Vector3(0, 0, moveBackDistance);
				// The stored tile position is synced, so later moves start from the shifted depth.
				m_tileData[j, i].setObjPos(m_tileData[j, i].obj.transform.position);
			}
		}
	}

	public void setInputFreezed()
	{
		setBoardStatus(GlobalDefination.BoardStatus.ERROR_INPUT);
	}

	protected override bool onMouseDown(GameObject _mouseDownObj)
	{
		// In warp mode this override returns false without running the blank-style check.
		if (base.onMouseDown(_mouseDownObj) && !PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			return mouseDownCheckBlankStyle();
		}
		return false;
	}

	protected override void onMouseUpTileInHand(Vector3 _mousePosition)
	{
		// Returns the board to waiting when nothing moved, so a cancelled drag costs nothing.
		bool isMoveHappens = false;
		isMoveHappens = TileMovingComplete(_mousePosition);
		clearMovingCalculationSet();

		if (isMoveHappens)
		{
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MOVE_RELEASE);
			setBoardStatus(GlobalDefination.BoardStatus.CHECK_COMBINATION);
			// After a move, the blank is hidden until onStatusCheckEndGame shows it again.
			m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.GetComponent<Renderer>().enabled = false;

			if (TutorialSystem.hasTutorial)
			{
				TutorialSystem.getInstance().clearMarkers();
			}
		}
		else
		{
			setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
		}
	}

	protected override void onMouseUpItemInHand()
	{
		// The drag object is destroyed in both cases. With a target, the drop is confirmed through
		// the tutorial or the UI; without one, the item is released.
		if (m_dragObj != null)
		{
			Destroy(m_dragObj);
			if (m_affectedTileList.Count > 0)
			{
				if (TutorialSystem.hasTutorial)
				{
					TutorialSystem.getInstance().onTutorialStepFinish();
				}
				else
				{
					m_uiPanelScript.onCheckConfirmationDragItemUsed();
				}
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MOVE_RELEASE);
			}
			else
			{
				releaseFromDragItem();
			}
		}
	}

	public void setClickAbleTile(Pos _pos)
	{
		m_tileData[_pos.x, _pos.y].obj.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Does nothing before init, when the tile objects do not exist yet.
	/// </summary>
	public void turnAllTilesCollider(bool _enabled)
	{
		if (!m_isBoardInit)
		{
			return;
		}

		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				m_tileData[j, i].obj.GetComponent<Collider>().enabled = _enabled;
			}
		}
	}

	/// <summary>
	/// Stores the tutorial's final board in the same layout as onStatusSaveGame but does not call
	/// saveEachTurn. It then goes to CHECK_END_GAME.
	/// </summary>
	public void onTutorialFinish()
	{
		TileScript.CELL_TYPE[] tileSaveData = new TileScript.CELL_TYPE[GlobalDefination.BOARD_SIZE * GlobalDefination.BOARD_SIZE];
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				tileSaveData[i * GlobalDefination.BOARD_SIZE + j] = m_tileData[j, i].type;
			}
		}
		PlayerSystem.getInstance().getGameData().setTiles(tileSaveData);

		setBoardStatus(GlobalDefination.BoardStatus.CHECK_END_GAME);
	}

	public void releaseFromDragItem()
	{
		// Resets everything dragItem and the hover logic set up, then reopens input.
		clearAllHighLights();
		m_affectedTileList.Clear();
		m_startClickedTile = new Pos();
		m_startClickedPos = new Vector3();
		setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
		m_uiPanelScript.setUseItemEmpty();
	}

	/// <summary>
	/// A normal blank move costs 1 energy and adds 1 warp count. In warp mode a wormhole move uses
	/// warp power and raises the blank by 2 in z. It returns false when no move happened.
	/// </summary>
	protected bool TileMovingComplete(Vector3 _mousePosition)
	{
		if (!PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			if (isBlankPosStyleMovementHappens(_mousePosition))
			{
				m_uiPanelScript.reduceEnergy(1);
				m_uiPanelScript.addWarpCount(1);
                TutorialSystem.incrementMoveCheckWormholeTutorial();
				
				return true;
			}
		}
		else
		{
			if (isWormHoleStyleMovementHappens(_mousePosition))
			{
				m_uiPanelScript.applyUseWarpPower(false);
				m_tileData[m_lastBlankPos.x, m_lastBlankPos.y].obj.transform.position += new Vector3(0, 0, 2);
				return true;
			}
		}

		return false;
	}

	protected override void onStatusItemInHandMoving()
	{
		if (m_dragObj != null)
		{
			// The drag object follows the cursor at z = -1.
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			mousePos.z = -1;
			m_dragObj.transform.position = mousePos;

			Pos tilePos = new Pos(Util.getTileXByMousePos(mousePos.x), Util.getTileYByMousePos(mousePos.y));
			// Leaving the board clears the targets, so releasing there finds m_affectedTileList
			// empty and releases the item.
			if (Util.arePosOutOfBox(tilePos))
			{
				m_startClickedTile = new Pos();
				clearAllHighLights();
				m_affectedTileList.Clear();
				return;
			}

			// Targets are recomputed only when the hovered tile changes, not on every frame.
			if (!m_startClickedTile.isTheSame(tilePos.x, tilePos.y))
			{
				m_startClickedTile = tilePos;
				clearAllHighLights();
				m_affectedTileList.Clear();

				if (m_uiPanelScript.SelectedItemId == ItemID.FRUIT)
				{
					// The fruit needs a neighbour whose type matches by areTileTypeSame, with
					// neither tile frozen and the hovered tile's collider enabled. The first such
					// neighbour is used.
					Pos[] sameDirPos = Util.getAvailableDirectionPos(tilePos);
					for (int i = 0; i < sameDirPos.Length; ++i)
					{
						if (m_tileData[tilePos.x, tilePos.y].obj.GetComponent<Collider>().enabled
							&& Util.areTileTypeSame(m_tileData[tilePos.x, tilePos.y].type, m_tileData[tilePos.x + sameDirPos[i].x, tilePos.y + sameDirPos[i].y].type)
							&& !m_tileData[tilePos.x, tilePos.y].script.isFrozen
							&& !m_tileData[tilePos.x + sameDirPos[i].x, tilePos.y + sameDirPos[i].y].script.isFrozen)
						{
							setHighLight(TileScript.CELL_TYPE.POWER_HIGHLIGHT_FRUIT, tilePos.x, tilePos.y, 0);
							setHighLight(TileScript.CELL_TYPE.POWER_HIGHLIGHT_FRUIT, tilePos.x + sameDirPos[i].x, tilePos.y + sameDirPos[i].y, 1);
							m_affectedTileList.Add(m_tileData[tilePos.x, tilePos.y]);
							m_affectedTileList.Add(m_tileData[tilePos.x + sameDirPos[i].x, tilePos.y + sameDirPos[i].y]);
							break;
						}
					}
				}
				else if (m_uiPanelScript.SelectedItemId == ItemID.FORK)
				{
					// The fork needs one unfrozen, non-blank tile whose collider is enabled.
					if (m_tileData[tilePos.x, tilePos.y].obj.GetComponent<Collider>().enabled
						&& !m_tileData[tilePos.x, tilePos.y].script.isFrozen
						&& m_tileData[tilePos.x, tilePos.y].type != TileScript.CELL_TYPE.BLANK_SLOT)
					{
						setHighLight(TileScript.CELL_TYPE.POWER_HIGHLIGHT_FORK, tilePos.x, tilePos.y, 0);
						m_affectedTileList.Add(m_tileData[tilePos.x, tilePos.y]);
					}
				}
			}
		}
	}

	protected override void onStatusTileInHandMoving()
	{
		// The drag offset is measured from where the press started, in the board plane.
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - m_startClickedPos;
		mousePos.z = 0;

		if (!PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			blankPosStyleMoving(mousePos);
		}
		else
		{
			wormHoleStyleMoving(mousePos);
		}
	}

	/// <summary>
	/// Each matched tile not at its combineTileLoc slides there, keeping its own z, and is pooled.
	/// The tile already at that location plays the combine sound and effect.
	/// </summary>
	protected override void triggerCombining()
	{
		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].status == GlobalDefination.TileDataStatus.FOUND_MATCH)
				{
					m_tileData[j, i].status = GlobalDefination.TileDataStatus.FOUND_MATCH;
					if (!m_tileData[j, i].isLocSame(m_tileData[j, i].combineTileLoc))
					{
						m_tileData[j, i].obj.name = "unUsedTile";
						m_unUsedObjects.Add(m_tileData[j, i].obj);
						m_tileData[j, i].script.setTypeToEmpty();
						m_movementScript.addNewMoveData(new MoveData(m_tileData[j, i].obj, Util.getTilePosAt(m_tileData[j, i].combineTileLoc.x, m_tileData[j, i].combineTileLoc.y, m_tileData[j, i].objPos.z), TILE_COMBINE_TIME, 0.0f, false, GlobalDefination.MoveType.DEFAULT, Audio.NONE, true));
	        	        m_tileData[j, i].clearTile();
					}
					else
					{
                        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(m_tileData[j, i].script.combineSoundId());
						m_tileData[j, i].script.showCombineEffect();
					}
				}
			}
		}
	}


	/// <summary>
	/// Only arms targeting; nothing happens until mouse up.
	/// </summary>
	public void triggerMagnet()
	{
		m_magnetEffect.activateMagnetArrow();
		setBoardStatus(GlobalDefination.BoardStatus.MAGNET_TARGETTING);
	}

	protected override void onStatusMagnetTargetting()
	{
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Pos magnetPos = new Pos(Util.getTileXMagnet(mousePos.x), Util.getTileYMagnet(mousePos.y));

		m_magnetEffect.updateMagnetArrow(mousePos);

		// Positions off the board and the blank cannot be targets, and the target is set to (-1,
		// -1).
		if (Util.arePosOutOfBox(magnetPos) || m_lastBlankPos.isTheSame(magnetPos))
		{
			m_magnetTargetPos = new Pos(-1, -1);
			clearAllHighLights();
			return;
		}

		if (!m_magnetTargetPos.isTheSame(magnetPos.x, magnetPos.y))
		{
			m_magnetTargetPos = magnetPos;
			clearAllHighLights();
			setHighLight(TileScript.CELL_TYPE.POWER_HIGHLIGHT_MAGNET, magnetPos.x, magnetPos.y, 0);
		}
	}
	
	/// <summary>
	/// Gathers every tile of the target's type and moves as many as possible next to the target.
	/// Example: the type sits at A, B and C; the target is A and getNearbyTile returns B and E. A
	/// and B are already in place and drop out of both lists, so only C swaps into E.
	/// </summary>
	protected override void onMouseUpMagnetTargetting()
	{
		LogUtil.Log("onMouse Up Magnet! x:" + m_magnetTargetPos.x + ", " + m_magnetTargetPos.y);
		m_magnetEffect.deactivateMagnetArrow();

		if (Util.arePosOutOfBox(m_magnetTargetPos))
		{
			setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
			return;
		}

		clearAllHighLights();

		LogUtil.Log("Wormhole Move Count: " + PlayerSystem.getInstance().getGameData().getWarpPowerLeftCount());

		// At least 2 warp power must be left, and the refusal message names 2.
		if(PlayerSystem.getInstance().getGameData().getWarpPowerLeftCount() < 2)
		{
			PopUpConfirmation popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_INFORMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
			popComv.setTextMessage(string.Format(StringTable.getString(224).ToUpper (), 2));
			setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
			return;
		}

		List<Pos> magnetOriginalPos = new List<Pos>();
		TileScript.CELL_TYPE magnetType = m_tileData[m_magnetTargetPos.x, m_magnetTargetPos.y].type;

		bool[,] checkedTileLogger = new bool[GlobalDefination.BOARD_SIZE, GlobalDefination.BOARD_SIZE];

		for (int i = 0; i < GlobalDefination.BOARD_SIZE; ++i)
		{
			for (int j = 0; j < GlobalDefination.BOARD_SIZE; ++j)
			{
				if (m_tileData[j, i].type == magnetType)
				{
					magnetOriginalPos.Add(new Pos(j, i));
				}

				checkedTileLogger[j, i] = false;
			}
		}

		// With only one tile of that type, nothing can be pulled and no warp power is used.
		if (magnetOriginalPos.Count > 1)
		{
			List<Pos> moveToPos = new List<Pos>();
			moveToPos.Add(m_magnetTargetPos);
			moveToPos.AddRange(getNearbyTile(m_magnetTargetPos, checkedTileLogger, magnetType, magnetOriginalPos.Count));

			// Positions found in both lists are dropped from each. The index advances only when
			// nothing is removed.
			for (int i = 0; i < magnetOriginalPos.Count;)
			{
				int removeTargetIndex = -1;
				for (int j = 0; j < moveToPos.Count; ++j)
				{
					if (magnetOriginalPos[i].isTheSame(moveToPos[j]))
					{
						removeTargetIndex = j;
						break;
					}
				}

				if (removeTargetIndex != -1)
				{
					magnetOriginalPos.RemoveAt(i);
					moveToPos.RemoveAt(removeTargetIndex);
				}
				else
				{
					++i;
				}
			}

			// The leftover tiles pair with the leftover destinations by index. Warp power is spent
			// only when at least one swap happens.
			if (magnetOriginalPos.Count > 0)
			{
				for (int i = 0; i < magnetOriginalPos.Count; ++i)
				{
					swapTile(magnetOriginalPos[i], moveToPos[i]);
					m_tileData[moveToPos[i].x, moveToPos[i].y].status = GlobalDefination.TileDataStatus.NONE;
				}
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_MIGHTYBOT);
				m_tileData[m_magnetTargetPos.x, m_magnetTargetPos.y].setCheck();

				m_uiPanelScript.applyUseWarpPower(true);
				setBoardStatus(GlobalDefination.BoardStatus.TILES_SHUFFLING);
				m_movementScript.triggerMovement();
			}
			else
			{
				// Every tile of the type was already in place, so the target resets and input
				// reopens.
				m_magnetTargetPos = new Pos();
				setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
			}
		}
		else
		{
			m_magnetTargetPos = new Pos();
			setBoardStatus(GlobalDefination.BoardStatus.WAITING_FOR_INPUT);
		}
	}

	/// <summary>
	/// Only forwards to the base class; every state change in this class goes through here.
	/// </summary>
	protected override void setBoardStatus(GlobalDefination.BoardStatus _status)
	{
		base.setBoardStatus(_status);
	}


}
