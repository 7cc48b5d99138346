/*
 * Runs one timed board round as a status-driven loop: each onStatus handler reads the m_tileData
 * grid and writes the next value of the shared static m_boardStatus. A player move, made by
 * dragging or by tapping two tiles in one row or column, leads to stone breaking, then combining
 * and upgrading tiles, then effects for tiles that reached their top type, then new tiles, and
 * finally an end-of-game check. Tiles that reach their top type wait in m_maxUpgradeQueue and are
 * handled one at a time by coroutines, which hand control back by setting a status. After play
 * ends, m_endGameState steps through the end-game tallies, and each step returns END_GAME_PRE so
 * the next step can be chosen. initFastPaceBoard must run first, and setGameStart or
 * setTutorialRun then opens input.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Uses the grid m_tileData, indexed [x, y] with x &lt; COL and y &lt; ROW, along with the
/// movement, drop and pooling members that it inherits from BaseBoardSystem.
/// </summary>
public class FastPaceBoard : BaseBoardSystem 
{
    //some constant
    private const float SPEED_MOVING        = 700.0f;

    //note properties and variables
    public FastPaceUiPanel          m_uiPanel;
    /// <summary>
    /// Positions of tiles that upgradeTile found at their top type, in the order found.
    /// onStatusCheckBeforeDepart handles and removes only the front entry on each call. The list is
    /// created in initFastPaceBoard, so that method must run before any combining.
    /// </summary>
    protected List<Pos>             m_maxUpgradeQueue;
    /// <summary>
    /// Rebuilt on each onStatusCheckBreakStone pass. It holds every cell of each stone group of
    /// three or more, and showBreakStonesEffect reads it afterwards.
    /// </summary>
    protected List<Pos>             m_stoneList;

    /// <summary>
    /// Current end-game step. It is advanced with ++, so the enum order is the sequence. The field
    /// starts at 0, which is PENDING_ENDGAME.
    /// </summary>
    protected EndGameState          m_endGameState;

    //support for the feature
    protected GameObject            m_tileIndicator;
    /// <summary>
    /// True while the indicator is visible and m_indicatorStartPos holds the first tapped tile of a
    /// two-tap move.
    /// </summary>
    protected bool                  m_isIndicatorOnOff;
    /// <summary>
    /// Holds (-1, -1) when no tile is selected.
    /// </summary>
    protected Pos                   m_indicatorStartPos;

    /// <summary>
    /// Distance still left in the automatic slide. It goes down each frame until it reaches zero or
    /// below.
    /// </summary>
    protected float                 m_autoMoveDistance;
    /// <summary>
    /// Either +1 or -1. It comes from integer division of a tile difference by its absolute value.
    /// </summary>
    protected int                   m_autoMoveDirection;
    /// <summary>
    /// World position of the second tapped tile. It is passed back into onMouseUpTileInHand when
    /// the slide ends.
    /// </summary>
    protected Vector3               m_indicatorEndPos;
    /// <summary>
    /// Running offset that is fed to wormHoleStyleMoving, in the same way the drag path feeds it
    /// the mouse offset.
    /// </summary>
    protected Vector3               m_autoMoveDiff;


    #region Indicator behaviour
    /// <summary>
    /// Builds one reusable indicator tile from the tile prefab, hidden and parented to the board.
    /// Removing its Collider keeps it out of Unity physics and mouse hit tests, so taps reach the
    /// tile underneath it.
    /// </summary>
    private void generateIndicatorObject()
    {
        m_tileIndicator = Instantiate(m_tileInstancePrefab);
        m_tileIndicator.SetActive(false);
        m_tileIndicator.name = "tile_Indicator";
        m_tileIndicator.transform.parent = this.gameObject.transform;

        m_tileIndicator.GetComponent<TileScript>().setupTile(TileScript.CELL_TYPE.INDICATOR_MOVE, 0, TILE_TYPE.STILL);
        Destroy(m_tileIndicator.GetComponent<Collider>());

        m_isIndicatorOnOff = false;
        m_indicatorStartPos = new Pos(-1, -1);
    }

    /// <summary>
    /// Hides the indicator and resets the selection. It can be called when nothing is selected, but
    /// it needs the object from generateIndicatorObject.
    /// </summary>
    private void clearIndicator()
    {
        m_tileIndicator.SetActive(false);
        m_isIndicatorOnOff = false;
        m_indicatorStartPos = new Pos(-1, -1);
    }

    /// <summary>
    /// Puts the indicator over the tapped tile's resting position, moved one unit along z from the
    /// tile, and records that tile as the start of a two-tap move.
    /// </summary>
    private void setIndicator(Pos _indiPos)
    {
        m_tileIndicator.transform.position = (m_tileData[_indiPos.x, _indiPos.y].objPos - new Vector3(0, 0, 1.0f));
        m_tileIndicator.SetActive(true);

        m_isIndicatorOnOff = true;
        m_indicatorStartPos = new Pos(_indiPos.x, _indiPos.y);
    }
    #endregion

    #region public function
    /// <summary>
    /// The order matters. The board registers with FastPaceBackEnd before initTheMap reads the
    /// backend's flags. mapDataToTiles sets TILES_FALLING, but the status is then overwritten with
    /// ERROR_INPUT, so input stays closed until setGameStart or setTutorialRun.
    /// </summary>
    public void initFastPaceBoard()
    {
        FastPaceBackEnd.Instance.setBoard(this);

        initBase();
        m_bgSprite.setSprite(m_bgSprite.m_spriteName);

        initTheMap();
        this.generateIndicatorObject();

        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.ERROR_INPUT;
        m_maxUpgradeQueue = new List<Pos>();
    }

    /// <summary>
    /// Opens input only. m_endGameState is left unchanged.
    /// </summary>
    public void setTutorialRun()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
    }

    /// <summary>
    /// Opens input and puts the end-game sequence back at its first step. The timer and combination
    /// handlers check that step to tell play apart from end-game work.
    /// </summary>
    public void setGameStart()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
        m_endGameState = EndGameState.PENDING_ENDGAME;
    }

    /// <summary>
    /// Switches the drop script to its mystery-stone or pure-crystal variants before the first tile
    /// data is generated, so the opening board already uses them. Then it builds the empty map,
    /// fetches the tile data, fills the map and spawns the objects, in that order.
    /// </summary>
    private void initTheMap()
    {
        if (FastPaceBackEnd.Instance.isMysteryStone)
        {
            m_dropScript.changeStoneToMysteryStone();
        }
        if (FastPaceBackEnd.Instance.isPureCrystal)
        {
            m_dropScript.changeMineToPureCrystals();
        }

        this.createEmptyMap();
        m_newTilesData = m_dropScript.getCreateFastPaceTilesData();

        this.createNewMap();
        this.mapDataToTiles();
    }

    /// <summary>
    /// Spawns one tile object per cell at row -1 and queues a TILE_FALLING move to its real slot.
    /// The third MoveData argument grows with y, plus random jitter of up to 2 *
    /// TILE_RANDOM_FALLING_COST. The fourth grows with ROW - y - 1 and adds 0.2 per column. With t
    /// = TILE_FALLING_TIME, the cell (0, 0) gets 2t plus jitter, and 2t(ROW - 1).
    /// </summary>
    protected override void mapDataToTiles()
    {
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                //create the object and set the type.
                m_tileData[x, y].obj = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(x, -1, m_tileDepth), new Quaternion(0, 0, 0, 0));
                // Parenting to the board lets hideAllTiles and showAllTiles, and any transform of
                // the board itself, apply to every tile.
                m_tileData[x, y].obj.transform.parent = this.gameObject.transform;

                //create the tile script.                    
                m_tileData[x, y].script = m_tileData[x, y].obj.GetComponent(typeof(TileScript)) as TileScript;
                m_tileData[x, y].script.setBoardTileType(true);
                m_tileData[x, y].script.setupTile(m_tileData[x, y].type, 0, TILE_TYPE.STILL);

                //create and add the move data.
                m_tileData[x, y].objPos = Util.getTilePosAt(x, y, m_tileDepth);
                // Stores the cell's own coordinates. isLocSame later compares against these to
                // tell a group's target cell from the cells that travel to it.
                m_tileData[x, y].setLoc(x, y);

                //moveData
                m_movementScript.addNewMoveData(new MoveData(   m_tileData[x, y].obj,
                                                                m_tileData[x, y].objPos,
                                                                (TILE_FALLING_TIME * (y + 1)) * 2 + Random.Range(0.0f, TILE_RANDOM_FALLING_COST * 2.0f),
                                                                (TILE_FALLING_TIME * (ROW - y - 1)) * 2 + x * 0.2f,
                                                                false, GlobalDefination.MoveType.TILE_FALLING, Audio.TILE_DROP, false));
            }
        }

        // The status is set before movement starts, so the board is already marked as falling when
        // the queued moves begin.
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILES_FALLING;
        m_movementScript.triggerMovement();
    }

    /// <summary>
    /// Hides every grid tile object, and also the pooled recycled objects, which stay in the scene.
    /// Cells with a null object are skipped.
    /// </summary>
    public void hideAllTiles()
    {
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].obj != null)
                {
                    m_tileData[x, y].obj.SetActive(false);
                }
            }
        }

        // Recycled tiles are only renamed and pooled, not destroyed, so they must be hidden here
        // as well.
        for (int i = 0; i < m_unUsedObjects.Count; i++)
        {
            m_unUsedObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors hideAllTiles. It also stops any animation that was running on a grid tile when it
    /// was shown again.
    /// </summary>
    public void showAllTiles()
    {
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].obj != null)
                {
                    m_tileData[x, y].obj.SetActive(true);
                    m_tileData[x, y].script.stopAnimationIfAny(true);
                }
            }
        }

        for (int i = 0; i < m_unUsedObjects.Count; i++)
        {
            m_unUsedObjects[i].SetActive(true);
        }
    }
    #endregion

    #region basic function feedback
    /// <summary>
    /// Turns the pointer into a world-space offset from the first click, with z zeroed so the drag
    /// stays in the board plane. Once wormHoleStyleMoving has picked an orientation, a pending
    /// two-tap selection is dropped, so a real drag always cancels it.
    /// </summary>
    protected override void onStatusTileInHandMoving()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - this.m_startClickedPos;
        mousePos.z = 0;
        this.wormHoleStyleMoving(mousePos);
        if (m_isIndicatorOnOff == true && m_orientation != GlobalDefination.TileMoveOrientation.NONE)
        {
            this.clearIndicator();
        }
    }

    /// <summary>
    /// Handles a release. A drag that moved the row or column commits the move and goes to stone
    /// checking. Otherwise it runs the two-tap flow. A first tap shows the indicator. Tapping the
    /// same tile again cancels it. A tap in the same column or row starts an automatic slide. A tap
    /// anywhere else moves the indicator to that tile.
    /// </summary>
    protected override void onMouseUpTileInHand(Vector3 _mousePosition)
    {
        // The tapped cell is read before clearMovingCalculationSet runs.
        Pos clickPos = m_startClickedTile;
        bool checkForMove = false;
        checkForMove = this.isWormHoleStyleMovementHappens(_mousePosition);

        this.clearMovingCalculationSet();

        if (checkForMove == true)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MOVE_RELEASE);

            // Stone breaking runs before any combination check. onStatusCheckBreakStone later
            // moves on to CHECK_COMBINATION.
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_BREAK_STONE;
            this.clearIndicator();
        }
        else
        {
            if (m_isIndicatorOnOff == true)
            {
                // Tapping the selected tile a second time deselects it and returns to waiting for
                // input.
                if (m_indicatorStartPos.isTheSame(clickPos))
                {
                    BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
                    this.clearIndicator();   
                }
                else
                {
                    if (clickPos.x == m_indicatorStartPos.x)
                    {
                        m_startClickedTile = m_indicatorStartPos;
                        m_startClickedPos = m_tileData[m_indicatorStartPos.x, m_indicatorStartPos.y].objPos;
                        m_indicatorEndPos = m_tileData[clickPos.x, clickPos.y].objPos;
                        m_orientation = GlobalDefination.TileMoveOrientation.VERTICAL;

                        // For example, going from start y = 1 to tap y = 4 gives |4 - 1| * 46 =
                        // 138 of slide, and (1 - 4) / 3 = -1. The divisor is never zero, because
                        // the same-tile case was handled above. Note that the vertical direction
                        // is start minus tap, while the horizontal one is tap minus start.
                        m_autoMoveDistance = Mathf.Abs(clickPos.y - m_indicatorStartPos.y) * 46.0f;
                        //if it is negative
                        m_autoMoveDirection = (m_indicatorStartPos.y - clickPos.y) / Mathf.Abs(m_indicatorStartPos.y - clickPos.y);
                        m_autoMoveDiff = new Vector3();

                        // Two overlay clones at depth m_tileDepth - 1 sit at row 0 and row ROW -
                        // 1. Both take the type of the cell at row ROW - 1. The row 0 clone starts
                        // at alpha 0 and the other at alpha 1.
                        m_clonedTile = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(m_startClickedTile.x, 0, m_tileDepth - 1.0f), new Quaternion(0, 0, 0, 0));
                        m_clonedTile.GetComponent<TileScript>().setupTile(m_tileData[m_startClickedTile.x, ROW - 1].type, 0, TILE_TYPE.STILL);
                        m_clonedTile2 = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(m_startClickedTile.x, ROW - 1, m_tileDepth - 1.0f), new Quaternion(0, 0, 0, 0));
                        m_clonedTile2.GetComponent<TileScript>().setupTile(m_tileData[m_startClickedTile.x, ROW - 1].type, 0, TILE_TYPE.STILL);

                        // Every cell of the column is registered as affected, so the whole column
                        // slides together.
                        for (int y = 0; y < ROW; y++)
                        {
                            m_affectedTileList.Add(m_tileData[m_indicatorStartPos.x, y]);
                        }

                        //clone the sprite for the sake of smooth operation.
                        m_clonedTile.transform.parent = this.gameObject.transform;
                        m_clonedTile.GetComponent<TileScript>().setAlpha(0);
                        m_clonedPos = m_clonedTile.transform.position;

                        m_clonedTile2.transform.parent = this.gameObject.transform;
                        m_clonedTile2.GetComponent<TileScript>().setAlpha(1);
                        m_clonedPos2 = m_clonedTile2.transform.position;

                        // onStatusTileMovingItSelf drives the slide frame by frame from the fields
                        // set above. The indicator is cleared at once, so when that method calls
                        // back here, the call is not taken for a new two-tap selection.
                        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILE_MOVING_ITSELF;
                        this.clearIndicator();
                    }
                    else if (clickPos.y == m_indicatorStartPos.y)
                    {
                        m_startClickedTile = m_indicatorStartPos;
                        m_startClickedPos = m_tileData[m_indicatorStartPos.x, m_indicatorStartPos.y].objPos;
                        m_indicatorEndPos = m_tileData[clickPos.x, clickPos.y].objPos;
                        m_orientation = GlobalDefination.TileMoveOrientation.HORIZONTAL;

                        // For example, going from start x = 2 to tap x = 0 gives 2 * 46 = 92 of
                        // slide, and (0 - 2) / 2 = -1.
                        m_autoMoveDistance = Mathf.Abs(clickPos.x - m_indicatorStartPos.x) * 46.0f;
                        //if it is negative
                        m_autoMoveDirection = (clickPos.x - m_indicatorStartPos.x) / Mathf.Abs(clickPos.x - m_indicatorStartPos.x);
                        m_autoMoveDiff = new Vector3();

                        // The horizontal case mirrors the column setup. The clones sit at column 0
                        // and column COL - 1, and both take the type of cell (COL - 1, y).
                        m_clonedTile = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(0, m_startClickedTile.y, m_tileDepth - 1.0f), new Quaternion(0, 0, 0, 0));
                        m_clonedTile.GetComponent<TileScript>().setupTile(m_tileData[COL - 1, m_startClickedTile.y].type, 0, TILE_TYPE.STILL);
                        m_clonedTile2 = (GameObject)Instantiate(m_tileInstancePrefab, Util.getTilePosAt(COL - 1, m_startClickedTile.y, m_tileDepth - 1.0f), new Quaternion(0, 0, 0, 0));
                        m_clonedTile2.GetComponent<TileScript>().setupTile(m_tileData[COL - 1, m_startClickedTile.y].type, 0, TILE_TYPE.STILL);

                        for (int x = 0; x < COL; x++)
                        {
                            m_affectedTileList.Add(m_tileData[x, m_indicatorStartPos.y]);
                        }

                        //clone the sprite for the sake of smooth operation.
                        m_clonedTile.transform.parent = this.gameObject.transform;
                        m_clonedTile.GetComponent<TileScript>().setAlpha(0);
                        m_clonedPos = m_clonedTile.transform.position;

                        m_clonedTile2.transform.parent = this.gameObject.transform;
                        m_clonedTile2.GetComponent<TileScript>().setAlpha(1);
                        m_clonedPos2 = m_clonedTile2.transform.position;

                        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILE_MOVING_ITSELF;
                        this.clearIndicator();
                    }
                    else
                    {
                        // A tap in neither the row nor the column of the selection moves the
                        // selection to the new tile rather than cancelling it.
                        this.setIndicator(clickPos);
                        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
                    }
                }
            }
            else
            {
                this.setIndicator(clickPos);
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
            }      
        }
    }

    /// <summary>
    /// If matches exist, the combining moves start and the timer pauses when the backend reports a
    /// combo over one. With no match, turn bookkeeping and the time check run only during play
    /// (PENDING_ENDGAME). End-game cascades started by breakAllStones go straight to CHECK_END_GAME
    /// without touching the timer.
    /// </summary>
    protected override void onStatusCheckCombination()
    {
        if (checkCombinationTrigger() == true)
        {
            this.triggerCombining();
            m_movementScript.triggerMovement();
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.COMBINING;

            if (FastPaceBackEnd.Instance.isComboOverOne())
            {
                FastPaceBackEnd.Instance.pauseTimer();
            }
        }
        else
        {
            if (m_endGameState == EndGameState.PENDING_ENDGAME)
            {
                FastPaceBackEnd.Instance.startTimer();

                // The turn is processed before it is reset, so the totals are counted once. After
                // that comes the time-limit check.
                FastPaceBackEnd.Instance.processTurnCalculation();
                FastPaceBackEnd.Instance.resetTurnCalculation();

                FastPaceBackEnd.Instance.checkTimeFinish();
            }
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_END_GAME;
        }
    }

    /// <summary>
    /// checkAllCombination returns true only when some tile reached its top type. That case goes to
    /// the top-tile queue, and any other case goes to spawning new tiles.
    /// </summary>
    protected override void onStatusCombinedActionDone()
    {
        if (this.checkAllCombination())
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.REACH_TOP_TILE_PRE_ACTION;
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.GENERATE_NEW_TILES;   
        }
    }

    /// <summary>
    /// Handles the front entry of m_maxUpgradeQueue. The timer pauses and the status becomes
    /// REACH_TOP_TILE_ACTION while the effect plays. Each effect coroutine sets
    /// REACH_TOP_TILE_PRE_ACTION when it finishes, so the queue is worked through one tile at a
    /// time. An empty queue moves on to new tiles.
    /// </summary>
    protected override void onStatusCheckBeforeDepart()
    {
        if (m_maxUpgradeQueue.Count > 0)
        {
            FastPaceBackEnd.Instance.pauseTimer();
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.REACH_TOP_TILE_ACTION;

            switch (m_tileData[m_maxUpgradeQueue[0].x, m_maxUpgradeQueue[0].y].type)
            {
                case TileScript.CELL_TYPE.ALIEN_08:
                    FastPaceBackEnd.Instance.startSupremeAlienRewards();
                    // The coroutine receives the position as an argument before RemoveAt(0), so
                    // removing the entry below does not affect it.
                    StartCoroutine(showMaxAlienEffects(m_maxUpgradeQueue[0]));
                    break;
                case TileScript.CELL_TYPE.FRUIT_05:
                    //spawn the power_up animations.
                    FastPaceBackEnd.Instance.addIntoMagicFruitCount(1);
                    // The chain count is read before recycleTile runs clearTile on this cell, and
                    // it is then passed to the effect.
                    int _chainCountTemp = m_tileData[m_maxUpgradeQueue[0].x, m_maxUpgradeQueue[0].y].combineChainCount;
                    this.recycleTile(m_maxUpgradeQueue[0].x, m_maxUpgradeQueue[0].y);

                    StartCoroutine(showMagicFruitEffects(_chainCountTemp));
                    break;
            }
            m_maxUpgradeQueue.RemoveAt(0);
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.GENERATE_NEW_TILES;
        }
    }

    /// <summary>
    /// Waits for the combine moves to finish before evaluating the result. It calls the done
    /// handler directly, in the same frame.
    /// </summary>
    protected override void onStatusCheckCombining()
    {
        if (!m_movementScript.isMovementTriggered)
        {
            this.onStatusCombinedActionDone();
        }
    }

    /// <summary>
    /// Once the swaps have finished moving, stone groups are checked again, since shuffles and the
    /// magnet can bring stones together.
    /// </summary>
    protected override void onStatusTileShuffling()
    {
        if (!m_movementScript.isMovementTriggered)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_BREAK_STONE;
        }
    }

    /// <summary>
    /// New tiles trigger a fall and a gold calculation. When nothing was spawned, the flow goes
    /// straight back to stone checking.
    /// </summary>
    protected override void onStatusGenerateNewTilesIfAny()
    {
        if (this.generateNewTiles() == true)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILES_FALLING;
            m_movementScript.triggerMovement();
            FastPaceBackEnd.Instance.processGoldCalculation();
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_BREAK_STONE;
        }
    }

    /// <summary>
    /// The backend's game-over flag decides between starting the end-game sequence and taking the
    /// next move.
    /// </summary>
    protected override void onStatusCheckEndGame()
    {
        if (FastPaceBackEnd.Instance.isGameOver)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
        }
    }

    /// <summary>
    /// First collects every FOUND_MATCH cell, then upgrades each one, so upgrades made in this pass
    /// do not change which cells are collected. The combo count rises by the number of matched
    /// cells. Despite its name, haveCombination becomes true only when an upgrade reaches the top
    /// type.
    /// </summary>
    private bool checkAllCombination()
    {
        bool haveCombination = false;
        List<Pos> checkList = new List<Pos>();
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].status == GlobalDefination.TileDataStatus.FOUND_MATCH)
                {
                    checkList.Add(new Pos(x, y));
                }
            }
        }

        FastPaceBackEnd.Instance.addComboCount(checkList.Count);

        int _alienCounter = 0;
        for (int i = 0; i < checkList.Count; i++)
        {
            if (this.upgradeTile(checkList[i].x, checkList[i].y, true))
            {
                if (m_tileData[checkList[i].x, checkList[i].y].script.isAlienType())
                {
                    _alienCounter++;
                }
                haveCombination = true;
            }
        }

        // An achievement is recorded only when two or more cells that reached the top type in one
        // pass still report an alien type. For example, two cells give a count of 2.
        if (_alienCounter > 1)
        {
            PlayerSystem.getInstance().getMetaData().setIntoAchievement(GlobalDefination.AchievementType.FP_EVOLVE, TileScript.CELL_TYPE.ALIEN_08.ToString(), _alienCounter);
        }

        return haveCombination;
    }

    /// <summary>
    /// Advances one cell to its next type, as FastPaceBackEnd defines it. Rewards are paid only
    /// when _calculation is true; the fertilizer and magic-fruit paths pass false. Depending on
    /// needSetup, the cell is either restyled and marked for checking, or recycled. The return
    /// value tells whether the new type is the top one.
    /// </summary>
    private bool upgradeTile(int x, int y, bool _calculation = true)
    {
        bool isMaxUpgrade = false;
        bool needSetup = false;

        // The chain count is read before setCheck or recycleTile touches the cell. It is written
        // back below for tiles at the top type.
        int chainCount = m_tileData[x, y].combineChainCount;
        TileScript.CELL_TYPE _newType = FastPaceBackEnd.getNextUpgradedTile(m_tileData[x, y].type, out isMaxUpgrade, out needSetup);
        m_tileData[x, y].type = _newType;

        if (_calculation == true)
        {
            FastPaceBackEnd.Instance.processTileReward(_newType, chainCount);
        }

        // A tile that becomes COMBINED_MINED sends an energy effect to the timer and a gold effect
        // to the earned-gold display.
        if (_newType == TileScript.CELL_TYPE.COMBINED_MINED)
        {
            EffectSystem.addFastPaceEnergyEffect(Util.getTilePosAt(x, y, 45.0f), m_uiPanel.getTimerPosition());
            EffectSystem.addFastPaceGoldEffect(Util.getTilePosAt(x, y, 45.0f), m_uiPanel.m_earnedGoldEffectsPosition);
        }

        if (needSetup == true)
        {            
            m_tileData[x, y].script.setupTile(_newType, 0, TILE_TYPE.STILL);
            // Marking the cell as CHECK lets the restyled tile take part in the next round of
            // stone and combination checks.
            m_tileData[x, y].setCheck();
        }
        else
        {
            this.recycleTile(x, y);
        }

        if (isMaxUpgrade == true)
        {
            m_maxUpgradeQueue.Add(new Pos(x, y));
            // The chain count is written back after the setup or recycle step. This keeps it on
            // the cell for onStatusCheckBeforeDepart, which reads it for FRUIT_05.
            m_tileData[x, y].combineChainCount = chainCount;
        }

        return isMaxUpgrade;
    }
    
    /// <summary>
    /// For each matched cell, the tile's multiplier is banked with the backend and then reset. A
    /// cell that is not its group's target cell gets a move to the target position and is recycled
    /// at once. The move data holds the object itself, so the tile still animates after it is
    /// pooled. The target cell itself plays its combine sound and effect.
    /// </summary>
    protected override void triggerCombining()
    {
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].status != GlobalDefination.TileDataStatus.FOUND_MATCH)
                {
                    continue;
                }

                m_tileData[x, y].status = GlobalDefination.TileDataStatus.FOUND_MATCH;
                if (!m_tileData[x, y].isLocSame(m_tileData[x, y].combineTileLoc))
                {
                    //add the multiplier and reset the multiplier.
                    FastPaceBackEnd.Instance.addInMultiplier(m_tileData[x, y].script.getTileMultiplier(), m_tileData[x, y].objPos);
                    m_tileData[x, y].script.resetMultiplier();

                    m_movementScript.addNewMoveData(new MoveData(   m_tileData[x, y].obj,
                                                                    Util.getTilePosAt(m_tileData[x, y].combineTileLoc.x, m_tileData[x, y].combineTileLoc.y, m_tileData[x, y].objPos.z),
                                                                    TILE_COMBINE_TIME,
                                                                    0,
                                                                    false, GlobalDefination.MoveType.DEFAULT, Audio.NONE, true));
                    recycleTile(x, y);
                }
                else
                {
                    //add the multiplier into the system.
                    FastPaceBackEnd.Instance.addInMultiplier(m_tileData[x, y].script.getTileMultiplier(), m_tileData[x, y].objPos);
                    m_tileData[x, y].script.resetMultiplier();
                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(m_tileData[x, y].script.combineSoundId());
                    m_tileData[x, y].script.showCombineEffect();
                }
            }
        }
    }
    #endregion

    #region Action (Power up)
    /// <summary>
    /// Runs the selected active power-up and its sound. An ID outside the four cases does nothing.
    /// StartCoroutine runs a coroutine up to its first yield right away, so the fertilizer and
    /// crystal collector have already set POWERUP_EFFECTS when this method returns.
    /// </summary>
    public void activateActivePowerUp()
    {
        switch (FastPaceBackEnd.Instance.ActivePowerUpId)
        {
            case PowerSelection.ActivePowerSelection01:
                this.activateShockWave();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_SHUFFLE);
                break;
            case PowerSelection.ActivePowerSelection02:
                this.activateMagnet();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_MIGHTYBOT);
                break;
            case PowerSelection.ActivePowerSelection03:
                this.StartCoroutine(activateFertilizer());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_FOSTER);
                break;
            case PowerSelection.ActivePowerSelection04:
                this.StartCoroutine(activateCrystalCollector());
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_CRYSTALCOLLECTOR);
                break;
        }
    }

    /// <summary>
    /// Removes every PURE_CRYSTAL and MINE_DAY cell. Each one sends energy and gold effects and has
    /// its multiplier reset before it is recycled. After 0.3 s, the emptied cells are refilled
    /// through GENERATE_NEW_TILES and the count goes to the backend. If no such cells exist, the
    /// board simply returns to waiting for input.
    /// </summary>
    private IEnumerator activateCrystalCollector()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.POWERUP_EFFECTS;

        int _mineCount = 0;
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].type == TileScript.CELL_TYPE.PURE_CRYSTAL || m_tileData[x, y].type == TileScript.CELL_TYPE.MINE_DAY)
                {
                    _mineCount++;
                    EffectSystem.addFastPaceEnergyEffect(m_tileData[x, y].objPos, m_uiPanel.getTimerPosition());
                    EffectSystem.addFastPaceGoldEffect(Util.getTilePosAt(x, y, 45.0f), m_uiPanel.m_earnedGoldEffectsPosition);

                    m_tileData[x, y].script.resetMultiplier();
                    this.recycleTile(x, y);
                }
            }
        }
        yield return new WaitForSeconds(0.3f);

        if (_mineCount > 0)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.GENERATE_NEW_TILES;
            FastPaceBackEnd.Instance.addInCrystalCollectorCount(_mineCount);   
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
        }
    }

    /// <summary>
    /// Upgrades every FRUIT_01 once without a reward, scanning each cell once. Any tile that
    /// reaches its top type is queued in m_maxUpgradeQueue. After 0.3 s, a combination check takes
    /// in the new types.
    /// </summary>
    private IEnumerator activateFertilizer()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.POWERUP_EFFECTS;
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if(m_tileData[x, y].type == TileScript.CELL_TYPE.FRUIT_01)
                {
                    EffectSystem.addFertilizerPowerUpEffect(x, y);
                    this.upgradeTile(x, y, false);
                }
                
            }
        }
        yield return new WaitForSeconds(0.3f);
        
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_COMBINATION;   
    }

    /// <summary>
    /// Shuffles the board by drawing random pairs of distinct cells from a shrinking list and
    /// swapping each pair, so each cell takes part in at most one swap. For example, four cells
    /// give two swaps. TILES_SHUFFLING then waits for the movement before stones are checked.
    /// </summary>
    protected void activateShockWave()
    {
        List<Pos> _tileList = new List<Pos>();
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                _tileList.Add(new Pos(x, y));
            }
        }

        while (_tileList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _tileList.Count);
            Pos selectedTile = _tileList[index];
            _tileList.RemoveAt(index);

            index = UnityEngine.Random.Range(0, _tileList.Count);
            Pos swapTile = _tileList[index];
            _tileList.RemoveAt(index);

            this.swapTile(selectedTile, swapTile);
        }

        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILES_SHUFFLING;
        m_movementScript.triggerMovement();
    }
    
    /// <summary>
    /// Gathers every stone of the active kind into a cluster around cell (2, 2). There must be at
    /// least two stones. Stones already on a target position stay where they are and are marked
    /// CHECK. Each remaining stone is swapped with the target at the same index, so getNearbyTile
    /// must supply enough targets. If nothing needs to move, the board status is left unchanged.
    /// </summary>
    protected void activateMagnet()
    {
        List<Pos> stoneList = new List<Pos>();
        TileScript.CELL_TYPE _cellType = TileScript.CELL_TYPE.STONE;

        if (FastPaceBackEnd.Instance.isMysteryStone)
        {
            _cellType = TileScript.CELL_TYPE.MYSTERY_STONE;
        }

        bool[,] checkRecord = new bool[ROW, COL];
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].type == _cellType)
                {
                    stoneList.Add(new Pos(x, y));
                }

                checkRecord[x, y] = false;
            }
        }

        if (stoneList.Count > 1)
        {
            Pos centerPos = new Pos(2, 2);
            List<Pos> centerPosList = new List<Pos>();
            centerPosList.Add(centerPos);
            centerPosList.AddRange(getNearbyTile(centerPos, checkRecord, _cellType, stoneList.Count));

            //to remove the tiles which are already in the right place
            for (int i = 0; i < stoneList.Count;)
            {
                int index = -1;
                for (int j = 0; j < centerPosList.Count; j++)
                {
                    if (stoneList[i].isTheSame(centerPosList[j]))
                    {
                        index = j;
                        break;
                    }
                }

                if (index != -1)
                {
                    m_tileData[stoneList[i].x, stoneList[i].y].setCheck();
                    stoneList.RemoveAt(i);
                    centerPosList.RemoveAt(index);
                }
                else
                {
                    i++;
                }
            }
            //end   
            
            if (stoneList.Count > 0)
            {
                for (int i = 0; i < stoneList.Count; i++)
                {
                    swapTile(stoneList[i], centerPosList[i]);
                }

                //the final stone
                m_tileData[centerPos.x, centerPos.y].setCheck();

                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.TILES_SHUFFLING;
                m_movementScript.triggerMovement();
            }
        }           
    }
    #endregion

    #region end game
    /// <summary>
    /// Ends the round only while the board is idle. If a cascade is in progress, it finishes, and
    /// onStatusCheckEndGame then reads the backend's game-over flag.
    /// </summary>
    public void setTheGameEndFlag()
    {
        if (BaseBoardSystem.m_boardStatus == GlobalDefination.BoardStatus.WAITING_FOR_INPUT)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
        }
    }

    /// <summary>
    /// Sets END_GAME_PRE unconditionally. Since the PENDING_ENDGAME step has already advanced
    /// m_endGameState, the next step runs.
    /// </summary>
    public void showEndGameDone()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
    }
    #endregion

    #region others return helper function
    /// <summary>
    /// Takes a cell's tile object out of the grid without destroying it. The object is renamed,
    /// added to m_unUsedObjects, set to an empty type, and the cell is cleared. It stays in the
    /// scene, which is why hideAllTiles and showAllTiles cover the pool too.
    /// </summary>
    private void recycleTile(int x, int y)
    {
        m_tileData[x, y].obj.name = "unUsedTile";
        m_unUsedObjects.Add(m_tileData[x, y].obj);
        m_tileData[x, y].script.setTypeToEmpty();
        m_tileData[x, y].clearTile();
    }

    /// <summary>
    /// Shows the magic-fruit score, then marks every alien from ALIEN_01 up to but not including
    /// ALIEN_08; this relies on the enum order. After 0.5 s, each marked alien is upgraded once
    /// without reward. The score of its new type is summed into the extra score. New ALIEN_08 tiles
    /// join m_maxUpgradeQueue through upgradeTile, and REACH_TOP_TILE_PRE_ACTION lets them be
    /// handled next.
    /// </summary>
    private IEnumerator showMagicFruitEffects(int _chainCount)
    {
        FastPaceBackEnd.Instance.showMagicFruitScore(_chainCount);

        List<Pos> _temporaryList = new List<Pos>();
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                TileScript.CELL_TYPE _type = m_tileData[x, y].type;
                if(_type >= TileScript.CELL_TYPE.ALIEN_01 && _type < TileScript.CELL_TYPE.ALIEN_08)
                {
                    _temporaryList.Add(new Pos(x, y));

                    // Parenting the effect to the tile object makes it follow the tile.
                    GameObject _effectTemp = EffectSystem.addFastPaceMagicFruitPowerUpEffect(x, y);
                    _effectTemp.transform.parent = m_tileData[x, y].obj.transform;
                }
            }
        }
        if (_temporaryList.Count > 0)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POWER_MAGIC_FRUIT);
        }
        
        yield return new WaitForSeconds(0.5f);
        int _maxAlienCounter = 0;
        int _extraScore = 0;
        for (int i = 0; i < _temporaryList.Count; i++)
        {
            if( upgradeTile(_temporaryList[i].x, _temporaryList[i].y, false) )
	        {
                if(m_tileData[_temporaryList[i].x, _temporaryList[i].y].script.isAlienType())
                {
                    _maxAlienCounter++;
                }
            }

            // Only the score is used. The gold and time outputs are ignored.
            int _scoreTemp, _goldTemp;
            float _timeTemp;

            FastPaceBackEnd.getTileScoreGoldTimeCalculation(m_tileData[_temporaryList[i].x, _temporaryList[i].y].type, out _scoreTemp, out _goldTemp, out _timeTemp);
            _extraScore += _scoreTemp;
        }

        FastPaceBackEnd.Instance.addInMagicFruitEffectScore(_extraScore);
        // The same-evolve achievement is set with 1 whenever two or more aliens reached ALIEN_08
        // in this burst.
        if (_maxAlienCounter > 1)
        {
            PlayerSystem.getInstance().getMetaData().setIntoAchievement(GlobalDefination.AchievementType.FP_EVOLVE_SAME, TileScript.CELL_TYPE.ALIEN_08.ToString(), 1);
        }

        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.REACH_TOP_TILE_PRE_ACTION;
    }

    /// <summary>
    /// Plays the top-alien sequence. The tile moves to depth m_tileDepth - 10 and plays its stance
    /// animation, then flies to (50, 200) with iTween over 0.6 s and is shifted 500 down on y.
    /// During play, the supreme-alien UI runs; during the end game, end-game rewards are paid
    /// instead. During play, the waits add up to 0.2 + 0.3 + 0.65 + 1.5 = 2.65 s.
    /// </summary>
    private IEnumerator showMaxAlienEffects(Pos _alienPos)
    {
        m_tileData[_alienPos.x, _alienPos.y].obj.transform.position = new Vector3(m_tileData[_alienPos.x, _alienPos.y].obj.transform.position.x, m_tileData[_alienPos.x, _alienPos.y].obj.transform.position.y, m_tileDepth - 10);
        yield return new WaitForSeconds(0.2f);
        m_tileData[_alienPos.x, _alienPos.y].script.playTileAnimation(TileScript.CELL_TYPE.ALIEN_08, TILE_TYPE.STANCE);

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_MAX_ALIEN);

        // Tiles in columns 0 to 3 get this rotation for the sequence, and it is reset at the end.
        if (_alienPos.x <= 3)
        {
            m_tileData[_alienPos.x, _alienPos.y].obj.transform.localRotation = new Quaternion(0, 180, 0, 0);
        }
        yield return new WaitForSeconds(0.3f);
        iTween.MoveTo(m_tileData[_alienPos.x, _alienPos.y].obj, new Vector3(50, 200, m_tileDepth), 0.6f);

        GameObject _eff = EffectSystem.addMaxAlienFlyEffect(m_tileData[_alienPos.x, _alienPos.y].objPos);
        _eff.transform.parent = m_tileData[_alienPos.x, _alienPos.y].obj.transform;
        yield return new WaitForSeconds(0.65f);
        
        EffectSystem.addMaxAlienEffect(new Vector3(50, 200, m_tileDepth - 1));
        m_tileData[_alienPos.x, _alienPos.y].obj.transform.position -= new Vector3(0, 500, 0);
        m_uiPanel.showSupremeAlien();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MAX_ALIEN);
        
        // During the end-game steps, no new supreme mode starts. The rewards are paid after 1.0 s
        // instead.
        if (m_endGameState == EndGameState.PENDING_ENDGAME)
        {
            FastPaceBackEnd.Instance.startSupremeAlienUi();
            m_uiPanel.setSupremeModeHappens();
            yield return new WaitForSeconds(1.5f);
            m_uiPanel.startAnimateSupremeAlien();
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            FastPaceBackEnd.Instance.endGameSupremeAlienRewards();
        }

        
        if (_alienPos.x <= 3)
        {
            m_tileData[_alienPos.x, _alienPos.y].obj.transform.localRotation = new Quaternion(0, 0, 0, 0);
        }

        // The tile is recycled only after the sequence, so its object stays on screen until now.
        // Setting the status lets the next queued top tile be handled.
        this.recycleTile(_alienPos.x, _alienPos.y);
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.REACH_TOP_TILE_PRE_ACTION;
        yield return null;
    }
    #endregion

    #region break the stone
    /// <summary>
    /// Looks for stone groups of three or more, starting only from stones whose status is CHECK.
    /// These are tiles that setCheck marked after a change. A group of three or more marks every
    /// member FOUND_MATCH, with checkTile's target location and the group size. A smaller group
    /// resets only the starting cell to NONE. For example, a group of three found from its first
    /// stone is fully marked, so the other two are skipped when the scan reaches them.
    /// </summary>
    protected override void onStatusCheckBreakStone()
    {
        m_stoneList = new List<Pos>();
        Pos[] _newPosList;
        TileScript.CELL_TYPE cellType;
        Pos chainTilePos;

        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
 	             if(m_tileData[x, y].type == TileScript.CELL_TYPE.STONE || m_tileData[x, y].type == TileScript.CELL_TYPE.MYSTERY_STONE)
                 {
                     if(m_tileData[x, y].status != GlobalDefination.TileDataStatus.CHECK)
                     {
                         continue;
                     }
                     
                     //start checking the stone.
                     List<Pos> recordList = null;
                     cellType = m_tileData[x, y].type;
                     chainTilePos = new Pos(x, y);
                     _newPosList = checkTile(x, y, cellType, out recordList, out chainTilePos);
                     m_tileData[x, y].combineChainCount = _newPosList.Length;

                     if (_newPosList.Length >= 3)
                     {
                         for (int i = 0; i < _newPosList.Length; i++)
                         {
                             m_tileData[_newPosList[i].x, _newPosList[i].y].status = GlobalDefination.TileDataStatus.FOUND_MATCH;
                             m_tileData[_newPosList[i].x, _newPosList[i].y].combineTileLoc = chainTilePos;
                             m_tileData[_newPosList[i].x, _newPosList[i].y].combineChainCount = _newPosList.Length;
                         }

                         m_stoneList.AddRange(_newPosList);
                     }
                     else
                     {
                         m_tileData[x, y].status = GlobalDefination.TileDataStatus.NONE;
                     }

                     // The chainCheck flags that checkTile set are cleared, so the next starting
                     // stone searches a fresh board.
                     if (recordList != null)
                     {
                         for (int j = 0; j < recordList.Count; j++)
                         {
                             m_tileData[recordList[j].x, recordList[j].y].chainCheck = false;
                         }
                     }
                 }
            }
        }

        // Groups found lead to the breaking effect, which later moves on to CHECK_COMBINATION
        // itself. Without groups, the board goes straight to the combination check.
        if (m_stoneList.Count > 0)
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.STONE_BREAKING;
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_BREAK_STONE);
            this.StartCoroutine(showBreakStonesEffect());
        }
        else
        {
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_COMBINATION;
        }
    }

    /// <summary>
    /// At the end screen this restarts. During play, it pauses only while the board accepts input.
    /// </summary>
    private void onBackAndroidClick()
    {
        if (BaseBoardSystem.m_boardStatus == GlobalDefination.BoardStatus.END_GAME)
        {
            m_uiPanel.m_endPanel.onOptRestart();
        }
        else if (BaseBoardSystem.isAvailableForInput)
        {
                m_uiPanel.onFastPacePause();
        }
    }

    /// <summary>
    /// Breaks each recorded stone. A cell that is not its group's target cell simply gets the next
    /// stone-drop type. The target cell also adds one combo, pays the group reward, and gets a
    /// multiplier equal to the group size; for example, a group of four gives 4. Every replaced
    /// cell is marked CHECK, and after 0.3 s the combination check runs.
    /// </summary>
    private IEnumerator showBreakStonesEffect()
    {
        for (int i = 0; i < m_stoneList.Count; i++)
        {
            int x = m_stoneList[i].x;
            int y = m_stoneList[i].y;

            EffectSystem.addFPBreakStoneEffect(x, y);

            if (!m_tileData[x, y].isLocSame(m_tileData[x,y].combineTileLoc))
            {
                TileScript.CELL_TYPE _cell = m_dropScript.getNextStoneDrop();
                m_tileData[x, y].type = _cell;
                m_tileData[x, y].script.setupTile(_cell, 0, TILE_TYPE.STILL);
                m_tileData[x, y].setCheck();
            }
            else
            {
                FastPaceBackEnd.Instance.addComboCount(1);
                FastPaceBackEnd.Instance.processTileReward(m_tileData[x,y].type, m_tileData[x,y].combineChainCount);

                TileScript.CELL_TYPE _cell = m_dropScript.getNextStoneDrop();
                m_tileData[x, y].type = _cell;
                m_tileData[x, y].script.setupTile(_cell, 0, TILE_TYPE.STILL);
                m_tileData[x, y].script.setMultiplier(m_tileData[x, y].combineChainCount, FastPaceBackEnd.Instance.isMysteryStone, m_tileInstancePrefab);

                m_tileData[x, y].setCheck();
            }
        }

        yield return new WaitForSeconds(0.3f);
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_COMBINATION;
    }

    /// <summary>
    /// End-game stone clear. It breaks every stone on the board with no group needed, adds one
    /// combo for the whole sweep, and replaces each stone with the next drop type. If any stones
    /// were broken, the cascade resolves through CHECK_COMBINATION while m_endGameState is
    /// unchanged. Only a sweep that finds no stones advances to BREAK_STONE_CALCULATION_DONE and
    /// does the final turn and gold bookkeeping.
    /// </summary>
    private IEnumerator breakAllStones()
    {
        int _breakStone = 0;
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].type == TileScript.CELL_TYPE.STONE || m_tileData[x, y].type == TileScript.CELL_TYPE.MYSTERY_STONE)
                {
                    _breakStone++;

                    if (_breakStone == 1)
                    {
                        FastPaceBackEnd.Instance.addComboCount(1);
                    }
                    EffectSystem.addFPBreakStoneEffect(x, y);

                    TileScript.CELL_TYPE _cell = m_dropScript.getNextStoneDrop();
                    m_tileData[x, y].type = _cell;
                    m_tileData[x, y].script.setupTile(_cell, 0, TILE_TYPE.STILL);
                    m_tileData[x, y].setCheck();
                }
            }
        }

        if (_breakStone > 0)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_BREAK_STONE);        
            FastPaceBackEnd.Instance.addEndGameStoneCount(_breakStone);
            yield return new WaitForSeconds(0.3f);
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.CHECK_COMBINATION;
        }
        else
        {
            m_endGameState++;
            FastPaceBackEnd.Instance.processTurnCalculation();
            FastPaceBackEnd.Instance.processGoldCalculation();
            FastPaceBackEnd.Instance.resetTurnCalculation();
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
        }
    }
    #endregion

    #region end game : the core part

    /// <summary>
    /// Sums every tile multiplier above 1, since 1 counts as none, and resets each one. A gold
    /// effect plays every 0.6 s; for example, multipliers of 2 and 3 give 5 after about 1.2 s. If
    /// no multiplier is above 1, the coroutine ends without yielding. The caller's m_endGameState++
    /// still runs before it returns, so the next step sees the advanced stage.
    /// </summary>
    private IEnumerator calculateMultipliers()
    {
        int _count = 0;
        for (int y = 0; y < ROW; y++)
        {
            for (int x = 0; x < COL; x++)
            {
                if (m_tileData[x, y].script.getTileMultiplier() > 1)
                {
                    _count += m_tileData[x, y].script.getTileMultiplier();
                    m_tileData[x, y].script.resetMultiplier();
                    EffectSystem.addFastPaceGoldEffect(Util.getTilePosAt(x, y, 45.0f), m_uiPanel.m_earnedGoldEffectsPosition);

                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED); 
                    yield return new WaitForSeconds(0.6f);
                }
            }
        }

        FastPaceBackEnd.Instance.addEndGameMultiplierCount(_count);
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
    }

    /// <summary>
    /// Skipped when no active power-up was chosen. Otherwise, one score effect plays every 0.6 s
    /// for each remaining use, then the backend scores the unused uses and the power-up button is
    /// dimmed.
    /// </summary>
    private IEnumerator calculateActiveUnusedPowerUp()
    {
        if (FastPaceBackEnd.Instance.ActivePowerUpId != PowerSelection.ActivePowerSelection00)
        {
            for (int i = 0; i < FastPaceBackEnd.Instance.ActivePowerUpUseTime; i++)
            {
                EffectSystem.addFastPaceScoreEffect(m_uiPanel.m_activePowerUpTextMesh.transform.position, m_uiPanel.m_scoreEffectsPosition);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BONUS_ITEM_1); 
                yield return new WaitForSeconds(0.6f);
            }
            FastPaceBackEnd.Instance.calculateUnUsedActivePowerUp();
            m_uiPanel.updateActivePowerUp();
            m_uiPanel.m_activePowerUpButtons.setButtonEnabledDim(false);
        }
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
        yield return null;
    }

    /// <summary>
    /// One gold effect plays every 0.35 s for each level, so level 0 shows none. The backend then
    /// adds the level gold.
    /// </summary>
    private IEnumerator calculateLevelGold()
    {
        for (int i = 0; i < FastPaceBackEnd.Instance.Level; i++)
        {
            EffectSystem.addFastPaceGoldEffect(m_uiPanel.m_levelTextMesh.transform.position, m_uiPanel.m_earnedGoldEffectsPosition);

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED); 
            yield return new WaitForSeconds(0.35f);
        }

        FastPaceBackEnd.Instance.calculateLevelGold();
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
        yield return null;
    }

    /// <summary>
    /// This is the last step. It leaves the status at END_GAME and m_endGameState at
    /// LEVEL_CALCULATION_DONE, and shows the result after 1.5 s.
    /// </summary>
    private IEnumerator readyToShowResult()
    {
        yield return new WaitForSeconds(1.5f);
        m_uiPanel.showEndGameResult();
    }

    /// <summary>
    /// Opens the second-chance confirmation from the queue. The message is filled with 2000, 30.0f
    /// and the player's gold balance, formatted with group separators. 2000 is the amount the
    /// callback checks and deducts.
    /// </summary>
    protected void show2ndChancePopUp()
    {
        BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;
        PopUpConfirmation _popTemp = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_FASTPACE_CONFIRMATION, GlobalDefination.PopInsertType.QUEUE) as PopUpConfirmation;

        _popTemp.setTextMessage(string.Format(StringTable.getString(226).ToUpper(), 2000, 
            30.0f,
            PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD).ToString("N0")));
        _popTemp.setTheCallback(on2ndChanceCallback);
    }
    /// <summary>
    /// Declining marks the offer as shown and resumes the end game. Because the stage is still
    /// SHOW_END_GAME_EFFECT_DONE, the stone clear runs next. Accepting with enough gold deducts
    /// 2000, saves, revives, and resets m_endGameState to PENDING_ENDGAME, so play and the timer
    /// logic resume.
    /// </summary>
    private void on2ndChanceCallback(bool _yes)
    {
        if (!_yes)
        {
            FastPaceBackEnd.Instance.setSecondChancePopShown();
        
            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME_PRE;
            return;
        }

        if (PlayerSystem.getInstance().getInventory().isItemEnough(ItemID.GOLD, 2000))
        {
            PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, -2000);
            PlayerSystem.getInstance().saveAfterShop();

            FastPaceBackEnd.Instance.setSecondChancePopShown();
            FastPaceBackEnd.Instance.reviveForSecondChance();
            m_endGameState = EndGameState.PENDING_ENDGAME;

            BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.WAITING_FOR_INPUT;

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ERROR_TILE);
            PopUpShop _shopTemp = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, GlobalDefination.PopInsertType.QUEUE) as PopUpShop;
            _shopTemp.setShopTabType(GlobalDefination.ShopTabType.GOLD);
            _shopTemp.setTxtMsg(StringTable.getString(StringTable.RD_ENUM.RD_NOT_ENOUGH_GOLD).ToUpper());
            // Closing the shop reopens the offer, so the player returns to it after buying gold or
            // giving up.
            _shopTemp.setCloseCallback(show2ndChancePopUp);
            _shopTemp.setOpenPlace(PopUpShop.ShopOpenPlace.BLITZ_2NDLIFE);
        }
    }

    /// <summary>
    /// Runs the current end-game step. Each case first sets END_GAME, so nothing runs again until
    /// that step hands back END_GAME_PRE. The SHOW_END_GAME_EFFECT_DONE case does not advance the
    /// stage itself; breakAllStones does that once no stones are left.
    /// </summary>
    protected override void onStatusEndGamePre()
    {
        switch (m_endGameState)
        {
            case EndGameState.PENDING_ENDGAME:  //before end game UI appears
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                this.clearIndicator();
                m_uiPanel.showEndGame();
                FastPaceBackEnd.Instance.resetTurnCalculation();
                m_endGameState++;
                break;
            case EndGameState.SHOW_END_GAME_EFFECT_DONE:    //the end game effect is done, start to calculate the left stone.
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                // The second chance is offered at most once per round, and only when the player's
                // FP_GAMECOUNT achievement counter is above 1.
                if (!FastPaceBackEnd.Instance.isSecondChancePopShown && PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.FP_GAMECOUNT, string.Empty) > 1)
                {
                    show2ndChancePopUp();
                }
                else
                {
                    this.StartCoroutine(this.breakAllStones());
                }

                break;
            case EndGameState.BREAK_STONE_CALCULATION_DONE: //calculate the result of the break stone
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                StartCoroutine(calculateMultipliers());
                m_endGameState++;
                break;
            case EndGameState.MULTIPLIER_CLEARUP_CALCULATION_DONE:  //calculate the multiplier which present in the grid
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                StartCoroutine(calculateActiveUnusedPowerUp());
                m_endGameState++;
                break;
            case EndGameState.POWERUP_CALCULATION_DONE: //the power up ui calculation is done
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                StartCoroutine(calculateLevelGold());
                m_endGameState++;
                break;
            case EndGameState.LEVEL_CALCULATION_DONE:   //the level multiplier is calculated
                BaseBoardSystem.m_boardStatus = GlobalDefination.BoardStatus.END_GAME;
                StartCoroutine(readyToShowResult());
                break;
        }
    }
    #endregion

    #region special function override
    /// <summary>
    /// Advances the two-tap slide by SPEED_MOVING * deltaTime per frame along the chosen axis and
    /// direction. The running offset goes to wormHoleStyleMoving, the same path a drag uses. When
    /// the remaining distance reaches zero, the release logic runs as if the player let go at the
    /// second tile. The last frame can overshoot by up to one step; for example, 92 at 11.67 per
    /// frame ends after 8 frames at about 93.3.
    /// </summary>
    protected override void onStatusTileMovingItSelf()
    {
        float diff = FastPaceBoard.SPEED_MOVING * Time.deltaTime;
      
        if (m_orientation == GlobalDefination.TileMoveOrientation.HORIZONTAL)
        {
            m_autoMoveDiff.x += (diff * m_autoMoveDirection);
        }
        else
        {
            m_autoMoveDiff.y += (diff * m_autoMoveDirection);
        }

        // Logs the running offset on every frame of the slide.
        LogUtil.Log("m_autoMoveDiff : " + m_autoMoveDiff.x + ", " + m_autoMoveDiff.y);
        this.wormHoleStyleMoving(m_autoMoveDiff);
        m_autoMoveDistance -= diff;

        if (m_autoMoveDistance <= 0)
        {
            onMouseUpTileInHand(m_indicatorEndPos);
        }
    }
    #endregion

    #region support function
    /// <summary>
    /// The stages run in declared order, because the code advances them with ++. Inserting or
    /// reordering values changes the end-game flow. PENDING_ENDGAME is 0, which is also the field's
    /// default value.
    /// </summary>
    protected enum EndGameState : int
    {
        PENDING_ENDGAME = 0,
        SHOW_END_GAME_EFFECT_DONE,
        BREAK_STONE_CALCULATION_DONE,
        MULTIPLIER_CLEARUP_CALCULATION_DONE,
        POWERUP_CALCULATION_DONE,
        LEVEL_CALCULATION_DONE,
        END_GAME_DONE
    }
    #endregion
}
