/*
 * Runs the timed score-chasing game mode as one lazily created singleton that lives across scene
 * loads. The board reports each merge through getNextUpgradedTile and processTileReward. Those
 * rewards build up in per-turn accumulators until processTurnCalculation commits score, time and
 * experience, and processGoldCalculation commits gold. Update advances the countdown, the
 * supreme-alien reward window and the early-boost window, and at the end it flags game over to the
 * board. endGameResultCalculation then banks gold, records high scores, sends statistics and
 * submits leaderboard scores. Fields ending in X count only what is earned after
 * reviveForSecondChance.
 */
using UnityEngine;

public class FastPaceBackEnd : MonoBehaviour {
    #region CONSTANTS

    private const float SUPREME_ALIENS_REWARD_TIME = 10.0f;
    private const int SUPREME_ALIENS_REWARD_COMBO_MULTIPLIER = 100;
    private const float MAGIC_FRUIT_TOTAL_SCORE_MULTIPLIER_BASE = 0.25f;
    private const float MAGIC_FRUIT_TOTAL_SCORE_MULTIPLIER_RATE = 0.25f;

    private const float DEFAULT_GAME_TIME = 60.0f;

    private const float BOOST_TIME_BOOSTER = 10.0f;
    private const float BOOST_EARLY_BOOST_TIME = 10.0f;
    private const float BOOST_MEGA_FRUIT_RATE = 0.25f;
    private const int BOOST_EARLYBOOST_SCORE_MULTIPLIER = 5;
    private const int BOOST_CRYSTAL_COLLECTOR_GOLD_RATE = 8;
    private const float BOOST_CRYSTAL_COLLECTOR_TIME_RATE = 1.0f;
    private const float BOOST_PURE_CRYSTAL_COLLECTOR_TIME_RATE = 2.0f;
    private const float BOOST_AMAZING_ALIEN_ADDITION_TIME = 5.0f;

    private const float ENDGAME_SUPREMEALIEN_TOTAL_SCORE_MULTIPLIER = 0.1f;
    private const int ENDGAME_STONE_SCORE_RATE = 5;
    private const int ENDGAME_UNUSED_POWERUP_RATE = 1000;
    private const int ENDGAME_MULTIPLIER_GOLD_RATE = 10;
    private const int ENDGAME_LEVEL_GOLD_RATE = 100;

    private const int COMBO_RATE = 5;

    public const int BASIC_EXP = 650;
    public const int CONTROLLER_EXP = 750;

    private const int ACTIVE_POWERUP_MAX_USETIME = 2;

    public const int ADS_GAME_COUNT = 3;

    #endregion

    #region STATIC

    protected static int m_fpGameCount = 0;

    //ads for every n-th game
    public static int m_adsCount = 0;

    /// <summary>
    /// Creates the host GameObject and component on first access and runs init on it.
    /// DontDestroyOnLoad keeps it alive across scenes until destroyFastPaceBackEnd clears
    /// m_instance, so the next access builds a fresh one.
    /// </summary>
    public static FastPaceBackEnd Instance {
        get {
            if (m_instance == null) {
                GameObject obj = new GameObject ("FastPaceBackEnd");
                DontDestroyOnLoad (obj);

                m_instance = obj.AddComponent<FastPaceBackEnd> ();
                m_instance.init ();
            }

            return m_instance;
        }
    }
    protected static FastPaceBackEnd m_instance = null;

    /// <summary>
    /// Relies on the enum values of each alien and fruit family being contiguous, because it
    /// upgrades by incrementing. ALIEN_06 steps past ALIEN_07 straight to ALIEN_08. ALIEN_07,
    /// ALIEN_08, FRUIT_05 and any unlisted type become EMPTY_SLOT. Only the two combined results
    /// report _needSetup false.
    /// </summary>
    public static TileScript.CELL_TYPE getNextUpgradedTile (TileScript.CELL_TYPE _type, out bool _maxUpgrade, out bool _needSetup) {
        _maxUpgrade = false;
        _needSetup = true;

        if (_type >= TileScript.CELL_TYPE.ALIEN_01 
            && _type < TileScript.CELL_TYPE.ALIEN_07) {
            _type++;
            // An upgrade never lands on ALIEN_07, so ALIEN_06 always becomes ALIEN_08.
            if (_type == TileScript.CELL_TYPE.ALIEN_07) {
                _type++;
            }
        } else if (_type >= TileScript.CELL_TYPE.FRUIT_01
            && _type < TileScript.CELL_TYPE.FRUIT_05) {
            _type++;
        } else if (_type == TileScript.CELL_TYPE.MINE_DAY) {
            _type = TileScript.CELL_TYPE.COMBINED_MINED;
            _needSetup = false;
        } else if (_type == TileScript.CELL_TYPE.PURE_CRYSTAL) {
            _type = TileScript.CELL_TYPE.COMBINED_CRYSTAL;
            _needSetup = false;
        } else {
            _type = TileScript.CELL_TYPE.EMPTY_SLOT;
        }

        // This flags the top tier of a family, checked after the increment. For example, FRUIT_04
        // becomes FRUIT_05 with _maxUpgrade true.
        if (_type == TileScript.CELL_TYPE.ALIEN_08 || _type == TileScript.CELL_TYPE.FRUIT_05) {
            _maxUpgrade = true;
        }

        return _type;
    }

    /// <summary>
    /// Gives the base reward for the tile a merge produced, before chain, combo or boost scaling in
    /// processTileReward. Each alien tier is worth four times the one below it (ALIEN_02 = 4 up to
    /// ALIEN_06 = 1024), and ALIEN_07 and ALIEN_08 are both worth 4096. Fruit follows 2 × 4^(n-2),
    /// so FRUIT_02 = 2 and FRUIT_05 = 128. Any type without a case returns all zeros.
    /// </summary>
    public static void getTileScoreGoldTimeCalculation (TileScript.CELL_TYPE _afterType, out int _score, out int _gold, out float _time) {
        _score = 0;
        _gold = 0;
        _time = 0;

        switch (_afterType) {
            // Score Addition according to traded alien
            case TileScript.CELL_TYPE.ALIEN_02 :
                _score += 4;
                break;
            case TileScript.CELL_TYPE.ALIEN_03 :
                _score += 16;
                break;
            case TileScript.CELL_TYPE.ALIEN_04 :
                _score += 64;
                break;
            case TileScript.CELL_TYPE.ALIEN_05 :
                _score += 256;
                break;
            case TileScript.CELL_TYPE.ALIEN_06 :
                _score += 1024;
                break;
            case TileScript.CELL_TYPE.ALIEN_07 :
            case TileScript.CELL_TYPE.ALIEN_08 :
                _score += 4096;
                break;

            // Special Tile Addition
            case TileScript.CELL_TYPE.COMBINED_MINED:
                // The combined tiles are the only ones that grant time and gold. The time is added
                // back to the countdown through addToTimer.
                _time += 1.0f;
                _score += 1;
                _gold += ENDGAME_MULTIPLIER_GOLD_RATE;
                break;
            case TileScript.CELL_TYPE.COMBINED_CRYSTAL:
                _time += 2.0f;
                _score += 1;
                _gold += ENDGAME_MULTIPLIER_GOLD_RATE;
                break;

            // Fruit Additions
            case TileScript.CELL_TYPE.FRUIT_02 :
                _score += 2;
                break;
            case TileScript.CELL_TYPE.FRUIT_03 :
                _score += 8;
                break;
            case TileScript.CELL_TYPE.FRUIT_04 :
                _score += 32;
                break;
            case TileScript.CELL_TYPE.FRUIT_05 :
                _score += 128;
                break;

            // Stone
            case TileScript.CELL_TYPE.STONE :
            case TileScript.CELL_TYPE.MYSTERY_STONE :
                _score += 1;
                break;
        }
    }

    /// <summary>
    /// Clears the static per-session game counter that endGameResultCalculation increments and
    /// reports.
    /// </summary>
    public static void resetSessionGameCount () {
        m_fpGameCount = 0;
    }

    #endregion

    #region FIELDS

    protected FastPaceBoard m_board = null;
    protected FastPaceUiPanel m_uiPanel = null;

    protected float m_timer = 0.0f;
    /// <summary>
    /// Starts at 60 seconds. setTimeBooster can raise it, and only initialization sets it back.
    /// </summary>
    protected float m_maxTimer = DEFAULT_GAME_TIME;
    protected int m_score = 0;
    /// <summary>
    /// The fields ending in X grow only while m_isSecondChanceApplied is set, and
    /// reviveForSecondChance zeroes them.
    /// </summary>
    protected int m_scoreX = 0;
    protected int m_earnedGold = 0;
    protected int m_earnedGoldX = 0;

    protected int m_level = 0;
    protected int m_levelX = 0;
    /// <summary>
    /// Experience within the current level. addToLevel subtracts m_nextLevelExp from it at each
    /// level-up.
    /// </summary>
    protected int m_exp = 0;
    protected int m_nextLevelExp = 0;

    protected bool m_timerActivated = false;
    protected bool m_isGameOver = false;

    protected float m_supremeRewardTimer = 0.0f;

    protected float m_earlyBoostTimer = 0.0f;

    protected float m_supremeRewardMaxTimer = 0.0f;
    /// <summary>
    /// Grows by 100 for each supreme alien created while the reward window is open.
    /// processTileReward multiplies scores by it while m_supremeRewardMaxTimer is above zero.
    /// </summary>
    protected int m_supremeMultiplier = 0;

    protected int m_comboCount = 0;

    /// <summary>
    /// These per-turn accumulators are filled by processTileReward and addInMagicFruitEffectScore,
    /// then committed by processTurnCalculation.
    /// </summary>
    protected int m_addedScore = 0;
    protected int m_addedGold = 0;
    protected float m_addedTimer = 0;
    protected int m_addedExp = 0;

    /// <summary>
    /// The product of every multiplier reported this turn through addInMultiplier.
    /// resetTurnCalculation puts it back to 1.
    /// </summary>
    protected int m_multiplier = 1;

    // End Game Statistics
    protected int m_magicFruitCount = 0;
    protected int m_magicFruitCountX = 0;
    protected int m_activePowerUpUseTime = 0;
    protected int m_supremeAlienCount = 0;
    protected int m_supremeAlienCountX = 0;
    protected float m_totalPlayTimer = 0;
    protected float m_totalPlayTimerX = 0;
    protected bool m_isWarningPlayed = false;

    // Run Time Power Up Variables
    protected bool m_isSecondChancePopShown = false;
    protected bool m_isSecondChanceApplied = false;

    protected PowerSelection[] m_passivePowerUpIds;
    protected PowerSelection m_activePowerUpId = PowerSelection.NONE;

    protected bool m_jumboCombo = false;
    protected bool m_pureCrystal = false;
    protected bool m_earlyBorn = false;
    protected bool m_amazingAlien = false;
    protected bool m_megaFruit = false;
    protected bool m_mysteryStone = false;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Formats the remaining time as mm:ss. For example, 75.4 seconds left gives "01:15".
    /// </summary>
    public string StrCounterTimer {
        get {
            float time = m_maxTimer - m_timer;

            return string.Format ("{0:00}:{1:00}", 
                Mathf.Floor(time / 60), 
                Mathf.Floor (time % 60));
        }
    }
    public string StrSupremeTimer {
        get {
            return (m_supremeRewardMaxTimer - m_supremeRewardTimer).ToString("N2");
        }
    }

    public string StrScore {
        get {
            return m_score.ToString ("N0");
        }
    }

    public string StrLevel {
        get {
            return string.Format ("x{0}", m_level);
        }
    }

    public int Level {
        get {
            return m_level;
        }
    }

    /// <summary>
    /// The fraction of the current level's experience earned so far. The divisor is never zero once
    /// init has run calculateNextLevelExp, which gives at least 650.
    /// </summary>
    public float PercentLevel {
        get {
            return (float)m_exp / m_nextLevelExp;
        }
    }

    public string StrGold {
        get {
            return m_earnedGold.ToString("N0");
        }
    }

    public string StrTotalPlayTime {
        get {
            return string.Format ("{0:00}:{1:00}", 
                Mathf.Floor(m_totalPlayTimer / 60), 
                Mathf.Floor (m_totalPlayTimer % 60));
        }
    }

    public float TotalPlayTime {
        get {
            return m_totalPlayTimer;
        }
    }

    public float PercentCounterTimer {
        get {
            return (m_maxTimer - m_timer) / m_maxTimer;
        }
    }

    /// <summary>
    /// The guard avoids dividing by zero when no supreme reward is running.
    /// </summary>
    public float PercentSupremeTimer {
        get {
            if (m_supremeRewardMaxTimer == 0.0f) return 0.0f;

            return (m_supremeRewardMaxTimer - m_supremeRewardTimer) / m_supremeRewardMaxTimer;
        }
    }

    public bool isGameUpdating {
        get {
            return m_timerActivated;
        }
    }

    public bool isGameOver {
        get {
            return m_isGameOver;
        }
    }

    public int SupremeMultiplier {
        get {
            return m_supremeMultiplier;
        }
    }

    public string StrActivePowerUpUseTime {
        get {
            if (m_activePowerUpId == PowerSelection.NONE) {
                return string.Empty;
            }

            // Shows the remaining uses out of two. calculateUnUsedActivePowerUp sets the use count
            // to the maximum, so this then reads "0".
            return (ACTIVE_POWERUP_MAX_USETIME - m_activePowerUpUseTime).ToString ();
        }
    }

    public int ActivePowerUpUseTime {
        get {
            if (m_activePowerUpId == PowerSelection.NONE) {
                return 0;
            }

            return ACTIVE_POWERUP_MAX_USETIME - m_activePowerUpUseTime;
        }
    }

    public bool isActivePowerUpUseable {
        get {
            return m_activePowerUpId != PowerSelection.NONE &&
                m_activePowerUpUseTime < ACTIVE_POWERUP_MAX_USETIME &&
                !isGameOver;
        }
    }

    public void setPassivePowerUpIds (PowerSelection[] _ids) {
        m_passivePowerUpIds = _ids;
    }

    public PowerSelection[] PassivePowerUpIds {
        get {
            return m_passivePowerUpIds;
        }
    }

    public void setActivePowerUpId (PowerSelection _id) {
        m_activePowerUpId = _id;
    }

    public PowerSelection ActivePowerUpId {
        get {
            return m_activePowerUpId;
        }
    }

    public bool isMysteryStone {
        get {
            return m_mysteryStone;
        }
    }

    public bool isPureCrystal {
        get {
            return m_pureCrystal;
        }
    }

    public bool isEarlyBorn {
        get {
            return m_earlyBorn;
        }
    }

    public bool isAmazingAlien {
        get {
            return m_amazingAlien;
        }
    }

    public bool isSecondChancePopShown {
        get {
            return m_isSecondChancePopShown;
        }
    }

    #endregion

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Only ticks while the timer is activated. The supreme reward window takes priority: the main
    /// countdown is frozen until that window runs out, because the two run in an if/else-if.
    /// </summary>
    void Update() {
        if (m_timerActivated) {
            float deltaTime = Time.deltaTime;
            m_totalPlayTimer += deltaTime;
            if (m_isSecondChanceApplied) {
                m_totalPlayTimerX += deltaTime;
            }

            if (m_supremeRewardTimer < m_supremeRewardMaxTimer) {
                m_supremeRewardTimer += deltaTime;
                // When the reward window expires, its timer, duration and multiplier are all
                // cleared, which also makes isSupremeAlienRunning false. The regular music returns
                // only if the game is not over.
                if (m_supremeRewardTimer >= m_supremeRewardMaxTimer) {
                    // Init Rewards
                    m_supremeRewardTimer = 0.0f;
                    m_supremeRewardMaxTimer = 0.0f;
                    m_supremeMultiplier = 0;

                    // Play Sound
                    m_uiPanel.fadeOutAnimatedSupremeAlien ();
                    MonoSingleton<AudioManager>.Instance.ResumeAllLoopSound ();
                    if (!m_isGameOver) {
                        MonoSingleton<AudioManager>.Instance.ChangeBGM (Music.FASTPACE_MODE, 0.3f, 1.0f);
                    }
                }
            } else if (m_timer <= m_maxTimer) {
                m_timer += deltaTime;

                // Check Whether Time is Over
                if (m_timer >= m_maxTimer) {
                    m_timer = m_maxTimer;
                    m_timerActivated = false;
                    m_isGameOver = true;

                    if (m_board != null) {
                        m_board.setTheGameEndFlag ();
                    }
                } else {
                    // Check Whether Warning Has To Be Played
                    if (m_timer + 10.0f >= m_maxTimer) {
                        if (!m_isWarningPlayed) {
                            m_isWarningPlayed = true;

                            // Sound Playing
                            MonoSingleton<AudioManager>.Instance.PlayLoopSound (LoopAudio.FP_TIMES_UP);

                            m_uiPanel.startWarningAnimation ();
                        } else {
                            MonoSingleton<AudioManager>.Instance.ModifyLoopSoundPitch 
                                (LoopAudio.FP_TIMES_UP, 1.0f + (((m_timer - (m_maxTimer - 10.0f)) / 10.0f) * 1.0f));
                        }   
                    } else if (m_isWarningPlayed) {
                        // If Warning is played, Stop
                        m_isWarningPlayed = false;
                        MonoSingleton<AudioManager>.Instance.StopLoopSound (LoopAudio.FP_TIMES_UP);

                        m_uiPanel.stopWarningAnimation ();
                    }
                }
            } 

            // The early-boost window counts down on every active frame, whether or not the supreme
            // window is running. It is clamped at zero, so processTileReward's check of > 0 turns
            // off exactly when it expires.
            if (m_earlyBoostTimer > 0.0f) {
                m_earlyBoostTimer -= deltaTime;
                if (m_earlyBoostTimer < 0.0f) {
                    m_earlyBoostTimer = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Clearing the static reference first makes the next Instance access create a new object
    /// rather than return the destroyed one.
    /// </summary>
    protected void destroyFastPaceBackEnd() {
        m_instance = null;
        GameObject.Destroy (this.gameObject);
    }

    /// <summary>
    /// Resets the per-game state without touching m_maxTimer or m_earlyBoostTimer. initialization
    /// resets the max time before calling this. The passive power-up slots get a fresh
    /// three-element array.
    /// </summary>
    protected void init() {
        // Set Timer
        m_timer = 0.0f;

        // Set Score
        m_score = 0;
        m_earnedGold = 0;

        // Set Rewards
        m_supremeRewardTimer = 0.0f;
        m_supremeRewardMaxTimer = 0.0f;

        // End Game Statistics
        m_totalPlayTimer = 0;
        m_magicFruitCount = 0;
        m_activePowerUpUseTime = 0;
        m_supremeAlienCount = 0;
        m_supremeMultiplier = 0;

        // Let Update know that the Timer should not be initiated yet.
        m_timerActivated = false;
        m_isGameOver = false;

        // Calculate Combo
        resetTurnCalculation ();
        m_addedGold = 0;

        // Warning Animation
        // Let Update know that the Warning Animation has not played yet.
        m_isWarningPlayed = false;

        // Level
        m_level = 1;
        m_exp = 0;

        calculateNextLevelExp ();

        // Run Time Power Up Init
        m_jumboCombo = false;
        m_pureCrystal = false;
        m_earlyBorn = false;
        m_amazingAlien = false;
        m_megaFruit = false;
        m_mysteryStone = false;
        m_passivePowerUpIds = new PowerSelection[3];
        m_activePowerUpId = PowerSelection.NONE;

        m_isSecondChancePopShown = false;
        m_isSecondChanceApplied = false;
    }

    /// <summary>
    /// The loop handles several level-ups from one large gain. For example, at level 1 with 600
    /// experience, adding 1000 gives 1600. Subtracting 650 leaves 950 at level 2, which is below
    /// the 1400 needed, so the loop stops and returns true.
    /// </summary>
    protected bool addToLevel(int _exp) {
        m_exp += _exp;
        bool isLevelUp = false;

        while ( m_exp >= m_nextLevelExp ) {
            m_exp -= m_nextLevelExp;
            m_level++;
            calculateNextLevelExp ();
            if (m_isSecondChanceApplied) {
                m_levelX++;
            }
            isLevelUp = true;
        }

        return isLevelUp;
    }

    /// <summary>
    /// The cost grows by 750 per level plus a triangular extra from level 3 on. Level 1 needs 650
    /// and level 2 needs 1400. Level 3 needs 650 + 1500 + 750 × 1 = 2900. Level 4 needs 650 + 2250
    /// + 750 × 3 = 5150.
    /// </summary>
    protected void calculateNextLevelExp () {
        m_nextLevelExp = BASIC_EXP + ((m_level - 1) * CONTROLLER_EXP);

        if (m_level > 2) {
            int tempLevel = m_level - 2;

            m_nextLevelExp += CONTROLLER_EXP * ((tempLevel * (tempLevel + 1)) / 2);
        }
    }

    protected void addToScore(int _score) {
        // Saturates at int.MaxValue instead of wrapping around. In that branch the X score does
        // not grow.
        if (m_score >= System.Int32.MaxValue - _score) {
            m_score = System.Int32.MaxValue;
        } else {
            m_score += _score;
            if (m_isSecondChanceApplied) {
                m_scoreX += _score;
            }
        }

        if (m_uiPanel != null && _score > 0) {
            m_uiPanel.addFloatingObjects(GlobalDefination.FloatingType.SCORE, _score.ToString("N0"));
        }
    }

    /// <summary>
    /// The countdown stores elapsed time, so adding time subtracts from it. Clamping at zero caps
    /// the remaining time at m_maxTimer. For example, with 50 of 60 seconds elapsed, adding 15
    /// gives elapsed 0, and 5 seconds are lost. Once the end-game screen is shown, time is ignored.
    /// </summary>
    protected void addToTimer(float _timer) {
        if (m_uiPanel.isEndGameShown) {
            return;
        }

        m_timer -= _timer;
        if (m_timer < 0.0f) {
            m_timer = 0.0f;
        }
    }

    protected void addToEarnedGold(int _gold) {
        // With the gold booster setting on, gold gets a truncated 50% bonus. For example, 25
        // becomes 25 + 12 = 37.
        if (PlayerSystem.getInstance ().getSetting ().isGoldBoosterOn ()) {
            _gold += (int)(_gold * 0.5f);
        }

        m_earnedGold += _gold;
        if (m_isSecondChanceApplied) {
            m_earnedGoldX += _gold;
        }

        if (m_uiPanel != null && _gold > 0) {
            m_uiPanel.addFloatingObjects(GlobalDefination.FloatingType.GOLD, _gold.ToString("N0"));
        }
    }

    /// <summary>
    /// Clears the turn's combo and accumulators but not m_addedGold, which processGoldCalculation
    /// clears once it commits.
    /// </summary>
    public void resetTurnCalculation () {
        m_comboCount = 0;
        m_addedScore = 0;
        m_addedExp = 0;
        m_addedTimer = 0;

        m_multiplier = 1;
    }

    /// <summary>
    /// Commits the turn. The accumulated score is scaled by the turn multiplier and the level, so
    /// 8400 at multiplier 2 and level 3 adds 50400. The accumulators are not cleared here, so
    /// resetTurnCalculation must run before the next turn or they would be counted again.
    /// </summary>
    public void processTurnCalculation() {
        playSoundAccordingToComboIfAny (m_comboCount);

        m_addedScore *= ( m_multiplier * m_level );

        addToScore( m_addedScore );
        addToTimer( m_addedTimer );
        if (addToLevel (m_addedExp)) {
            EffectSystem.addFastPaceLevelUpEffect (m_uiPanel.getLevelPosition ());

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect ( Audio.FP_LEVELUP );
        }

        // Achievement progress for play time and score is refreshed from the running totals after
        // every committed turn.
        PlayerSystem.getInstance ().getMetaData ().setIntoAchievement (GlobalDefination.AchievementType.FP_GAMETIME, string.Empty, (int)m_totalPlayTimer);
        PlayerSystem.getInstance ().getMetaData ().setIntoAchievement (GlobalDefination.AchievementType.FP_GAMESCORE, string.Empty, m_score);
    }

    public void processGoldCalculation() {
        addToEarnedGold( m_addedGold );
        m_addedGold = 0;
    }

	/// <summary>
	/// Reopens a game that ended while time was still left or a supreme window was still running.
	/// This can happen because addToTimer or startSupremeAlienRewards changed the state after
	/// Update flagged game over.
	/// </summary>
	public void checkTimeFinish() {
        if (m_isGameOver) {
            if (m_timer < m_maxTimer || m_supremeRewardTimer < m_supremeRewardMaxTimer) {
                m_timerActivated = true;
                m_isGameOver = false;
            }
        }
	}

    public void addComboCount(int _count) {
        m_comboCount += _count;
    }

    public bool isComboOverOne() {
        return m_comboCount >= 1;
    }

    public void startTimer() {
        m_timerActivated = true;
    }

    public void pauseTimer() {
        m_timerActivated = false;
    }

    /// <summary>
    /// Each supreme alien stacks another +100 on the multiplier and restarts the window at its full
    /// length. For example, a second one mid-window makes scores ×200 for a fresh 10 or 15 seconds.
    /// The drop list is reset only when no window was already open.
    /// </summary>
    public void startSupremeAlienRewards() {
        float _beforeSeconds = m_supremeRewardMaxTimer;
        addIntoMaxAlienCount (1);

        m_supremeMultiplier += SUPREME_ALIENS_REWARD_COMBO_MULTIPLIER;
        m_supremeRewardTimer = 0.0f;
        m_supremeRewardMaxTimer = SupremeAlienTime;

        if (_beforeSeconds == 0.0f) {
            m_board.m_dropScript.resetDropList ();
        }

        m_uiPanel.m_supremeTextMesh.text = string.Format("x{0}", m_supremeMultiplier.ToString());

        // Pausing here also stops Update from ticking, including the supreme countdown, until
        // startTimer runs again.
        if (m_timerActivated) {
            pauseTimer ();
        }
    }

    /// <summary>
    /// Switches to the supreme music. Any time-running-out alarm is stopped, because Update's
    /// warning branch does not run while the supreme window runs.
    /// </summary>
    public void startSupremeAlienUi() {
        // Sound Playing
        MonoSingleton<AudioManager>.Instance.ChangeBGM (Music.FASTPACE_SUPREME, 1.5f, 0.5f);

        if (m_isWarningPlayed) {
            m_isWarningPlayed = false;
            MonoSingleton<AudioManager>.Instance.StopLoopSound (LoopAudio.FP_TIMES_UP);

            m_uiPanel.stopWarningAnimation ();
        }
    }

    /// <summary>
    /// Adds a tenth of the current score per level. For example, 100000 at level 3 adds 30000.
    /// </summary>
    public void endGameSupremeAlienRewards() {
        addToScore( (int)(m_score * ENDGAME_SUPREMEALIEN_TOTAL_SCORE_MULTIPLIER * m_level) );
    }

    public void addInMultiplier(int _mul, Vector3 _tilePos) {
        m_multiplier *= _mul;
    }

    /// <summary>
    /// Must run once per finished game. It banks earned gold into the inventory and records the
    /// high score and best time. It advances the session counter and decrements the static
    /// m_adsCount. It sends statistics, adds to the games-played achievement, saves, and submits
    /// score and time (in milliseconds) to the leaderboards.
    /// </summary>
    public void endGameResultCalculation( out bool _isNewHighScore, out bool _isBestTime) {
        PlayerSystem.getInstance ().getInventory ().addItemAmount (ItemID.GOLD, m_earnedGold);
        PlayerSystem.getInstance ().getHighScores ().addNewScoreFP (m_score, m_totalPlayTimer, m_activePowerUpId, m_passivePowerUpIds, out _isNewHighScore, out _isBestTime);

        int scoreRank = 0;

        m_fpGameCount++;
        m_adsCount--;

        // Statistics are grouped into bands by integer division. For example, a score of 23456
        // gives rank 2 and the label "20000-30000", and 47.3 seconds of play gives "40-50".
        scoreRank = m_score / 10000;
        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "Score",string.Format("{0}-{1}", 
            scoreRank * 10000,
            (scoreRank + 1) * 10000), 1L);

        scoreRank = (int)m_totalPlayTimer / 10;
        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "PlayTime(sec)", string.Format ("{0}-{1}", 
            scoreRank * 10, 
            (scoreRank + 1) * 10), 1L);

        scoreRank = m_earnedGold / 100;
        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "Gold", string.Format ("{0}-{1}", 
            scoreRank * 100,
            (scoreRank + 1) * 100), 1L);

        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "Level", m_level.ToString (), 1L);
        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "MagicFruit", m_magicFruitCount.ToString (), 1L);
        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "SupremeAlien", m_supremeAlienCount.ToString (), 1L);

        GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "GameCountInSession", m_fpGameCount.ToString (), 1L);

        // Only revived games report the extra amounts earned after the revive, in a separate event
        // category.
        if (m_isSecondChanceApplied) {
            GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "SecondChance", "YES", 1L);

            m_earnedGoldX = m_earnedGoldX - ((m_level - m_levelX) * 100);

            scoreRank = m_scoreX / 10000;
            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_Score", string.Format("{0}-{1}", 
                scoreRank * 10000,
                (scoreRank + 1) * 10000), 1L);

            scoreRank = (int)m_totalPlayTimerX / 10;
            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_PlayTime(sec)", string.Format ("{0}-{1}", 
                scoreRank * 10, 
                (scoreRank + 1) * 10), 1L);

            scoreRank = m_earnedGoldX / 100;
            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_Gold", string.Format ("{0}-{1}", 
                scoreRank * 100,
                (scoreRank + 1) * 100), 1L);

            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_Level", m_levelX.ToString (), 1L);
            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_MagicFruit", m_magicFruitCountX.ToString (), 1L);
            GAAgent.Instance.sendEvent ("BlitzMode_2ndChance_Stat", "Extra_SupremeAlien", m_supremeAlienCountX.ToString (), 1L);
        } else {
            GAAgent.Instance.sendEvent ("BlitzMode_EndGame", "SecondChance", "NO", 1L);
        }

        PlayerSystem.getInstance ().getMetaData ().addIntoAchievement (GlobalDefination.AchievementType.FP_GAMECOUNT, string.Empty, 1);

        PlayerSystem.getInstance ().saveEndBlitzMode ();
        GameAgent.Instance.submitScore ("LEADERBOARD_ID_BLITZ_SCORE", m_score, null);
        GameAgent.Instance.submitScore ("LEADERBOARD_ID_BLITZ_TIME", (long)(m_totalPlayTimer * 1000), null);
    }

    public void selfDestroy() {
        destroyFastPaceBackEnd ();
    }

    public void initialization() {
        m_maxTimer = DEFAULT_GAME_TIME;
        init ();
    }

    /// <summary>
    /// The supreme window lasts 10 seconds, or 15 with the amazing-alien boost active.
    /// </summary>
    public float SupremeAlienTime {
        get {
            if (isAmazingAlien) {
                return SUPREME_ALIENS_REWARD_TIME + BOOST_AMAZING_ALIEN_ADDITION_TIME;
            }

            return SUPREME_ALIENS_REWARD_TIME;
        }
    }

    /// <summary>
    /// Picks one of five share images by score tier, with boundaries at 50,000, 500,000, 5,000,000
    /// and 50,000,000. A score exactly on a boundary falls into the higher tier.
    /// </summary>
    public string getSharePicPath() {
        if (m_score < 50000) { // Soil
            return "http://media.example/alienhive/alienhive_icon_soil.png";
        } else if (m_score < 500000) { // Bronze
            return "http://media.example/alienhive/alienhive_icon_bronze.png";
        } else if (m_score < 5000000) { // Silver
            return "http://media.example/alienhive/alienhive_icon_silver.png";
        } else if (m_score < 50000000) { // Gold
            return "http://media.example/alienhive/alienhive_icon_gold.png";
        } else { // Diamond
            return "http://media.example/alienhive/alienhive_icon_diamond.png";
        }
    }

    public bool isSupremeAlienRunning {
        get {
            return m_supremeRewardMaxTimer > 0.0f;
        }
    }

    /// <summary>
    /// Adds one merge's reward to the turn accumulators. Chains longer than 8 count as 8. Chains of
    /// 4 to 8 scale score, gold and time by 2^(chain−3), which is 2 to 32. Each combo step beyond
    /// the first adds 5 points.
    /// </summary>
    public void processTileReward (TileScript.CELL_TYPE _afterType, int _chainCount) {
        int scoreAddition = 0;
        int goldAddition = 0;
        float timerAddition = 0.0f;

        getTileScoreGoldTimeCalculation (_afterType, out scoreAddition, out goldAddition, out timerAddition);

        if (_chainCount > 8) {
            _chainCount = 8;
        }

        if (_chainCount > 3 && _chainCount <= 8) {
            int multiplier = (int)Mathf.Pow (2, (_chainCount - 3));

            timerAddition *= multiplier;
            scoreAddition *= multiplier;
            goldAddition *= multiplier;
        }

        int comboAddition = 0;
        if (m_comboCount > 0) {
            comboAddition = (m_comboCount - 1) * COMBO_RATE;
        }

        scoreAddition += comboAddition;

        // Experience is taken before the jumbo, supreme and early-boost bonuses, so those raise
        // score only. For example, ALIEN_03 (16) in a 5-chain at combo 3 gives 16 × 4 + 10 = 74
        // experience. Jumbo makes the score 84, supreme ×100 makes it 8400, and early boost ×5
        // makes it 42000.
        m_addedExp += scoreAddition;

        if (m_jumboCombo) {
            scoreAddition += comboAddition;
        }
        if (m_supremeRewardMaxTimer > 0.0f) {
            scoreAddition *= m_supremeMultiplier;
        }
        if (m_earlyBoostTimer > 0.0f) {
            scoreAddition *= BOOST_EARLYBOOST_SCORE_MULTIPLIER;
        }

        m_addedScore += scoreAddition;
        m_addedGold += goldAddition;
        m_addedTimer += timerAddition;
    }

    /// <summary>
    /// Adds a fraction of the whole current score. A 3-chain adds 25%, each further tile adds
    /// another 25%, and mega fruit adds 25% more. For example, a 5-chain with mega fruit adds 100%,
    /// doubling the score.
    /// </summary>
    public void showMagicFruitScore(int _chainCount) {
        float mulRate = MAGIC_FRUIT_TOTAL_SCORE_MULTIPLIER_BASE + ((_chainCount - 3) * MAGIC_FRUIT_TOTAL_SCORE_MULTIPLIER_RATE);
        if (m_megaFruit) {
            mulRate += BOOST_MEGA_FRUIT_RATE;
        }

        addToScore( (int)(m_score * mulRate) );
    }

    /// <summary>
    /// Magic-fruit effect points count toward both experience and the turn's score. Like other turn
    /// score, they are later scaled by multiplier and level.
    /// </summary>
    public void addInMagicFruitEffectScore(int _score) {
        m_addedExp += _score;
        m_addedScore += _score;
    }

    /// <summary>
    /// Assigns on the singleton rather than on this component, so the panel reaches Instance even
    /// if called through another reference. The same holds for setBoard.
    /// </summary>
    public void setUiPanel(FastPaceUiPanel _uiPanel) {
        m_instance.m_uiPanel = _uiPanel;
    }

    public void setBoard(FastPaceBoard _board) {
        m_instance.m_board = _board;
    }
        
    public void addEndGameMultiplierCount(int _mulCount) {
        addToEarnedGold( _mulCount * ENDGAME_MULTIPLIER_GOLD_RATE );
    }

    /// <summary>
    /// Each leftover stone at game end is worth 5 points per level.
    /// </summary>
    public void addEndGameStoneCount(int _count) {
        addToScore( _count * ENDGAME_STONE_SCORE_RATE * m_level);
    }

    public void startTheGameFromTutorial() {
        m_uiPanel.onStartGame();
        m_uiPanel.setTutorialDone();
    }

    public void calculateLevelGold() {
        addToEarnedGold( m_level * ENDGAME_LEVEL_GOLD_RATE );
    }

    /// <summary>
    /// Converts unused active power-up uses into score: 1000 per level per remaining use. For
    /// example, one use left at level 3 gives 3000. Setting the count to the maximum makes a second
    /// call add nothing.
    /// </summary>
    public void calculateUnUsedActivePowerUp() {
        if (m_activePowerUpId != PowerSelection.NONE) {
            int unUsedScore = (ACTIVE_POWERUP_MAX_USETIME - m_activePowerUpUseTime) * (ENDGAME_UNUSED_POWERUP_RATE * m_level);

            m_activePowerUpUseTime = ACTIVE_POWERUP_MAX_USETIME;

            addToScore (unUsedScore);
        }
    }

    /// <summary>
    /// Returns whether another use is still allowed after counting this one.
    /// </summary>
    public bool addActivePowerUpUseTime() {
        m_activePowerUpUseTime++;

        return isActivePowerUpUseable;
    }

    /// <summary>
    /// Each collected crystal gives 8 gold and one second back, or two seconds with the
    /// pure-crystal boost.
    /// </summary>
    public void addInCrystalCollectorCount(int _count) {
        addToEarnedGold (_count * BOOST_CRYSTAL_COLLECTOR_GOLD_RATE);
        float timerAddition = _count;

        if (isPureCrystal) {
            timerAddition *= BOOST_PURE_CRYSTAL_COLLECTOR_TIME_RATE;
        } else {
            timerAddition *= BOOST_CRYSTAL_COLLECTOR_TIME_RATE;
        }

        addToTimer (timerAddition);
    }

    public void setTimeBooster() {
        m_maxTimer += BOOST_TIME_BOOSTER;
    }

    /// <summary>
    /// Early-boost time adds up, so two calls give a 20-second window.
    /// </summary>
    public void setEarlyBoost() {
        m_earlyBoostTimer += BOOST_EARLY_BOOST_TIME;
    }

    public void setJumboCombo() {
        m_jumboCombo = true;
    }

    public void setMegaFruit() {
        m_megaFruit = true;
    }

    public void setMysteryStone() {
        m_mysteryStone = true;
    }

    public void setPureCrystal() {
        m_pureCrystal = true;
    }

    public void setEarlyBorn() {
        m_earlyBorn = true;
    }

    public void setAmazingAlien() {
        m_amazingAlien = true;
    }

    public void setSecondChancePopShown() {
        m_isSecondChancePopShown = true;
    }

    /// <summary>
    /// Revival stops the game-over state but leaves ticking paused until startTimer. It zeroes the
    /// extra-earnings counters that only grow while m_isSecondChanceApplied is set, and gives back
    /// 30 seconds through addToTimer.
    /// </summary>
    public void reviveForSecondChance() {
        // Pause Timer
        m_isGameOver = false;
        m_timerActivated = false;
        m_isSecondChanceApplied = true;

        m_scoreX = 0;
        m_totalPlayTimerX = 0.0f;
        m_earnedGoldX = 0;
        m_levelX = 0;
        m_magicFruitCountX = 0;
        m_supremeAlienCountX = 0;

        m_uiPanel.reviveForSecondChance ();

        addToTimer (30.0f);
    }

    #endregion

    #region PROTECTED_FUNCTIONS

    /// <summary>
    /// A combo of 4 or 5 plays the first combo sound, 6 or 7 the second, and 8 or more the third.
    /// Below 4 no sound plays.
    /// </summary>
    protected void playSoundAccordingToComboIfAny(int _comboCount) {
        if (_comboCount >= 8) {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect ( Audio.FP_COMBO_3 );
        } else if (_comboCount >= 6) {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect ( Audio.FP_COMBO_2 );
        } else if (_comboCount >= 4) {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect ( Audio.FP_COMBO_1 );
        }
    }

    /// <summary>
    /// Achievement progress is set from the running total, keyed by the top alien type's name.
    /// </summary>
    public void addIntoMaxAlienCount(int _count = 1) {
        m_supremeAlienCount += _count;

        if (m_isSecondChanceApplied) {
            m_supremeAlienCountX += _count;
        }

        PlayerSystem.getInstance ().getMetaData ().setIntoAchievement (GlobalDefination.AchievementType.FP_EVOLVE, TileScript.CELL_TYPE.ALIEN_08.ToString(), m_supremeAlienCount);
    }

    /// <summary>
    /// Works the same way for magic fruit, keyed by the top fruit type's name.
    /// </summary>
    public void addIntoMagicFruitCount(int _count = 1) {
        m_magicFruitCount += _count;

        if (m_isSecondChanceApplied) {
            m_magicFruitCountX += _count;
        }

        PlayerSystem.getInstance ().getMetaData ().setIntoAchievement (GlobalDefination.AchievementType.FP_EVOLVE, TileScript.CELL_TYPE.FRUIT_05.ToString(), m_magicFruitCount);
    }
    #endregion
}
