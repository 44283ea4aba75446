/*
 * Spawns, drops and refills the runes on a 14 by 19 match-three board, using one scene instance
 * that static helpers reach through a shared reference. Update drives a state machine. In Loading
 * it waits for gameplay, reads the level's rune tables in Init and fills the board off screen with
 * PlaceRunesAll. It then waits for the board animation, drops the runes in from above, and in
 * Playing rebuilds the rune grid from the board each frame, despawns dead runes, spawns queued
 * special runes or alternates falling with spawning. Match events queue special runes, and
 * mRuneGrid, mRunes and the spawn tables are shared by every step.
 */
using System.Collections.Generic;
using UnityEngine;
using Lean.Pool;

public class RuneSpawner : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; every static method dereferences it, so none may be called before this
    /// component's Awake has run.
    /// </summary>
    private static RuneSpawner _mInstance;

    public BoardManager Board;
    public GameObject RunePrefab;
    public SpritesLoaderHelper mSpriteLoader;

    /// <summary>
    /// Set by Init for swipe modes; when false, Playing never calls AutoRuneSpawn.
    /// </summary>
    private bool mAutoSpawn;
    private bool mAutoShiftColumns;
    private bool mAllowDiagonalRuneFall;
    /// <summary>
    /// Normal rune ids left after Init removes the ones that cannot spawn normally; several methods
    /// copy it into mRunePlacingIx as a fresh working list.
    /// </summary>
    private int[] mAllowedNormalRunes;
    private Square[,] mBoardGrid;
    private RuneShineData mShineData;
    private bool mIsInitialized;
    /// <summary>
    /// Current spawner phase; Update only acts on Loading, WaitingForBoardAnim, AnimatingRuneFall
    /// and Playing.
    /// </summary>
    private State mState;
    /// <summary>
    /// Countdown used by the drop-in animation: Update sets it to the longest fall time and
    /// switches to Playing when it reaches zero.
    /// </summary>
    private float mStateTimer;
    private float mAutoSpawnTimer;
    private float mRuneCountTimer;
    private float mAutoShiftColumnsTimer;
    /// <summary>
    /// Nesting counter for ToggleAutoRuneFall; falling and spawning in Playing only run while it is
    /// zero or below.
    /// </summary>
    private int mCounterDisables;
    /// <summary>
    /// Number of runes carrying modifier flag 1 or 2, recounted by UpdateRuneStats and capped by
    /// mSpawnModifierMax.
    /// </summary>
    private int mCounterModified;
    /// <summary>
    /// Frame counter whose parity splits Playing frames between AutoRunefall and AutoRuneSpawn.
    /// </summary>
    private long mUpdateCount;

    /// <summary>
    /// For pre-game setup.
    /// After call to SetState(Loading) this will return true, once everything is ready to place runes.
    /// </summary>
    public static void InitialSetup() {
        // Clears the grid and enters Loading; Update then completes setup once the play state
        // reaches GamePlay.
        _mInstance._InitialSetup();
    }

    /// <summary>
    /// This will get rid of all the Runes (specially during a scene/level change or population count decrease), and properly update all data.
    /// </summary>
    public static void RemoveRemainingRunes() {
        // After this call the component stays uninitialized until InitialSetup puts it back into
        // Loading, because only the Loading branch calls Init.
        _mInstance.ReInitialize();
    }

    /// <summary>
    /// This is your request to spawn a rune normally.
    /// </summary>
    /// <returns>An Intenger indicating the RuneID (shine/Rune Type)</returns>
    private int _GetRandomNormalRuneID() {
        // Requires at least one rune with a negative percentage; with an empty list
        // Random.Range(0, 0) yields 0 and the index is out of range.
        return mRunesWithoutPercentage[UnityEngine.Random.Range(0, mRunesWithoutPercentage.Count)];
    }

    /// <summary>
    /// Lets other systems poll the phase, for example to know when Playing has begun.
    /// </summary>
    public static State GetState() {
        return _mInstance.mState;
    }

    /// <summary>
    /// Arguments are row first, then column; the rune stores both and its object is renamed
    /// "Rune_row_col" to make it easy to find in the hierarchy.
    /// </summary>
    public static void PlaceRuneAt(int pY, int pX, Rune pRune, bool pInComing = false, float pTimer = 0.0f) {
        pRune.mRuneData.mX = pX;
        pRune.mRuneData.mY = pY;
        pRune.gameObject.name = string.Format("Rune_{0}_{1}", pRune.mRuneData.mY, pRune.mRuneData.mX);

        // The square type decides whether the rune may pulse: sticky, sticky twice and invisible
        // squares switch pulsing off, every other type switches it on.
        Square[,] lBg = BoardManager.GetBoardGrid();
        var lSq = lBg[pY, pX];
        if ((lSq.mType == SquareType.STICKY) ||
            lSq.mType == SquareType.STICKY_TWICE ||
            lSq.mType == SquareType.INVISIBLE) {
            pRune.mRuneData.mCanPulseSize = false;
        } else {
            pRune.mRuneData.mCanPulseSize = true;
        }

        // BoardManager records the occupancy; pInComing and pTimer are passed through unchanged
        // for runes that are still moving to this square.
        BoardManager.PlaceRuneAt(pY, pX, pRune, pInComing, pTimer);
    }

    /// <summary>
    /// Returns the live array, not a copy; it only reflects the board as of the last UpdateRuneGrid
    /// call.
    /// </summary>
    public static Rune[,] GetRuneGrid() {
        return _mInstance.mRuneGrid;
    }

    public static List<Rune> GetRunesInPlay() {
        return _mInstance.mRunes;
    }

    /// <summary>
    /// Calls nest: two disables followed by one enable leave the counter at 1, so falling and
    /// spawning stay off until the second enable.
    /// </summary>
    public static void ToggleAutoRuneFall(bool pEnable) {
        if (pEnable) {
            _mInstance.mCounterDisables--;
        } else {
            _mInstance.mCounterDisables++;
        }
    }

    /// <summary>
    /// Delegates to the instance method, which swaps one idle rune for a modified one and returns
    /// its square.
    /// </summary>
    public static Square ReplaceRandomStoneWithModifier() {
        return _mInstance.ReplaceRandomStoneWithRandomModifier();
    }

    /// <summary>
    /// Every rune placed by ReplaceRandomStoneWithModifier is told to disappear over 0.3 seconds,
    /// then the list is emptied so the same runes are not triggered twice.
    /// </summary>
    public static void TriggerSpecialModifiers() {
        for (int i = 0; i < _mInstance.mRunesModif.Count; i++) {
            Rune lRune = _mInstance.mRunesModif[i];
            lRune.Disappear(0.3f);
        }

        _mInstance.mRunesModif.Clear();
    }

    public static int GetRandomNormalRuneID() {
        return _mInstance._GetRandomNormalRuneID();
    }

    /// <summary>
    /// Get the sprite array of a specific rune.
    /// </summary>
    /// <param name="pRuneId">Rune id, used as index into the loaded sprite arrays</param>
    /// <returns>null if error encountered!</returns>
    public static Sprite[] GetRuneSpriteArray(int pRuneId) {
        // Guards against a missing instance, loader or array table, and against ids at or past the
        // end of the table; in all these cases null is returned.
        if (_mInstance == null ||
            _mInstance.mSpriteLoader == null ||
            _mInstance.mSpriteLoader.mArrays == null ||
            _mInstance.mSpriteLoader.mArrays.Length <= pRuneId) {
            return null;
        } else {
            return _mInstance.mSpriteLoader.mArrays[pRuneId].mSprites;
        }
    }

    /// <summary>
    /// Returns the first rune in mRunes order whose id matches and that is in the Normal state, or
    /// null.
    /// </summary>
    public static Rune GetRuneOfType(int pRuneId) {
        return _mInstance._GetRuneOfType(pRuneId);
    }

    public static Vector3 GetPosRuneOfType(int pRuneId) {
        // (-1, -1, 0) is returned as a marker when no idle rune of the id exists, so callers must
        // check for it before using the position.
        Vector3 lReturnDefault = new Vector3(-1, -1, 0);
        Rune lRune = _mInstance._GetRuneOfType(pRuneId);
        if (lRune != null) {
            return lRune.transform.position;
        } else {
            return lReturnDefault;
        }
    }

    /// <summary>
    /// Runs from RemoveRemainingRunes; each rune in both lists is reset before the lists are
    /// replaced, then every table Init fills is recreated empty.
    /// </summary>
    private void ReInitialize() {
        mIsInitialized = false;

        foreach (Rune lRune in mRunes) {
            lRune.Reset();
        }

        foreach (Rune lRune in mRunesModif) {
            lRune.Reset();
        }

        // Also reset counters etc
        mAllowedNormalRunes = null;
        // New lists are created rather than cleared, so anything still holding the old collections
        // keeps its own copy.
        mRunePlacingIx = new List<int>();
        mRuneToSpawnOnPercentage = new List<int>();
        mRunesWithoutPercentage = new List<int>();

        mAllowedSpawnableModifiers = new List<uint>();
        mAllowedModifiers = new Dictionary<uint, int>();
        mAllowedSpecialRunes = new Dictionary<int, int>();

        mSpritesNormalRunes = new Dictionary<int, Sprite[]>();
        mSpritesSpecialRunes = new Dictionary<int, Sprite[]>();
        mSpritesRuneModif = new Dictionary<uint, Sprite[]>();
        mSpritesRuneShines = new Dictionary<int, Sprite[]>();


        // The grid is 14 rows by 19 columns, the same size hard-coded in PlaceRunes and
        // PlaceRunesAll.
        mRuneGrid = new Rune[14, 19];
        mRunes = new List<Rune>();
        mRunesModif = new List<Rune>();
        // Nulled so that the next Init has to fetch the board grid again through
        // TryAssignBoardGrid.
        mBoardGrid = null;
        mSqSpawners = new List<SquareInfo>();
        mSpSpecialRunes = new List<SpawningInfoSpecialRune>();
        mRunesCurSpawnCount = new Dictionary<int, int>();
        mRunesMaxSpawnCount = new Dictionary<int, int>();
        // The disable counter goes back to zero, so falling resumes even if a disable was never
        // matched by an enable.
        mCounterDisables = 0;
        mCounterModified = 0;
        mUpdateCount = 0;
    }

    private void Awake() {
        // Registers this object as the single instance the static methods use; a second spawner in
        // the scene would replace the first.
        _mInstance = this;

        // The shine sweep repeats every 48 seconds and advances one diagonal every 0.05 seconds.
        this.mShineData = new RuneShineData(48.0f, 0.05f);
    }

    // Use this for initialization
    private void Start() {
        // Handlers are registered in Start and removed in OnDestroy, with the same four event
        // names in both places.
        this.AddEventHandlers();
    }

    /// <summary>
    /// Called after the level has loaded. Clears the rune grid and switches to the loading state.
    /// </summary>
    private void _InitialSetup() {
        // Initialize mRuneGrid to NULL.
        for (int i = 0; i < mRuneGrid.GetLength(0); i++) {
            // Every cell is emptied so no stale rune survives into the next level before Init and
            // PlaceRunesAll run.
            for (var j = 0; j < mRuneGrid.GetLength(1); j++) {
                mRuneGrid[i, j] = null;
            }
        }

        // Update picks this up on its next frame and waits there until gameplay has started.
        mState = State.Loading;
    }


    void OnDestroy() {
        this.RemoveEventHandlers();
    }

    private void AddEventHandlers() {
        // Both match events go to the same handler, which tells them apart by event type.
        GameEventManagerIc.AddHandler("MatchMadeOnSwipe", this.RuneSpawnerEventHandler);
        GameEventManagerIc.AddHandler("MatchMadeAuto", this.RuneSpawnerEventHandler);

        GameEventManagerIc.AddHandler("StartRunefall", this.RuneSpawnerEventHandler);
        GameEventManagerIc.AddHandler("HolyWaterLocksAllUnlocked", this.RuneSpawnerEventHandler);
    }

    private void RemoveEventHandlers() {
        GameEventManagerIc.RemoveHandler("MatchMadeOnSwipe", this.RuneSpawnerEventHandler);
        GameEventManagerIc.RemoveHandler("MatchMadeAuto", this.RuneSpawnerEventHandler);

        GameEventManagerIc.RemoveHandler("StartRunefall", this.RuneSpawnerEventHandler);
        GameEventManagerIc.RemoveHandler("HolyWaterLocksAllUnlocked", this.RuneSpawnerEventHandler);
    }

    /// <summary>
    /// Handles match events by queueing special runes, the end-of-level event by dropping all runes
    /// out, and the unlock event by rewriting spawner flags.
    /// </summary>
    private void RuneSpawnerEventHandler(GameEventIc pEvent) {
        if (pEvent.mEventType == "MatchMadeOnSwipe" || pEvent.mEventType == "MatchMadeAuto") {
            // Any pending hint is hidden first, since the board is about to change.
            HintMatch.HideMatch(0.1f);
            // The event data is cast without a check, so both match events must carry a
            // RuneMatchResult.
            RuneMatchResult lMatchInfo = (RuneMatchResult) pEvent.mEventData;
            PlayStatsIc lStats = GameManagerIc.GetPlayStats();
            HelpersGame.GetMatchedRuneID(lMatchInfo);
            if (pEvent.mEventType == "MatchMadeOnSwipe") {
                // "MatchMadeOnSwipe"
                lStats.mSwipeMatchCount = lMatchInfo.mMatchCount;
                // Bigger swipe matches try higher ids first and fall back to lower ones; for
                // example a six-rune match queues id 4 if the level allows it, otherwise id 3,
                // otherwise nothing.
                if (lStats.mSwipeMatchCount == 4) {
                    if (mAllowedSpecialRunes.ContainsKey(3)) {
                        // Queued at the matched square; SpawnQueuedRunes places it once that
                        // square has become empty.
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 3, 0));
                    }
                } else if (lStats.mSwipeMatchCount == 5 || lStats.mSwipeMatchCount == 6) {
                    if (mAllowedSpecialRunes.ContainsKey(4)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 4, 0));
                    } else if (mAllowedSpecialRunes.ContainsKey(3)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 3, 0));
                    }
                } else if (lStats.mSwipeMatchCount == 7) {
                    if (mAllowedSpecialRunes.ContainsKey(2)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 2, 0));
                    } else if (mAllowedSpecialRunes.ContainsKey(4)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 4, 0));
                    } else if (mAllowedSpecialRunes.ContainsKey(3)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 3, 0));
                    }
                }
            } else if (pEvent.mEventType == "MatchMadeAuto") {
                // "MatchMadeAuto"
                if (lStats.mAutoMatchCount == 3 && lStats.mTimerAutoMatchTotal < 5.0f) {
                    // The auto-match count and timer are read from the play stats here but are not
                    // updated by this handler.
                    if (mAllowedSpecialRunes.ContainsKey(1)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 1, 0));
                    }
                } else if (lStats.mAutoMatchCount == 10 && lStats.mTimerAutoMatchTotal <= 10.0f) {
                    if (mAllowedSpecialRunes.ContainsKey(2)) {
                        mSpSpecialRunes.Add(new SpawningInfoSpecialRune(lMatchInfo.mSqTested, 2, 0));
                    }
                }
            }
        } else if (pEvent.mEventType == "StartRunefall") {
            // Update has no branch for this state, so falling, spawning and the shine sweep all
            // stop while the runes drop out.
            mState = State.AnimatingRuneFallAtEnd;
            // The 0.2 seconds becomes the base time StartRuneFall adds to each rune's row offset.
            mStateTimer = 0.2f; // Little delay first...
            StartRuneFall(mStateTimer);
        } else if (pEvent.mEventType == "HolyWaterLocksAllUnlocked") {
            // Mask that clears only bit 4 of the flags.
            uint lBlockFlagMask = ~4u;

            for (int i = 0; i < mSqSpawners.Count; i++) {
                // Only spawner squares are changed: flag 4 is cleared and flag 2 set, so
                // AutoRuneSpawn stops passing true for pCanSpawnHoly at these squares while still
                // using them to spawn.
                if (mSqSpawners[i].mSquare.IsFlagSet(4)) {
                    mSqSpawners[i].mSquare.mFlags &= lBlockFlagMask;
                    mSqSpawners[i].mSquare.mFlags |= 2u;
                }
            }
        }
    }

    /// <summary>
    /// The counter increases every frame in every state, so the parity split in Playing carries on
    /// where it left off.
    /// </summary>
    void Update() {
        mUpdateCount++;
        if (mState == State.Loading) {
            if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay) {
                // Init keeps returning false until the board grid exists, so this check simply
                // retries on later frames.
                if (Init() == true) {
                    // Runes are placed and settled immediately, then hidden; the next state shows
                    // them again with an animation.
                    PlaceRunesAll();
                    mState = State.WaitingForBoardAnim;
                }
            }
        } else if (mState == State.WaitingForBoardAnim) {
            // Waits until BoardManager reports that runes are allowed to animate in.
            if (BoardManager.GetBoardState() == BoardManager.State.RunesAnimatingIn) {
                mState = State.AnimatingRuneFall;
                mStateTimer = 0.2f; // Little delay first...

                float lStateTime = 0.0f;
                float lDelayTime = 0.0f;
                float lLongestTime = 0.0f;
                int lDimI = mRuneGrid.GetLength(0);
                for (int lI = 0; lI < lDimI; lI++) {
                    for (int lJ = 0; lJ < mRuneGrid.GetLength(1); lJ++) {
                        Rune lRune = mRuneGrid[lI, lJ];
                        if (lRune != null) {
                            // The current position is kept as the target, and the rune jumps 32
                            // times 24 units up to fall back into place.
                            lRune.mRuneData.mPosTarget = lRune.gameObject.transform.localPosition;
                            lRune.SetPos(
                                lRune.mRuneData.mPosTarget + new Vector3(0.0f, 32.0f * 24.0f, 0.0f)
                            );
                            // Brings back to full opacity the runes that PlaceRunesAll left at
                            // alpha zero.
                            lRune.Fade(1.0f, 0.05f, 0.0f);
                            // LowToHigh
                            lStateTime = mStateTimer + 0.05f * (lDimI - lI);
                            // Row 0, the top row, gets 0.2 + 0.05 × 14 = 0.9 seconds and row 13
                            // gets 0.25 seconds, so lower rows land first.
                            lDelayTime = 0.0f;
                            lRune.Move(lRune.mRuneData.mPosTarget, lStateTime, lDelayTime);
                            lLongestTime = Mathf.Max(lLongestTime, lStateTime + lDelayTime);
                        }
                    }
                }

                // Play starts once the longest fall (the top row's) has landed.
                mStateTimer = lLongestTime;
            }
        } else {
            if (mState == State.AnimatingRuneFall) {
                mStateTimer -= Time.deltaTime;
                if (mStateTimer <= 0.0f) {
                    // Runes stay in their falling state until the whole drop-in has finished; only
                    // then do they all become Normal together.
                    mState = State.Playing;
                    foreach (Rune lRune in mRunes) {
                        lRune.mRuneData.mState = Rune.State.Normal;
                    }

                    // Announces that the board is ready to play.
                    GameEventManagerIc.EnqueueEvent(
                        "RuneAnimInFinished", ""
                    );
                }
            } else if (mState == State.Playing) {
                if (mIsInitialized == false) {
                    return;
                }

                // Rebuilds mRuneGrid from the board first, so cleanup and spawning below both work
                // from this frame's occupancy.
                UpdateRuneGrid(false);

                CleanupDeadRunes();

                if (!GameManagerIc.IsGamePaused()) {
                    this.UpdateShine(Time.deltaTime);
                }

                if (mCounterDisables <= 0) {
                    // SpawnQueuedRunes returns true whenever anything is queued, even if nothing
                    // could be placed, so any waiting special rune pauses falling and spawning.
                    if (SpawnQueuedRunes() == false) {
                        // Even frames let runes fall and odd frames spawn, so new runes are never
                        // created in the same frame that the column below them moves.
                        if ((mUpdateCount % 2) == 0) {
                            AutoRunefall(false);
                        } else {
                            if (mAutoSpawn) {
                                mAutoSpawnTimer -= Time.deltaTime;
                                if (mAutoSpawnTimer <= 0.0f) {
                                    if (AutoRuneSpawn(false) == true) {
                                        HintMatch.HideMatch(0.1f);
                                    }

                                    // After a spawn attempt the next one can happen 0.02 seconds
                                    // later at the earliest.
                                    mAutoSpawnTimer = 0.02f;
                                }
                            }
                        }
                    }
                }
            }
        }

        mRuneCountTimer -= Time.deltaTime;
        if (mRuneCountTimer <= 0.0f) {
            mRuneCountTimer = 0.1f;
        }

        // Column shifting runs outside the state machine, every 0.21 seconds, whenever Init has
        // switched it on for puzzle mode.
        if (this.mAutoShiftColumns) {
            this.mAutoShiftColumnsTimer -= Time.deltaTime;
            if (this.mAutoShiftColumnsTimer <= 0.0f) {
                this.mAutoShiftColumnsTimer = 0.21f;
                AutoShiftColumns();
            }
        }
    }

    private bool TryAssignBoardGrid() {
        // The board grid comes from BoardManager and can be null until the board exists.
        mBoardGrid = BoardManager.GetBoardGrid();
        if (mBoardGrid != null) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Reads the level data: allowed runes, their sprites, spawn counts, modifiers and spawn percentages.
    /// </summary>
    /// <returns>true once the board is available and everything is initialized.</returns>
    private bool Init() {
        // All reading of level data is skipped until the board grid exists, so Init can safely be
        // called again on every frame of Loading.
        if (TryAssignBoardGrid()) {
            LevelData lLevelData = PlayHandler.GetLevelData();
            GameTypes lPlayMode = PlayHandler.GetPlayMode();
            // Swipe modes turn on auto spawning and diagonal falls, puzzle mode turns on column
            // shifting without diagonal falls, and any other mode leaves these flags unchanged.
            if (lPlayMode == default(GameTypes) || lPlayMode == GameTypes.MATCH3_SWIPE2 ||
                lPlayMode == GameTypes.MATCH3_SWIPE_ANY) {
                mAutoSpawn = true;
                mAllowDiagonalRuneFall = true;
            } else if (lPlayMode == GameTypes.MATCH3_PUZZLE) {
                mAutoShiftColumns = true;
                mAllowDiagonalRuneFall = false;
            }

            List<int> lNormalRunes = new List<int>();
            List<int> lSpecialRunes = new List<int>();
            List<int> lMaxCounts = new List<int>();
            // The rune and max-count lists are copied with matching indices, so removing the same
            // index from both keeps each count next to its rune.
            lNormalRunes.AddRange(lLevelData.mAllowedNormalRunes);
            lMaxCounts.AddRange(lLevelData.mAllowedNormalMaxCount);

            // Walking backwards means RemoveAt never moves an element that has not been checked
            // yet; ids that cannot spawn normally are moved to lSpecialRunes in reverse order.
            for (int i = lLevelData.mAllowedNormalRunes.Length - 1; i >= 0; i--) {
                if (!HelpersGame.IsSpawnableNormally(lLevelData.mAllowedNormalRunes[i])) {
                    lSpecialRunes.Add(lNormalRunes[i]);
                    lNormalRunes.RemoveAt(i);
                    lMaxCounts.RemoveAt(i);
                }
            }

            mRunePlacingIx.Clear();
            mAllowedNormalRunes = lNormalRunes.ToArray();
            for (int i = 0; i < mAllowedNormalRunes.Length; i++) {
                // Sprite arrays are indexed by rune id, so the loader must provide an array at
                // each allowed id.
                mSpritesNormalRunes[mAllowedNormalRunes[i]] = mSpriteLoader.mArrays[mAllowedNormalRunes[i]].mSprites;
                mRunesMaxSpawnCount[mAllowedNormalRunes[i]] = lMaxCounts[i];
            }

            mRunePlacingIx.AddRange(mAllowedNormalRunes);

            // Normal and reverse shine.
            for (int i = 0; i < 2; i++) {
                // Loader arrays 21 and 22 are stored as shine keys 0 and 1; CreateRune only ever
                // reads key 0.
                mSpritesRuneShines[i] = mSpriteLoader.mArrays[21 + i].mSprites;
            }

            // Special runes get their own sprite map, and their ids become the keys the match
            // handler checks before queueing one.
            for (int i = 0; i < lSpecialRunes.Count; i++) {
                mSpritesSpecialRunes[lSpecialRunes[i]] = mSpriteLoader.mArrays[lSpecialRunes[i]].mSprites;
                mAllowedSpecialRunes[lSpecialRunes[i]] = 1;
            }

            for (int i = 0; i < lLevelData.mAllowedRuneModifiers.Length; i++) {
                uint lModifier = lLevelData.mAllowedRuneModifiers[i];
                // The sprite index is the base-2 log of the modifier, so each modifier is treated
                // as a single bit: modifier 8 uses "Modifiers" array 3.
                mSpritesRuneModif[lModifier] =
                    ResourceManagerIc.GetSpriteArray((int) Mathf.Log(lModifier, 2f), "Modifiers");
                // Modifiers 1 and 2 become randomly spawnable; modifiers above 2 are only recorded
                // in mAllowedModifiers.
                if (lModifier > 2u) {
                    mAllowedModifiers[lModifier] = 1;
                }

                if (lModifier == 2u || lModifier == 1u) {
                    mAllowedSpawnableModifiers.Add(lModifier);
                }
            }

            // These level values replace the field defaults of 5 percent and 10 runes.
            mSpawnModifierPercent = lLevelData.mPercentChanceOfSpawningModifedRunes;
            mSpawnModifierMax = lLevelData.mMaxModifiedRunesInPlay;

            // Builds a 100-slot table where each slot holds a rune id or -1; a random slot index
            // then works as a percentage roll.
            for (int i = 0; i < 100; i++) {
                mRuneToSpawnOnPercentage.Add(-1);
            }

            // The table is filled from its last slot downward and from the last rune to the first.
            // Rounded percentages that add up to more than 100 stop at the first slot.
            int lFillIx = mRuneToSpawnOnPercentage.Count - 1;
            // Example: percentages [30, -1, 20.4] for runes A, B and C put C in slots 99 to 80,
            // add B to the no-percentage list, put A in slots 79 to 50, and leave slots 0 to 49 at
            // -1.
            for (int i = lLevelData.mAllowedNormalRunePercentages.Length - 1; i >= 0; i--) {
                if (HelpersGame.IsSpawnableNormally(lLevelData.mAllowedNormalRunes[i])) {
                    float lPercent = lLevelData.mAllowedNormalRunePercentages[i];
                    if (lPercent < 0f) {
                        mRunesWithoutPercentage.Add(lLevelData.mAllowedNormalRunes[i]);
                    } else {
                        // Adding 0.5 before truncating rounds to the nearest whole slot, so 12.5
                        // fills 13 slots and 12.4 fills 12.
                        int lCount = (int) (lPercent + 0.5f);
                        for (int j = 0; j < lCount && lFillIx >= 0; j++) {
                            mRuneToSpawnOnPercentage[lFillIx] = lLevelData.mAllowedNormalRunes[i];
                            lFillIx--;
                        }
                    }
                }
            }

            // The grid is emptied again so that PlaceRunesAll starts from a blank mirror of the
            // board.
            int lRows = mRuneGrid.GetLength(0);
            int lCols = mRuneGrid.GetLength(1);
            for (int i = 0; i < lRows; i++) {
                for (int j = 0; j < lCols; j++) {
                    mRuneGrid[i, j] = null;
                }
            }

            mRunes.Clear();
            // Also unblocks the Playing branch of Update, which returns early while this is false.
            mIsInitialized = true;
        }

        return mIsInitialized;
    }

    /// <summary>
    /// Places a rune on every square that can hold one, ready to fall in from above.
    /// </summary>
    void PlaceRunes() {
        // Place static runes.
        int lSizeY = 14;
        // Each square that can hold runes is recorded as a spawner if it has flag 2 or 4, then
        // receives a rune 768 units above its target in the Falling state.
        int lSizeX = 19;
        for (int lI = 0; lI < lSizeY; lI++) {
            for (int lJ = 0; lJ < lSizeX; lJ++) {
                Square lCurSquare = mBoardGrid[lI, lJ];
                if (HelpersGame.SquareTypeCanHaveRunes(lCurSquare.mType) == true) {
                    if (lCurSquare.IsFlagSet(2) ||
                        lCurSquare.IsFlagSet(4)) {
                        SquareInfo lSqSpawner;
                        lSqSpawner.mX = lJ;
                        lSqSpawner.mY = lI;
                        lSqSpawner.mSquare = lCurSquare;
                        mSqSpawners.Add(lSqSpawner);
                    }

                    // PickRuneIDInit rebuilds mRunePlacingIx with excluded ids removed, so the
                    // returned index must be read from that list right away.
                    int lRuneIDIx = PickRuneIDInit(lI, lJ);
                    int lRuneId = mRunePlacingIx[lRuneIDIx];
                    Rune script = CreateRune(lRuneId, 0);

                    GameObject go = script.gameObject;
                    script.mRuneData.mPosTarget = mBoardGrid[lI, lJ].gameObject.transform.localPosition;
                    script.mRuneData.mPosStarting =
                        mBoardGrid[lI, lJ].gameObject.transform.localPosition + new Vector3(0.0f, 32.0f * 24.0f, 0.0f);
                    script.mRuneData.mState = Rune.State.Falling;
                    go.transform.localPosition = script.mRuneData.mPosStarting;
                    mRuneGrid[lI, lJ] = script;
                    mRunes.Add(script);
                    PlaceRuneAt(lI, lJ, script, false, 0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Fills the board before play with immediately placed runes, leaving a settled board with
    /// every rune hidden.
    /// </summary>
    void PlaceRunesAll() {
        // Counts idle rounds in steps of 0.01; the loop ends after about 100 rounds in a row with
        // no spawn and no auto match.
        float lTimeCounter = 0;
        float lTimeCounterSteps = 0.01f;

        // First place the "automatic" runes that are specified for that purpose
        for (int lI = 0; lI < 14; lI++) {
            for (int lJ = 0; lJ < 19; lJ++) {
                Square lCurSquare = mBoardGrid[lI, lJ];
                // Spawner squares are collected before the fill loop; mSqSpawners is not cleared
                // here, so ReInitialize must have replaced it first.
                if (lCurSquare.IsFlagSet(2) || lCurSquare.IsFlagSet(4)) {
                    SquareInfo lSqSpawner;
                    lSqSpawner.mX = lJ;
                    lSqSpawner.mY = lI;
                    lSqSpawner.mSquare = lCurSquare;
                    mSqSpawners.Add(lSqSpawner);
                }
            }
        }

        // Update the arrow flags, and set up the spawning spots.
        BoardManager.UpdateSquareFlagsDo();
        // The square flags and fill data must be up to date before AutoRuneSpawn tests
        // CanBeFilledFromTop.
        BoardManager.UpdateSquareFillDo();

        // Then place all the physical ones...
        while (lTimeCounter < 1.0f) {
            // Each round despawns finished runes, refreshes the grid, spawns, lets runes drop
            // straight into place, then resolves matches the new runes made.
            CleanupDeadRunes();
            UpdateRuneGrid(true);
            // A spawn restarts the idle count, because newly placed runes may fall or match in
            // later rounds.
            if (AutoRuneSpawn(true) == true) {
                lTimeCounter = 0.0f;
            }

            lTimeCounter += lTimeCounterSteps;
            UpdateRuneGrid(true);
            AutoRunefall(true);
            UpdateRuneGrid(true);
            // Any automatic match also restarts the count, since the cleared squares will need
            // refilling.
            if (RuneSwapAndMatch.AutoMatchOnSpawn() == true) {
                lTimeCounter = 0.0f;
            }

            // Lets BoardManager clear squares after this round's matches so the next round can
            // refill them.
            BoardManager.CleanUpSquaresDo(false);
        }

        // Ok, switch off visibility of all Rune Objects. Ready for normal gameplay 
        foreach (Rune lRune in mRunes) {
            // Cancels any tween still running from placement and hides the rune, so
            // WaitingForBoardAnim starts every rune from alpha zero.
            LeanTween.cancel(lRune.gameObject);
            lRune.SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// Picks an index into the allowed runes, avoiding a third rune of the same id in a row or column.
    /// </summary>
    /// <param name="pI"></param>
    /// <param name="pJ"></param>
    /// <returns></returns>
    int PickRuneIDInit(int pI, int pJ) {
        // Starts from every allowed normal id each time; the checks below remove at most one copy
        // of each blocked id.
        mRunePlacingIx.Clear();
        mRunePlacingIx.AddRange(mAllowedNormalRunes);

        // The top-left 2 by 2 corner cannot complete a line of three with runes above or to its
        // left, so any id is allowed there.
        if (pI < 2 && pJ < 2) {
            return Random.Range(0, mRunePlacingIx.Count);
        }

        // Reduce duplicates
        if (pI >= 2) {
            // Example: if the two runes above both have id 3, one entry of 3 is removed so this
            // square cannot make a vertical line of three.
            if (mRuneGrid[pI - 1, pJ] != null && mRuneGrid[pI - 2, pJ] != null) {
                if (mRuneGrid[pI - 1, pJ].mRuneData.mRuneID == mRuneGrid[pI - 2, pJ].mRuneData.mRuneID) {
                    int lRuneIds = mRuneGrid[pI - 1, pJ].mRuneData.mRuneID;
                    for (int i = 0; i < mRunePlacingIx.Count; i++) {
                        if (mRunePlacingIx[i] == lRuneIds) {
                            mRunePlacingIx.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        // The same check for the two runes to the left stops a horizontal line of three.
        if (pJ >= 2) {
            if (mRuneGrid[pI, pJ - 1] != null && mRuneGrid[pI, pJ - 2] != null) {
                if (mRuneGrid[pI, pJ - 1].mRuneData.mRuneID == mRuneGrid[pI, pJ - 2].mRuneData.mRuneID) {
                    int lRuneIds = mRuneGrid[pI, pJ - 1].mRuneData.mRuneID;
                    for (int i = 0; i < mRunePlacingIx.Count; i++) {
                        if (mRunePlacingIx[i] == lRuneIds) {
                            mRunePlacingIx.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        // If every id was removed the list is empty, and Random.Range(0, 0) returns index 0
        // anyway.
        return Random.Range(0, mRunePlacingIx.Count);
    }

    private Rune CreateRune(int pID, uint pModifier) {
        // Runes come from the LeanPool and are parented under this spawner; CleanupDeadRunes gives
        // them back to the pool.
        GameObject go = LeanPool.Spawn(RunePrefab, Vector3.zero, Quaternion.identity, gameObject.transform);

        Rune lRune = go.GetComponent<Rune>();
        // Reset clears state left over from a pooled rune's previous use before new data is
        // assigned.
        lRune.Reset();

        Sprite[] lRuneSprites = null;
        // The sprite set comes from the normal or special map depending on the id, so the id must
        // be in that map or the lookup throws.
        if (HelpersGame.IsSpawnableNormally(pID)) {
            lRuneSprites = mSpritesNormalRunes[pID];
        } else {
            lRuneSprites = mSpritesSpecialRunes[pID];
        }

        Sprite[] lRuneShinesNormal = null;
        if (mSpritesRuneShines.ContainsKey(0)) {
            lRuneShinesNormal = mSpritesRuneShines[0];
        }

        Sprite[] lRuneModifs = null;
        // A modifier of 0 means a plain rune with no modifier sprites; a modifier with no loaded
        // sprites also gets none.
        if (pModifier > 0 && mSpritesRuneModif.ContainsKey(pModifier)) {
            lRuneModifs = mSpritesRuneModif[pModifier];
        }

        lRune.mRuneData.mRuneID = pID;
        lRune.SetModifiers(pModifier);
        lRune.SetSprites(lRuneSprites, lRuneShinesNormal, lRuneModifs);
        return lRune;
    }


    /// <summary>
    /// Any outside script wishing to verify where the runes are call "getRuneGrid"
    /// this uses the variable that is only updated when this method is called.
    /// </summary>
    void UpdateRuneGrid(bool pPreGame) {
        // Every cell is cleared and filled again from the board squares, so mRuneGrid only shows
        // runes on squares in the occupied state.
        Square[,] lBg = BoardManager.GetBoardGrid();
        int lLength0 = mRuneGrid.GetLength(0);
        int lLength1 = mRuneGrid.GetLength(1);
        for (int lI = 0; lI < lLength0; lI++) {
            for (var lJ = 0; lJ < lLength1; lJ++) {
                mRuneGrid[lI, lJ] = null;
                var lSq = lBg[lI, lJ];
                if (lSq.mState == SquareState.SQUARE_OCCUPIED) {
                    mRuneGrid[lI, lJ] = lSq.mRune;
                    // On squares with flag 1, an idle rune with id 6 is removed.
                    if ((lSq.mFlags & 1u) == 1u) {
                        Rune lLockedRune = lSq.mRune;
                        if (lLockedRune.mRuneData.mState == Rune.State.Normal && lLockedRune.mRuneData.mRuneID == 6) {
                            if (pPreGame == false) // Do not create effect on pre-game, as board has not even been animated in yet. Just disappear silently.
                            {
                                // The effect property is only set during play; before the board
                                // animates in, the rune just disappears without the effect.
                                lLockedRune.SetProps(2u);
                            }

                            lLockedRune.Disappear(0.3f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recounts modified runes and runes per id from mRunes, so GetNextRuneID can check spawn caps
    /// against current numbers.
    /// </summary>
    void UpdateRuneStats() {
        // Update random modifier counters.
        mCounterModified = 0;

        // Update normal rune counters
        mRunesCurSpawnCount.Clear();
        // Every allowed normal id starts at zero so later lookups always find a key, even for ids
        // with no runes in play.
        foreach (int lRune in mAllowedNormalRunes) {
            mRunesCurSpawnCount[lRune] = 0;
        }

        foreach (Rune lRune in mRunes) {
            // A rune with modifier flag 2 or flag 1 is counted once, even if it has both.
            if ((lRune.mRuneData.mFlags & 2u) == 2u) {
                mCounterModified++;
            } else if ((lRune.mRuneData.mFlags & 1u) == 1u) {
                mCounterModified++;
            }

            // Ids that are not normal, such as special runes, are added the first time they are
            // seen.
            if (mRunesCurSpawnCount.ContainsKey(lRune.mRuneData.mRuneID)) {
                mRunesCurSpawnCount[lRune.mRuneData.mRuneID] = mRunesCurSpawnCount[lRune.mRuneData.mRuneID] + 1;
            } else {
                mRunesCurSpawnCount[lRune.mRuneData.mRuneID] = 1;
            }
        }
    }

    /// <summary>
    /// Used for immediate pre-game falls: drops each idle rune straight down, or with diagonals
    /// allowed, down-left and then down-right.
    /// </summary>
    void AutoRunefallSimple(bool pFallImmediate) {
        Square[,] lBgSquares = BoardManager.GetBoardGrid();
        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        // The scan starts one row above the bottom and moves up, so runes lower down move first
        // and free space for those above.
        for (int lI = lRows - 2; lI >= 0; lI--) {
            for (int lJ = 0; lJ < lCols; lJ++) {
                Rune lRune = mRuneGrid[lI, lJ];

                // Only check occupied squares, and squares with runes on in STATIC state...
                if (lRune != null && lRune.mRuneData.mState == Rune.State.Normal &&
                    lBgSquares[lI, lJ].mState == SquareState.SQUARE_OCCUPIED
                    && lBgSquares[lI, lJ].mType != SquareType.STICKY && lBgSquares[lI, lJ].mType != SquareType.STICKY_TWICE
                   ) {
                    // Check if the field below is blank...
                    int lNewRunePosI = lI + 1;
                    int lNewRunePosJ = lJ;
                    // The straight fall is always tried first; diagonals are only considered when
                    // nothing below can be filled.
                    bool lSucceeded = RuneFallTo(lRune, lI, lJ, lNewRunePosI, lNewRunePosJ, lBgSquares, pFallImmediate);

                    if (lSucceeded == false && this.mAllowDiagonalRuneFall == true) {
                        if (lJ >= 1) {
                            lNewRunePosJ = lJ - 1;
                            // A diagonal target is only used when it cannot be filled from the
                            // top, so diagonals fill squares that vertical falls cannot reach.
                            if (lBgSquares[lNewRunePosI, lNewRunePosJ].CanBeFilledFromTop() == false) {
                                if (RuneFallTo(lRune, lI, lJ, lNewRunePosI, lNewRunePosJ, lBgSquares, pFallImmediate)) {
                                    // Skips the right-hand attempt once the rune has already moved
                                    // down-left.
                                    continue;
                                }
                            }
                        }

                        if (lJ < lCols - 1) {
                            lNewRunePosJ = lJ + 1;
                            if (lBgSquares[lNewRunePosI, lNewRunePosJ].CanBeFilledFromTop() == false) {
                                RuneFallTo(lRune, lI, lJ, lNewRunePosI, lNewRunePosJ, lBgSquares, pFallImmediate);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// independant fall but keep/enforce original column order.
    /// </summary>
    /// <param name="pFallImmediate"></param>
    void AutoRunefall(bool pFallImmediate) {
        // Pre-game falls use the simple straight or diagonal drop; animated play falls use the
        // path-following fall in RuneFallSmooth.
        if (pFallImmediate == true) {
            AutoRunefallSimple(pFallImmediate);
            return;
        }

        Square[,] lBgSquares = BoardManager.GetBoardGrid();
        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        // Same bottom-up scan and eligibility rules as AutoRunefallSimple: idle runes on occupied,
        // non-sticky squares above the last row.
        for (int lI = lRows - 2; lI >= 0; lI--) {
            for (int lJ = 0; lJ < lCols; lJ++) {
                Rune lRune = mRuneGrid[lI, lJ];
                Square lSquare = lBgSquares[lI, lJ];
                // Only check occupied squares, and squares with runes on in STATIC state...
                if (lRune != null && lRune.mRuneData.mState == Rune.State.Normal &&
                    lSquare.mState == SquareState.SQUARE_OCCUPIED
                    && lSquare.mType != SquareType.STICKY && lSquare.mType != SquareType.STICKY_TWICE
                   ) {
                    // Check if the field below is blank...
                    int lNewRunePosI = lI + 1;
                    int lNewRunePosJ = lJ;
                    RuneFallSmooth(lRune, lI, lJ, lNewRunePosI, lNewRunePosJ, lBgSquares, pFallImmediate);
                }
            }
        }
    }

    /// <summary>
    /// Finds the lowest square a rune can reach, letting it slide sideways where a column is
    /// blocked from above, then moves it there at once or along a timed path.
    /// </summary>
    void RuneFallSmooth(Rune pRune, int pI, int pJ, int pNewI, int pNewJ, Square[,] pBoardGrid, bool pImmediate) {
        int lBoardCols = mRuneGrid.GetLength(1);
        int lBoardRows = mRuneGrid.GetLength(0);
        // The scratch lists are cleared at the start of every call and hold the squares to test,
        // the squares on the path and their positions.
        mSquaresToTest.Clear();
        mSquaresToTest.Add(new Vector2(pNewI, pNewJ));
        mSquaresIx.Clear();
        mSqPositions.Clear();
        while (mSquaresToTest.Count > 0) {
            Vector2 lCurTest = mSquaresToTest[0];
            mSquaresToTest.RemoveAt(0);
            int lRow = (int) lCurTest.x;
            int lCol = (int) lCurTest.y; // columns saved for diagonal falls....
            int lBlankSqCount = 0;
            int lNonBlankStreak = 0;
            // Walks down this column while squares can be filled, adding each one to the path; a
            // square with flag 128 ends the walk after being added.
            while (pBoardGrid[lRow + lBlankSqCount, lCol].CanBeFilled()) {
                mSquaresIx.Add(new Vector2(lRow + lBlankSqCount, lCol));
                Square curSquare = pBoardGrid[lRow + lBlankSqCount, lCol];
                mSqPositions.Add(curSquare.gameObject.transform.localPosition);
                lNonBlankStreak = lBlankSqCount;
                lBlankSqCount++;
                if (pBoardGrid[lRow + lNonBlankStreak, lCol].IsFlagSet(128) == true) {
                    break;
                }
            }

            // If the last square reached is sticky the whole search stops, so no further sideways
            // step is taken from there.
            Square lNonBlankSquare = pBoardGrid[lRow + lNonBlankStreak, lCol];
            if (lNonBlankSquare.mType == SquareType.STICKY || lNonBlankSquare.mType == SquareType.STICKY_TWICE) {
                break;
            }

            int lFallSqI = lRow;
            if (mSquaresIx.Count > 0) {
                // lFallSqI is the first square below the filled run, where a sideways step is
                // looked for; with nothing collected it stays at the starting row.
                lFallSqI = lRow + lNonBlankStreak + 1;
            }

            // With 14 rows, sideways steps are only looked for when lFallSqI is 11 or less.
            if (lFallSqI >= lBoardRows - 2) {
                continue;
            }

            bool lDidDiagTest = false;
            // The left side is checked when the column is 3 or more; the square must be fillable
            // but not from the top, and the square above it must not be occupied.
            if (lCol - 1 > 1) {
                int lColAddMinus = lCol - 1;
                Square lTestSq = pBoardGrid[lFallSqI, lColAddMinus];
                if (pBoardGrid[lFallSqI - 1, lColAddMinus].mState != SquareState.SQUARE_OCCUPIED &&
                    lTestSq.CanBeFilled() && lTestSq.CanBeFilledFromTop() == false) {
                    mSquaresToTest.Add(new Vector2(lFallSqI, lColAddMinus));
                    lDidDiagTest = true;
                }
            }

            // The right side is tried only if the left one was not used and the column is 15 or
            // less on a 19-column board.
            if (lDidDiagTest == false && lCol + 1 < lBoardCols - 2) {
                int lColAddPlus = lCol + 1;
                Square lTestSq = pBoardGrid[lFallSqI, lColAddPlus];
                if (pBoardGrid[lFallSqI - 1, lColAddPlus].mState != SquareState.SQUARE_OCCUPIED &&
                    lTestSq.CanBeFilled() && lTestSq.CanBeFilledFromTop() == false) {
                    mSquaresToTest.Add(new Vector2(lFallSqI, lColAddPlus));
                    lDidDiagTest = true;
                }
            }
        }

        // An empty path means the rune cannot move, so it stays where it is.
        if (mSquaresIx.Count <= 0) {
            return;
        }

        // The destination is the last square added, which may be in a different column than the
        // starting square.
        int lPosI = (int) mSquaresIx[mSquaresIx.Count - 1].x;
        int lPosJ = (int) mSquaresIx[mSquaresIx.Count - 1].y;
        Square lSqTarget = pBoardGrid[lPosI, lPosJ];

        if (pImmediate == true) {
            pRune.mRuneData.mPosTarget = lSqTarget.transform.position;
            pRune.SetPos(lSqTarget.transform.position);
            pRune.mRuneData.mState = Rune.State.Normal;
            pRune.mRuneData.mTimer = 0f;

            PlaceRuneAt(lPosI, lPosJ, pRune, true, 0.0f);
            BoardManager.RemoveRuneAt(pI, pJ, true, 0f);
        } else {
            Vector2 lSize = BoardManager.GetSquareSize();
            // Gravity is chosen so one square takes exactly RuneFallTimer; n squares then take
            // RuneFallTimer × √n, for example 0.15 × √4 = 0.3 seconds.
            float lGravity = lSize.y * 2 / (RuneFallTimer * RuneFallTimer);

            float lDeltaDistance = (mSquaresIx.Count) * lSize.y;
            float lAnimTimeFull = (float) System.Math.Sqrt(2 * System.Math.Abs(lDeltaDistance) / lGravity);

            // Okay, subdivide the path, so runes make physical corners with left and right rows...
            List<Vector3> lPath = new List<Vector3>();
            List<float> lTimes = new List<float>();

            // detect column changes along the path...
            int lCurCol = pJ;
            // Direction codes: 0 means the same column as before, 1 means one column left and 2
            // means one column right; the first square sets the starting direction.
            int lCurDelta = -1;
            float lCurTime = 0;
            for (int lI = 0; lI < mSquaresIx.Count; lI++) {
                // lI goes 0 .. count
                int lSqJ = (int) mSquaresIx[lI].y;

                int lDelta = -1;
                if (lSqJ == lCurCol) {
                    lDelta = 0;
                } else if (lSqJ == lCurCol - 1) {
                    lDelta = 1;
                } else if (lSqJ == lCurCol + 1) {
                    lDelta = 2;
                }

                // Set the initial detection value
                if (lCurDelta == -1) {
                    lCurDelta = lDelta;
                }

                // If direction changes, add the path node, and start over...
                if (lCurDelta != lDelta) {
                    // A node is placed at the last square before the turn, and the square that
                    // turned starts the count of the next segment.
                    lPath.Add(mSqPositions[lI - 1]);
                    // Each segment's time is its share of the full time. For path (5,4), (6,4),
                    // (7,3), (8,3) with 0.3 s total, the segments take 0.15, 0.075 and 0.075
                    // seconds.
                    lTimes.Add(lCurTime * lAnimTimeFull / mSquaresIx.Count);
                    lCurTime = 1f;
                    lCurDelta = lDelta;
                } else {
                    lCurTime++;
                }

                lCurCol = lSqJ;
            }

            // Push the final node and time
            if (lCurTime <= 0.01f) {
                lCurTime = 1.0f;
            }

            // The final node is always the destination square, timed by the squares counted since
            // the last turn.
            lPath.Add(mSqPositions[mSquaresIx.Count - 1]);
            lTimes.Add(lCurTime * lAnimTimeFull / mSquaresIx.Count);

            pRune.MoveOnPathWithTime(lPath.ToArray(), lTimes.ToArray(), 0.0f);

            // The rune stays busy for the whole path plus 0.001 seconds so that the fall scans
            // skip it until it has arrived.
            pRune.mRuneData.mState = Rune.State.AnimatingMove;
            pRune.mRuneData.mTimer = lAnimTimeFull + 0.001f;
            pRune.mRuneData.mPosTarget = lSqTarget.gameObject.transform.localPosition;
            PlaceRuneAt(lPosI, lPosJ, pRune, true, lAnimTimeFull);
            // The rune is placed on its target right away and removed from its old square after
            // 0.05 seconds.
            BoardManager.RemoveRuneAt(pI, pJ, true, 0.05f);
        }
    }

    /// <summary>
    /// Despawns runes in the CanRemove state: grid references are cleared first, then the runes are
    /// returned to the pool and removed from mRunes.
    /// </summary>
    void CleanupDeadRunes() {
        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        for (int lI = 0; lI < lRows; lI++) {
            for (int lJ = 0; lJ < lCols; lJ++) {
                Rune lRune = mRuneGrid[lI, lJ];

                if (lRune != null && lRune.mRuneData.mState == Rune.State.CanRemove) {
                    mRuneGrid[lI, lJ] = null;
                }
            }
        }

        // A backward loop keeps RemoveAt from skipping the element after each one removed.
        for (int lI = mRunes.Count - 1; lI >= 0; lI--) {
            if (mRunes[lI].mRuneData.mState == Rune.State.CanRemove) {
                LeanPool.Despawn(mRunes[lI].gameObject, 0.0f);
                mRunes.RemoveAt(lI);
            }
        }
    }

    /// <summary>
    /// Lets the rune fall down the column as far as the squares below can be filled.
    /// Updates the target square with the rune and removes it from the old one.
    /// </summary>
    /// <param name="pRune">the current rune to operate on</param>
    /// <param name="pI">row of the old position</param>
    /// <param name="pJ">column of the old position</param>
    /// <param name="pNewI">row of the position to fall to</param>
    /// <param name="pNewJ">column of the position to fall to</param>
    /// <param name="pBoardGrid">current boardgrid to be operated on</param>
    /// <returns>true if the rune fell, false if it could not fall</returns>
    bool RuneFallTo(Rune pRune, int pI, int pJ, int pNewI, int pNewJ, Square[,] pBoardGrid, bool pFallImmediate) {
        // Walks down from pNewI in column pNewJ while squares can be filled; the lowest such
        // square, or the first with flag 128, is the target.
        int lBlankSqCount = 0;
        int lMaxBlankCount = 0;
        bool lFall = false;
        Vector3 lTargetPosition;
        // There is no row limit in this loop, so each column must end in a square that cannot be
        // filled.
        while (pBoardGrid[pNewI + lBlankSqCount, pNewJ].CanBeFilled()) {
            lFall = true;
            lMaxBlankCount = lBlankSqCount;

            lBlankSqCount++;
            if (pBoardGrid[pNewI + lMaxBlankCount, pNewJ].IsFlagSet(128) == true) {
                break;
            }
        }

        // Returns false when the square directly below cannot be filled, so the caller can try a
        // diagonal instead.
        if (lFall == false) {
            return false;
        }

        lTargetPosition = pBoardGrid[pNewI + lMaxBlankCount, pNewJ].gameObject.transform.localPosition;
        if (pFallImmediate == true) {
            pRune.mRuneData.mPosTarget = lTargetPosition;
            pRune.SetPos(lTargetPosition);
            pRune.mRuneData.mState = Rune.State.Normal;
            pRune.mRuneData.mTimer = 0f;

            PlaceRuneAt(pNewI + lMaxBlankCount, pNewJ, pRune, false, 0.0f);
            BoardManager.RemoveRuneAt(pI, pJ, false, 0f);
        } else {
            // The time grows with the distance and is halved for longer falls, then capped at
            // twice RuneFallTimer: 0 or 1 extra squares take 0.15 s, 2 take 0.225 s, 3 or more
            // take 0.3 s.
            float lTimer = RuneFallTimer * (1 + lMaxBlankCount);
            if (lMaxBlankCount > 0) {
                // To avoid instant GFX/AI jump...
                lTimer = lTimer / 2;
            }

            if (lTimer > RuneFallTimer * 2) {
                lTimer = RuneFallTimer * 2;
            }

            pRune.Move(lTargetPosition, lTimer, 0.0f);

            pRune.mRuneData.mState = Rune.State.Falling;
            pRune.mRuneData.mTimer = lTimer + 0.001f;
            pRune.mRuneData.mPosTarget = lTargetPosition;
            // The target square is claimed now, with the fall time passed on, and the old square
            // is emptied after 0.05 seconds.
            PlaceRuneAt(pNewI + lMaxBlankCount, pNewJ, pRune, true, lTimer);
            BoardManager.RemoveRuneAt(pI, pJ, true, 0.05f);
        }

        return true;
    }

    /// <summary>
    /// True when the square cannot be filled from the top, the reverse of CanBeFilledFromTop.
    /// </summary>
    bool IsDirectRuneFallBlocked(int pI, int pJ, Square[,] pBoardGrid) {
        return !(pBoardGrid[pI, pJ].CanBeFilledFromTop());
    }

    /// <summary>
    /// Picks the next rune id to spawn, respecting the maximum spawn counts, and an optional modifier.
    /// </summary>
    /// <param name="pSpawnSpecial"></param>
    /// <param name="pCanSpawnHoly"></param>
    /// <returns></returns>
    KeyValuePair<int, uint> GetNextRuneID(bool pSpawnSpecial, bool pCanSpawnHoly) {
        // Keeps drawing until it gets an id under its spawn cap; a max count of zero means the id
        // has no cap.
        bool lCanSpawn = true;
        int lRuneId = -1;
        int lIx = 0;
        do {
            lCanSpawn = true;
            if (pSpawnSpecial == true) {
                if (pCanSpawnHoly == true) {
                    // With pCanSpawnHoly set, id 6 is returned at once, without a modifier, if it
                    // has a positive cap, is below that cap and is present in the percentage
                    // table.
                    lRuneId = 6;
                    // The lookups here throw if id 6 has no entry in the count maps.
                    if (mRunesMaxSpawnCount[lRuneId] > 0 && mRunesCurSpawnCount[lRuneId] < mRunesMaxSpawnCount[lRuneId]) {
                        for (int i = mRuneToSpawnOnPercentage.Count - 1; i >= 0; i--) {
                            if (mRuneToSpawnOnPercentage[i] == lRuneId) {
                                return new KeyValuePair<int, uint>(lRuneId, 0);
                            }
                        }
                    }

                    // After a failed id 6 attempt, later loop rounds skip it and only draw
                    // normally.
                    pCanSpawnHoly = false;

                    lRuneId = -1;
                }


                // The slot index is kept in lIx because the modifier check below looks at the same
                // slot.
                lIx = Random.Range(0, 100);
                lRuneId = mRuneToSpawnOnPercentage[lIx];

                if (lRuneId < 0) {
                    // An empty slot (-1) means the rune is chosen evenly from the runes without a
                    // percentage.
                    lRuneId = mRunesWithoutPercentage[Random.Range(0, mRunesWithoutPercentage.Count)];
                } else if (pCanSpawnHoly == false) {
                    lRuneId = mRunesWithoutPercentage[Random.Range(0, mRunesWithoutPercentage.Count)];
                }
            } else {
                // Pre-game spawns only draw from runes without a percentage and never get a
                // modifier.
                lRuneId = mRunesWithoutPercentage[Random.Range(0, mRunesWithoutPercentage.Count)];
            }

            if (!mRunesMaxSpawnCount.ContainsKey(lRuneId)) {
                // Missing keys are logged here; the lookups just below then throw for the same id.
                GenLog.LogError("GetNextRuneID(): RuneID {0} not found in mRunesMaxSpawnCount!", lRuneId);
            }

            if (!mRunesCurSpawnCount.ContainsKey(lRuneId)) {
                GenLog.LogError("GetNextRuneID(): RuneID {0} not found in mRunesCurSpawnCount!", lRuneId);
            }

            if (mRunesMaxSpawnCount[lRuneId] > 0 && mRunesCurSpawnCount[lRuneId] >=
                mRunesMaxSpawnCount[lRuneId]) {
                lCanSpawn = false;
            }
        } while (lCanSpawn == false);

        uint lModifier = 0;

        if (pSpawnSpecial == true) // this is only about specially spawned runes
        {
            // Only rolls into empty percentage slots may carry a modifier.
            if (mRuneToSpawnOnPercentage[lIx] < 0) // test only OK regular runes
            {
                // Random.Range(1, 100) ≥ 100 − percent; with the default 5 that is a roll of 95 or
                // more, about five chances in a hundred, and only while fewer than
                // mSpawnModifierMax modified runes are in play.
                if (mCounterModified < mSpawnModifierMax && mAllowedSpawnableModifiers.Count > 0 &&
                    Random.Range(1.0f, 100.0f) >= (100.0f - mSpawnModifierPercent)) {
                    lModifier = mAllowedSpawnableModifiers[Random.Range(0, mAllowedSpawnableModifiers.Count)];
                }
            }
        }

        return new KeyValuePair<int, uint>(lRuneId, lModifier);
    }

    /// <summary>
    /// Spawns new runes above every empty spawning square and lets them fall in.
    /// </summary>
    /// <returns>true if at least one spawning square was filled</returns>
    bool AutoRuneSpawn(bool pImmediate) {
        // reset the holder array.
        mRunePlacingIx.Clear();
        // Resets the shared working list to the allowed normal ids for any later reader such as
        // ReplaceRandomStoneWithRandomModifier.
        mRunePlacingIx.AddRange(mAllowedNormalRunes);

        Square[,] lBoardGrid = BoardManager.GetBoardGrid();
        // Per-id counts are refreshed first, and each spawn below increments them, so caps also
        // apply to runes created in this same pass.
        UpdateRuneStats(); // use this to prevent too many of specific rune type to spawn...

        bool lSpawnedRune = false;

        foreach (SquareInfo lInfoSqSpawn in mSqSpawners) {
            Square lCurSquare = lInfoSqSpawn.mSquare;
            // A spawner square that cannot be filled from the top is skipped until that changes.
            if (lCurSquare.CanBeFilledFromTop() == false) {
                continue;
            }

            // Only a spawner in the default state or outgoing triggers a refill; the return value
            // becomes true even if no rune is actually created.
            if (lCurSquare.mState == default(SquareState) || lCurSquare.mState == SquareState.SQUARE_OUTGOING) {
                lSpawnedRune = true;
                int lEmptyBelow = 0;
                while (true) {
                    // Counts the empty squares under the spawner that can be filled from the top,
                    // so the whole column gap is filled at once.
                    var lNextSq = lBoardGrid[lInfoSqSpawn.mY + 1 + lEmptyBelow, lInfoSqSpawn.mX];
                    if (lNextSq.CanBeFilledFromTop() == false || (lNextSq.mState != default(SquareState) &&
                                                                  lNextSq.mState != SquareState.SQUARE_OUTGOING)) {
                        break;
                    }

                    lEmptyBelow++;
                }

                Vector2 lSize = BoardManager.GetSquareSize();
                float lGravity = lSize.y * 2 / (RuneFallTimer * RuneFallTimer);
                // The offset runs from a point 32 units above the spawner down to the lowest empty
                // square; every new rune starts that far above its own target, so the stack falls
                // together.
                Vector3 lSpawningOffset = lBoardGrid[lInfoSqSpawn.mY + lEmptyBelow, lInfoSqSpawn.mX]
                                             .gameObject.transform.localPosition -
                                         (lCurSquare.gameObject.transform.localPosition +
                                          new Vector3(0.0f, 32.0f, 0.0f));
                // Try to pseudo-physcis
                float lAnimTimeFull = (float) System.Math.Sqrt(2 * System.Math.Abs(lSpawningOffset.y) / lGravity);
                // The fade-in lasts RuneSpawningFallTimer / 3, which is 0.06 seconds at the
                // default.
                float lAnimTimeForClick = RuneSpawningFallTimer / 3;
                // Fades are delayed so each rune becomes visible just before reaching the board;
                // very short delays are set to zero.
                float lDelayTime = lAnimTimeFull - lAnimTimeForClick;

                if (lDelayTime <= 0.001f) {
                    lDelayTime = 0.0f;
                }

                bool lIsSquareRuneProducing = (lInfoSqSpawn.mSquare.IsFlagSet(4) == true);
                // Runes are created from the lowest square up to the spawner square itself, so
                // lEmptyBelow + 1 runes are made for each spawner.
                for (int i = lEmptyBelow; i >= 0; i--) {
                    // Play spawns take the special path, with percentages and modifiers; only
                    // spawners with flag 4 may get id 6.
                    KeyValuePair<int, uint> lIdPairSpawn = GetNextRuneID(!pImmediate /*pSpawnSpecial*/,
                        lIsSquareRuneProducing /*pCanSpawnHoly*/);
                    if (!mRunesCurSpawnCount.ContainsKey(lIdPairSpawn.Key)) {
                        mRunesCurSpawnCount[lIdPairSpawn.Key] = 0;
                    }

                    mRunesCurSpawnCount[lIdPairSpawn.Key] = mRunesCurSpawnCount[lIdPairSpawn.Key] + 1;

                    Rune lRune = CreateRune(lIdPairSpawn.Key, lIdPairSpawn.Value);

                    GameObject go = lRune.gameObject;

                    Vector3 lTargetPosition = lBoardGrid[lInfoSqSpawn.mY + i, lInfoSqSpawn.mX].gameObject
                        .transform.localPosition;
                    lRune.mRuneData.mPosTarget = lTargetPosition;
                    lRune.mRuneData.mPosStarting = lTargetPosition - lSpawningOffset;
                    if (pImmediate) {
                        // Lets make pImmediate sets the rune to the immediate target position...
                        lRune.mRuneData.mPosStarting = lTargetPosition;
                        lRune.mRuneData.mState = Rune.State.Normal;
                        lRune.mRuneData.mTimer = 0f;
                        lRune.SetPos(lRune.mRuneData.mPosTarget);
                        lRune.Fade(1.0f, 0.1f, 0.0f);
                        PlaceRuneAt(lInfoSqSpawn.mY + i, lInfoSqSpawn.mX, lRune, false, 0.0f);
                    } else {
                        lRune.mRuneData.mState = Rune.State.Falling;
                        lRune.mRuneData.mTimer = lAnimTimeFull + 0.001f;

                        go.transform.localPosition = lRune.mRuneData.mPosStarting;
                        // The lowest rune fades in at once and higher ones later: with lEmptyBelow
                        // = 2 and delay D, the delays are 0, D/2 and D from bottom to top.
                        lRune.Fade(1.0f, lAnimTimeForClick, lDelayTime * (lEmptyBelow - i) / Mathf.Max(lEmptyBelow, 1));
                        lRune.Move(lRune.mRuneData.mPosTarget, lAnimTimeFull, 0f);
                        PlaceRuneAt(lInfoSqSpawn.mY + i, lInfoSqSpawn.mX, lRune, true, lAnimTimeFull);
                    }

                    // Every created rune is tracked in mRuneList mRunes so the stats, shine and
                    // cleanup steps see it.
                    mRunes.Add(lRune);
                }
            }
        }

        return lSpawnedRune;
    }

    /// <summary>
    /// Spawns the queued special runes on their squares once those are empty.
    /// </summary>
    /// <returns>false if nothing was queued</returns>
    private bool SpawnQueuedRunes() {
        // Returns false only when nothing is queued; any queued entry makes it return true, which
        // pauses falling and auto spawning in Playing.
        if (mSpSpecialRunes.Count == 0) {
            return false;
        }

        mRunePlacingIx.Clear();
        mRunePlacingIx.AddRange(mAllowedNormalRunes);

        List<int> lSpawnedIxs = new List<int>();
        for (int i = 0; i < mSpSpecialRunes.Count; i++) {
            SpawningInfoSpecialRune lInfo = mSpSpecialRunes[i];
            // Structs are copied by value, so the changed wait count must be written back into the
            // list.
            if (lInfo.mSpawnOnSquare.mSquare.mState != default(SquareState)) {
                lInfo.mTestCount++;
                mSpSpecialRunes[i] = lInfo;
            } else {
                // A queued rune appears directly on its square in the Normal state, fading in over
                // 0.3 seconds with no fall.
                Rune lRune = CreateRune(lInfo.mSpawnRuneID, lInfo.mSpawnModifier);
                lRune.mRuneData.mState = Rune.State.Normal;
                lRune.gameObject.transform.localPosition =
                    lInfo.mSpawnOnSquare.mSquare.gameObject.transform.localPosition;
                lRune.Fade(1.0f, 0.3f, 0.0f);
                mRunes.Add(lRune);
                PlaceRuneAt(lInfo.mSpawnOnSquare.mY, lInfo.mSpawnOnSquare.mX, lRune, false, 0.0f);
                lSpawnedIxs.Add(i);
                // Raises an event carrying the new rune's object so its spawn can be highlighted.
                GameEventManagerIc.EnqueueEvent("ShowRuneSpawningHighlight", new object[] { lRune.gameObject });
            }
        }

        // Removing from the highest index down keeps each remaining stored index valid.
        for (int i = lSpawnedIxs.Count - 1; i >= 0; i--) {
            mSpSpecialRunes.RemoveAt(lSpawnedIxs[i]);
        }

        return true;
    }

    /// <summary>
    /// Puzzle mode: moves groups of rune columns sideways into an empty neighbouring column.
    /// </summary>
    private void AutoShiftColumns() {
        // Shifting only runs while every rune is idle, so it never moves a rune that is still
        // falling or animating.
        foreach (Rune lRune in mRunes) {
            if (lRune.mRuneData.mState != Rune.State.Normal) {
                return;
            }
        }

        Square[,] lBoardGrid = BoardManager.GetBoardGrid();
        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        List<int> lCurGroup = new List<int>();
        List<int[]> lGroups = new List<int[]>();
        int lRow = 0;

        // Collect groups of neighbouring columns holding runes.
        for (int lJ = 0; lJ < lCols; lJ++) {
            // A column joins the current group if any square in it has a non-default state and
            // holds a rune; a column with none of these closes the group.
            for (lRow = 0; lRow < lRows; lRow++) {
                if (lBoardGrid[lRow, lJ].mState != default(SquareState) && mRuneGrid[lRow, lJ] != null) {
                    lCurGroup.Add(lJ);
                    break;
                }
            }

            if (lRow == lRows) {
                if (lCurGroup.Count > 0) {
                    lGroups.Add(lCurGroup.ToArray());
                }

                lCurGroup.Clear();
            }
        }

        if (lGroups.Count > 1) {
            // Groups are sorted by width, narrowest first, so narrower groups are checked for a
            // shift before wider ones.
            lGroups.Sort(Compare);

            for (int lG = 0; lG < lGroups.Count - 1; lG++) {
                int[] lGroup = lGroups[lG];
                int lShift = 0;
                int lStartIx = 0;
                int lStep = 0;
                // The group moves one column toward the first column of the next group in sorted
                // order, right if that group lies further right and left otherwise.
                if (lGroups[lG + 1][0] > lGroup[0]) {
                    lShift++;
                    lStep = -1;
                    lStartIx = lGroup.Length - 1;
                } else {
                    lShift--;
                    lStep = 1;
                }

                // The target is the column next to the group's edge on the shift side, and every
                // square in it must be in the default state.
                int lTargetCol = lGroup[lStartIx] + lShift;
                for (lRow = 0; lRow < lRows; lRow++) {
                    if (lBoardGrid[lRow, lTargetCol].mState != default(SquareState)) {
                        break;
                    }
                }

                if (lRow == lRows) {
                    // Columns are moved starting at the edge next to the target, so each one moves
                    // into a column that has just been emptied.
                    for (int lCol = lGroup[lStartIx];
                         lCol >= lGroup[0] && lCol <= lGroup[lGroup.Length - 1];
                         lCol += lStep) {
                        for (int lI = 0; lI < lRows; lI++) {
                            Rune lRune = mRuneGrid[lI, lCol];
                            if (lRune != null) {
                                Vector3 lTargetPosition = lBoardGrid[lI, lCol + lShift].gameObject.transform.localPosition;
                                float lTimer = RuneFallTimer;
                                lRune.Move(lTargetPosition, lTimer, 0.0f);
                                lRune.mRuneData.mState = Rune.State.Falling;
                                lRune.mRuneData.mTimer = lTimer;
                                lRune.mRuneData.mPosTarget = lTargetPosition;
                                PlaceRuneAt(lI, lCol + lShift, lRune, true, lTimer);
                                BoardManager.RemoveRuneAt(lI, lCol, true, 0.05f);
                            }
                        }
                    }

                    // At most one group moves per call; the next call, 0.21 seconds later, checks
                    // again.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Orders column groups by length only, shorter first; groups of equal length compare as equal.
    /// </summary>
    private int Compare(int[] pArray1, int[] pArray2) {
        if (pArray1.Length > pArray2.Length) {
            return 1;
        }

        if (pArray2.Length > pArray1.Length) {
            return -1;
        }

        return 0;
    }

    private Square ReplaceRandomStoneWithRandomModifier() {
        // The modifier is picked evenly from three values, and the rune id from whatever
        // mRunePlacingIx holds when this is called.
        uint[] lModifiers = new uint[] { 16u, 4u, 8u };
        uint lModifier = lModifiers[Random.Range(0, lModifiers.Length)];
        int lRuneIx = Random.Range(0, mRunePlacingIx.Count);
        // The new rune is created before a target is found.
        Rune lNewRune = CreateRune(mRunePlacingIx[lRuneIx], lModifier);
        GameObject go = lNewRune.gameObject;

        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        Rune lOldRune = null;
        int lI = -1;
        int lJ = -1;
        // Up to 50 random cells are tried for an idle rune without property 64; a rejected cell is
        // treated as empty.
        for (int lTries = 0;
             (lOldRune == null || lOldRune.mRuneData.mState != Rune.State.Normal) && lTries < 50;
             lTries++) {
            lI = Random.Range(0, lRows);
            lJ = Random.Range(0, lCols);
            lOldRune = mRuneGrid[lI, lJ];
            if (lOldRune != null && lOldRune.mRuneData.IsSetProperty(64)) {
                lOldRune = null;
            }
        }

        // If the random tries fail, a row-by-row scan takes the first suitable rune.
        if (lOldRune == null) {
            bool lFound = false;
            for (lI = 0; lI < lRows; lI++) {
                for (lJ = 0; lJ < lCols; lJ++) {
                    lOldRune = mRuneGrid[lI, lJ];
                    if (lOldRune != null) {
                        if (lOldRune.mRuneData.IsSetProperty(64)) {
                            lOldRune = null;
                        }

                        if (lOldRune != null && lOldRune.mRuneData.mState == Rune.State.Normal) {
                            lFound = true;
                            break;
                        }
                    }
                }

                if (lFound) {
                    break;
                }
            }

            if (!lFound) {
                lOldRune = null;
            }
        }

        if (lOldRune != null) {
            // The old rune disappears, is removed from tracking and from its square, and the new
            // rune takes the same square without falling.
            lOldRune.Disappear(0.25f);
            mRunes.Remove(lOldRune);
            BoardManager.RemoveRuneAt(lI, lJ, false, 0f);

            Square[,] lBoardGrid = BoardManager.GetBoardGrid();
            lNewRune.mRuneData.mPosTarget = lBoardGrid[lI, lJ].transform.localPosition;
            lNewRune.mRuneData.mPosStarting = lBoardGrid[lI, lJ].transform.localPosition;
            go.transform.localPosition = lNewRune.mRuneData.mPosStarting;
            float lTimer = RuneFallTimer;
            lNewRune.mRuneData.mState = Rune.State.Falling;
            lNewRune.mRuneData.mTimer = lTimer;
            lNewRune.Fade(1.0f, lTimer / 4f, 0.0f);
            mRunes.Add(lNewRune);
            // Also tracked in mRunesModif so a later TriggerSpecialModifiers removes it.
            mRunesModif.Add(lNewRune);
            PlaceRuneAt(lI, lJ, lNewRune, false, 0.0f);
            return lBoardGrid[lI, lJ];
        }

        // When no suitable rune exists, the top-left board square is returned.
        return mBoardGrid[0, 0];
    }

    private Rune _GetRuneOfType(int pRuneId) {
        // Returns the first idle match in list order, so the result depends on the order runes
        // were added.
        foreach (Rune lRune in mRunes) {
            if (lRune.mRuneData.mRuneID == pRuneId && lRune.mRuneData.mState == Rune.State.Normal) {
                return lRune;
            }
        }

        return null;
    }

    /// <summary>
    /// Lets all runes fall out of the board and fade away.
    /// </summary>
    public void StartRuneFall(float pBaseTimer) {
        // Each rune moves 768 units down; with 14 rows a rune in row 13 takes base + 0.05 s and a
        // rune in row 0 takes base + 0.7 s.
        float lTime = 0f;
        int lRows = mRuneGrid.GetLength(0);
        foreach (Rune lRune in mRunes) {
            lRune.mRuneData.mPosTarget = lRune.gameObject.transform.localPosition + new Vector3(0.0f, -32.0f * 24.0f, 0.0f);
            lTime = pBaseTimer + 0.05f * (lRows - lRune.mRuneData.mY);
            // Any running tween is cancelled first so an earlier fall or shift does not fight the
            // exit move.
            LeanTween.cancel(lRune.gameObject);
            lRune.Move(lRune.mRuneData.mPosTarget, lTime, 0.0f);
            // The fade-out is delayed by the move time, so each rune fades during the last 0.1
            // seconds after it has moved.
            lRune.Fade(0.0f, 0.1f, lTime);
        }
    }

    /// <summary>
    /// Sweeps a shine over the idle board, first along the columns, then along the rows.
    /// </summary>
    private void UpdateShine(float pDt) {
        // Does nothing until the timer runs out; each sweep step then resets it, so one diagonal
        // is lit every 0.05 seconds.
        mShineData.mShineTimer -= pDt;
        if (mShineData.mShineTimer > 0f) {
            return;
        }

        // Only before a sweep starts does it check that every rune is Normal, Dead or
        // Disappearing; if any is busy, it waits one step and tries again.
        if (mShineData.mShineState == 0) {
            mShineData.mShineDo = true;
            foreach (Rune lRune in mRunes) {
                if (lRune.mRuneData.mState != Rune.State.Normal && lRune.mRuneData.mState != Rune.State.Dead &&
                    lRune.mRuneData.mState != Rune.State.Disappearing) {
                    mShineData.mShineDo = false;
                    break;
                }
            }
        }

        if (!mShineData.mShineDo) {
            mShineData.mShineTimer = mShineData.ShineIntervalPerCol;
            return;
        }

        mShineData.mShineTimer = mShineData.ShineIntervalPerCol;
        mShineData.mShineIx++;
        // Starting a sweep resets the index to 0 and raises RuneShineBegin once.
        if (mShineData.mShineState == 0) {
            mShineData.mShineState = 1;
            mShineData.mShineIx = 0;
            GameEventManagerIc.EnqueueEvent("RuneShineBegin", "");
        }

        int lRows = mRuneGrid.GetLength(0);
        int lCols = mRuneGrid.GetLength(1);
        float lShineDelay = 0.025f;

        // Phase 1 lights diagonals starting at each column of the top row and going down-left,
        // column 0 first and column 18 last.
        if (mShineData.mShineState == 1) {
            if (mShineData.mShineIx > lCols - 1) {
                // Past the last column, phase 2 starts in the same call at row 1.
                mShineData.mShineIx = 1;
                mShineData.mShineState = 2;
            } else {
                int lCol = mShineData.mShineIx;
                for (int lRow = 0; lRow < lRows; lRow++) {
                    if (lCol < 0) {
                        break;
                    }

                    Rune lRune = mRuneGrid[lRow, lCol];
                    if (lRune != null && lRune.mRuneData.mState == Rune.State.Normal) {
                        lRune.ShineOnce(lShineDelay);
                    }

                    lCol--;
                }
            }
        }

        // Phase 2 lights diagonals starting on the right edge at rows 1 to 13 and going down-left,
        // so 32 diagonals are lit in all, about 1.6 seconds per sweep.
        if (mShineData.mShineState == 2) {
            if (mShineData.mShineIx > lRows - 1) {
                mShineData.mShineIx = 0;
                mShineData.mShineState = 0;
                // When the sweep ends, the long interval of ShineInterval seconds runs before the
                // next one.
                mShineData.mShineTimer = mShineData.ShineInterval;
                return;
            }

            int lRowIx = mShineData.mShineIx;
            for (int lCol = lCols - 1; lCol >= 0; lCol--) {
                if (lRowIx > lRows - 1) {
                    break;
                }

                Rune lRune = mRuneGrid[lRowIx, lCol];
                if (lRune != null && lRune.mRuneData.mState == Rune.State.Normal) {
                    lRune.ShineOnce(lShineDelay);
                }

                lRowIx++;
            }
        }
    }

    /// <summary>
    /// The time for a one-square fall; the fall timing, gravity and column shift durations are all
    /// derived from it.
    /// </summary>
    public float RuneFallTimer = 0.150f;
    /// <summary>
    /// Only used to set the fade-in time of newly spawned runes, which is one third of this.
    /// </summary>
    public float RuneSpawningFallTimer = 0.18f;

    // spawn preparation data structures.
    private List<int> mRunePlacingIx = new List<int>();

    // highly specific arrays:
    private List<int> mRuneToSpawnOnPercentage = new List<int>();
    /// <summary>
    /// Runes with a negative level percentage; GetNextRuneID draws from these whenever a roll lands
    /// on an empty slot.
    /// </summary>
    private List<int> mRunesWithoutPercentage = new List<int>();

    /// <summary>
    /// The modifiers that may be rolled onto newly spawned runes; Init only adds values 1 and 2.
    /// </summary>
    private List<uint> mAllowedSpawnableModifiers = new List<uint>();
    private Dictionary<uint, int> mAllowedModifiers = new Dictionary<uint, int>();

    /// <summary>
    /// Keys are special rune ids the level allows; the match handler checks these keys before
    /// queueing a special rune.
    /// </summary>
    private Dictionary<int, int> mAllowedSpecialRunes = new Dictionary<int, int>();

    private Dictionary<int, Sprite[]> mSpritesNormalRunes = new Dictionary<int, Sprite[]>();
    private Dictionary<int, Sprite[]> mSpritesSpecialRunes = new Dictionary<int, Sprite[]>();
    private Dictionary<uint, Sprite[]> mSpritesRuneModif = new Dictionary<uint, Sprite[]>();
    private Dictionary<int, Sprite[]> mSpritesRuneShines = new Dictionary<int, Sprite[]>();

    // gameplay stuff
    private Rune[,] mRuneGrid = new Rune[14, 19];
    /// <summary>
    /// Every rune this spawner has created and not yet despawned; stats, shine, cleanup and the end
    /// fall all go through it.
    /// </summary>
    private List<Rune> mRunes = new List<Rune>();
    /// <summary>
    /// Runes placed by ReplaceRandomStoneWithRandomModifier, waiting for TriggerSpecialModifiers.
    /// </summary>
    private List<Rune> mRunesModif = new List<Rune>();


    /// <summary>
    /// Spawner squares found by PlaceRunesAll; AutoRuneSpawn refills below them and the unlock
    /// event rewrites their flags.
    /// </summary>
    private List<SquareInfo> mSqSpawners = new List<SquareInfo>();
    /// <summary>
    /// Special runes waiting for their square to become empty; SpawnQueuedRunes places them.
    /// </summary>
    private List<SpawningInfoSpecialRune> mSpSpecialRunes = new List<SpawningInfoSpecialRune>();

    /// <summary>
    /// Describes one queued special rune: its square and coordinates, id, modifier and how many
    /// frames it has waited.
    /// </summary>
    public struct SpawningInfoSpecialRune {
        public SquareInfo mSpawnOnSquare;
        public int mSpawnRuneID;
        public uint mSpawnModifier;
        public int mTestCount;

        public SpawningInfoSpecialRune(SquareInfo pSpawnOnSquare, int pRuneIds, uint pSpawnModifier) {
            this.mSpawnOnSquare = pSpawnOnSquare;
            this.mSpawnRuneID = pRuneIds;
            this.mSpawnModifier = pSpawnModifier;
            this.mTestCount = 0;
        }

        public override string ToString() {
            return string.Format("SpawningInfoSpecialRune: SpawnRuneID {0}, mSpawnModifier {1}, mTestCount {2}, {3}",
                mSpawnRuneID, mSpawnModifier, mTestCount, mSpawnOnSquare);
        }
    }


    /// <summary>
    /// Current rune count per id, rebuilt by UpdateRuneStats and incremented as runes spawn.
    /// </summary>
    public Dictionary<int, int> mRunesCurSpawnCount = new Dictionary<int, int>();
    /// <summary>
    /// Spawn cap per normal id from the level data; zero means no cap.
    /// </summary>
    public Dictionary<int, int> mRunesMaxSpawnCount = new Dictionary<int, int>();

    /// <summary>
    /// State of the shine sweep: the idle interval, the step interval, the countdown, the sweep
    /// phase (0 idle, 1 columns, 2 rows) and the position within that phase.
    /// </summary>
    public struct RuneShineData {
        public float ShineInterval;
        public float ShineIntervalPerCol;

        public bool mShineDo;
        public float mShineTimer;
        public int mShineIx;
        public int mShineState;

        public RuneShineData(float pShineInterval, float pShineIntervalPerCol) {
            this.ShineInterval = pShineInterval;
            this.ShineIntervalPerCol = pShineIntervalPerCol;
            this.mShineDo = false;
            this.mShineTimer = 0f;
            this.mShineIx = 0;
            this.mShineState = 0;
        }
    }

    /// <summary>
    /// Phases of the spawner; Update moves through Loading, WaitingForBoardAnim, AnimatingRuneFall
    /// and Playing in that order.
    /// </summary>
    public enum State {
        None,
        Loading,
        WaitingForBoardAnim,
        AnimatingRuneFall,

        Playing,

        AnimatingRuneFallAtEnd,

        Ending,
    }


    /// <summary>
    /// Defaults that Init replaces with the level's modifier chance and maximum.
    /// </summary>
    private float mSpawnModifierPercent = 5;
    private int mSpawnModifierMax = 10;


    /// <summary>
    /// Scratch lists for RuneFallSmooth: squares left to test, squares on the path and their
    /// positions, in step with each other.
    /// </summary>
    List<Vector2> mSquaresToTest = new List<Vector2>();
    List<Vector2> mSquaresIx = new List<Vector2>();
    List<Vector3> mSqPositions = new List<Vector3>();
}
