/*
 * Runs timed effects on a match-three board. Event handlers turn rune activations, special
 * squares, boosters and the end-of-level celebration into RuneEffect records in mEffects. Update
 * steps each record once per frame until it sets mState to -1. Most effects pause automatic rune
 * falling and automatic matching when they are queued, and the removal pass in UpdateEffects turns
 * both back on as each of those effects ends, so the board holds still during a sweep, bomb or
 * shuffle. Records are structs, so the per-type methods take them by ref and UpdateEffects writes
 * each one back into the list. The grid is indexed [Y, X], with Y in 0..13 and X in 0..18.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneEffectsHandler : MonoBehaviour
{
    /// <summary>
    /// Chosen by the event handlers, and UpdateEffects dispatches on it every frame. A record still
    /// at None is never queued, because each handler returns before adding it.
    /// </summary>
    public enum EffectType
    {
        None,
        RowDestroy,
        ColDestroy,
        Bomb,
        BombBig,
        ClearAllOfType,
        SpawnRowColDestroyers,
        FlipObstructors,
        AdjustLife,
        UseTrident,
        UseShuffle,
        StarEssenceGathered,
        SquareEffectExploder,
    }

    /// <summary>
    /// Seconds between steps. It is halved for trident hits and confused flips (0.1 s by default)
    /// and divided by eight for the shuffle's first wait.
    /// </summary>
    public float GenRuneClearInterval = 0.2f;
    /// <summary>
    /// Seconds per square for row and column sweeps, so a sweep reaches distance n after about n
    /// times this value.
    /// </summary>
    public float RowColRuneClearInterval = 0.15f;
    /// <summary>
    /// Delay before a bomb fires, and the gap between rings of the big bomb. The clear-all and life
    /// effects also use it as their first wait.
    /// </summary>
    public float BombInterval = 0.1f;
    public float SpawnRowColDestroyersInterval = 0.2f;
    /// <summary>
    /// Time a finished bomb stays in the list after exploding, so falling and matching stay paused
    /// that much longer.
    /// </summary>
    public float BombDelayAfterExplosion = 0.25f;

    /// <summary>
    /// Incremented for every record created, so each record gets its own mID. Row and column sweeps
    /// send that ID with SpawnRowArrow and StopVisualEffectRowCol so the visual can be paired with
    /// its sweep.
    /// </summary>
    int mEffectIDCounter = 0;

    /// <summary>
    /// Pending effects, stepped in the order they were added and removed once their mState is -1.
    /// </summary>
    List<RuneEffect> mEffects = new List<RuneEffect>();

    /// <summary>
    /// One running effect. Several fields change meaning with mType, as noted on each field.
    /// </summary>
    public struct RuneEffect
    {
        public EffectType mType;
        public int mID;
        /// <summary>
        /// Board coordinates the effect is centred on or sweeps from. For SpawnRowColDestroyers,
        /// mStartX instead counts the ToggleAutoMatch(false) calls made by that effect that have
        /// not yet been paired with a ToggleAutoMatch(true).
        /// </summary>
        public int mStartY;
        public int mStartX;
        /// <summary>
        /// Step or phase counter. Sweeps use it as distance from the start, the big bomb as the
        /// current ring radius, and clear-all and shuffle as the phase number.
        /// </summary>
        public int mI;
        /// <summary>
        /// Overloaded integer: the rune ID to remove for ClearAllOfType, the maximum ring radius
        /// for BombBig, the life change for AdjustLife, and the fireworks still to spawn for
        /// SpawnRowColDestroyers.
        /// </summary>
        public int mIDRunesToRemove;
        /// <summary>
        /// Counts down by frame time. The effect acts when it reaches zero or below, then usually
        /// reloads it from mTimeInterval.
        /// </summary>
        public float mTimer;
        public float mTimeInterval;
        /// <summary>
        /// 0 means running, 1 means bomb already exploded and waiting, and -1 means finished and
        /// due for removal in UpdateEffects.
        /// </summary>
        public int mState;
        /// <summary>
        /// Per-type payload that is unboxed by cast. It holds the sweep direction as an int, a
        /// Vector3 and then a List&lt;Rune&gt; for clear-all, a List&lt;SquareInfo&gt; for shuffle,
        /// or a bool for fireworks.
        /// </summary>
        public object mPrivateData;

        /// <summary>
        /// Minimal constructor with every position at -1 and type None. Callers must fill in the
        /// type, interval and timer before queueing.
        /// </summary>
        public RuneEffect(int pID)
        {
            mType = EffectType.None;
            mID = pID;
            mStartX = -1;
            mStartY = -1;
            mI = -1;
            mIDRunesToRemove = -1;
            mTimer = 0;
            mTimeInterval = 0;
            mState = 0;
            mPrivateData = null;
        }

        /// <summary>
        /// Sets mTimer to the interval, so the first step happens one interval after queueing
        /// rather than on the next frame.
        /// </summary>
        public RuneEffect(int pID, EffectType pType, float pTimeInterval, int pX, int pY, int pIDRunesToRemove = -1)
        {
            mType = pType;
            mID = pID;
            mStartX = pX;
            mStartY = pY;
            mI = 0;
            mIDRunesToRemove = pIDRunesToRemove;
            mTimer = pTimeInterval;
            mTimeInterval = pTimeInterval;
            mState = 0;
            mPrivateData = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Subscribes to the board events; OnDestroy removes the same six subscriptions.
        AddEventHandlers();
    }

    private void OnDestroy()
    {
        RemoveEventHandlers();
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("ApplyRuneEffect", RuneEffectEventHandler);
        GameEventManagerIc.AddHandler("GameEndFireworks", RuneEffectEventHandler);
        GameEventManagerIc.AddHandler("TridentUsed", RuneEffectEventHandler);
        GameEventManagerIc.AddHandler("ShuffleUsed", RuneEffectEventHandler);
        GameEventManagerIc.AddHandler("ApplyTileEffect", SquareEffectHandler);
        GameEventManagerIc.AddHandler("SquareFlippedClear", SquareEffectHandler);
    }

    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("ApplyRuneEffect", RuneEffectEventHandler);
        GameEventManagerIc.RemoveHandler("GameEndFireworks", RuneEffectEventHandler);
        GameEventManagerIc.RemoveHandler("TridentUsed", RuneEffectEventHandler);
        GameEventManagerIc.RemoveHandler("ShuffleUsed", RuneEffectEventHandler);
        GameEventManagerIc.RemoveHandler("ApplyTileEffect", SquareEffectHandler);
        GameEventManagerIc.RemoveHandler("SquareFlippedClear", SquareEffectHandler);
    }

    /// <summary>
    /// Turns rune and booster events into queued effects. Each queued record gets its own pair of
    /// pause calls, which UpdateEffects balances on removal.
    /// </summary>
    void RuneEffectEventHandler(GameEventIc pEvent)
    {
        if(pEvent.mEventType == "ApplyRuneEffect")
        {
            // Runs before the balloon check, so the hint is hidden even when the rune produces no
            // effect.
            HintMatch.HideMatch();

            Rune.RuneData lRuneData = (Rune.RuneData)pEvent.mEventData;

            // Runes carrying either balloon flag trigger nothing here.
            if((lRuneData.mFlags & (uint)Rune.FlagBits.ReceiveBalloonEffect) == (uint)Rune.FlagBits.ReceiveBalloonEffect || 
                (lRuneData.mFlags & (uint)Rune.FlagBits.ProtectWithBalloon) == (uint)Rune.FlagBits.ProtectWithBalloon)
            {
                return;
            }

            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++);

            // Default for the branches that do not set it. The Stick and BigBoom branches override
            // it.
            lRuneEffect.mIDRunesToRemove = 0;

            // The branches are tested in order, so a rune that is both Exploding and Horizontal
            // becomes a Bomb, not a column sweep.
            if(lRuneData.mRuneID == (int)Rune.PowerUpType.Stick)
            {
                lRuneEffect.mType = EffectType.ClearAllOfType;
                lRuneEffect.mI = 0;
                lRuneEffect.mTimeInterval = BombInterval;
                // The rune type to wipe from the board is the other rune taken from the event
                // data.
                lRuneEffect.mIDRunesToRemove = lRuneData.mOtherRuneID;
                // UpdateClearAllOfType unboxes this as a Vector3 for the visual start position.
                lRuneEffect.mPrivateData = lRuneData.mPosTarget;
            }
            else if((lRuneData.mFlags & (uint)Rune.FlagBits.Exploding) == (uint)Rune.FlagBits.Exploding || 
                    lRuneData.mRuneID == (int)Rune.PowerUpType.ColRow || lRuneData.mRuneID == (int)Rune.PowerUpType.Propeller)
            {
                // A 3x3 blast around the rune, handled by UpdateClearBomb.
                lRuneEffect.mType = EffectType.Bomb;
                lRuneEffect.mTimeInterval = BombInterval;
            }
            else if (lRuneData.mRuneID == (int)Rune.PowerUpType.BigBoom)
            {
                lRuneEffect.mType = EffectType.BombBig;
                lRuneEffect.mTimeInterval = BombInterval;
                // Rings grow from radius 0 to 3, one ring per BombInterval; see
                // UpdateClearBombCircle.
                lRuneEffect.mIDRunesToRemove = 3;
            }
            else if ((lRuneData.mFlags & (uint)Rune.FlagBits.Horizontal) == (uint)Rune.FlagBits.Horizontal)
            {
                // The Horizontal flag selects the column sweep, and the Vertical flag below
                // selects the row sweep.
                lRuneEffect.mType = EffectType.ColDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;
            }
            else if ((lRuneData.mFlags & (uint)Rune.FlagBits.Vertical) == (uint)Rune.FlagBits.Vertical)
            {
                lRuneEffect.mType = EffectType.RowDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;
            }
            else if(lRuneData.mRuneID == (int)Rune.PowerUpType.ShieldRed || lRuneData.mRuneID == (int)Rune.PowerUpType.Skull)
            {
                // A separate record; lRuneEffect stays None, so the handler returns at the None
                // check after possibly adding a flip effect. ShieldRed passes +1 and Skull passes
                // -1 to the life counter after BombInterval.
                RuneEffect lLifeEffect = new RuneEffect(mEffectIDCounter++, EffectType.AdjustLife, BombInterval, 0, 0, -1);
                lLifeEffect.mIDRunesToRemove = 1;
                if(lRuneData.mRuneID == (int)Rune.PowerUpType.Skull)
                {
                    lLifeEffect.mIDRunesToRemove = -1;
                }
                RuneSpawner.ToggleAutoRuneFall(false);
                RuneSwapAndMatch.ToggleAutoMatch(false);
                mEffects.Add(lLifeEffect);
            }
            
            // The Confused prop adds a neighbour flip effect in addition to, not instead of, the
            // rune's main effect.
            if((lRuneData.mProps & (uint)Rune.PropBits.Confused) == (uint)Rune.PropBits.Confused)
            {
                // Flips the four orthogonal neighbours after 0.1 s with the default interval.
                RuneEffect lFlipEffect = new RuneEffect(mEffectIDCounter++, EffectType.FlipObstructors, GenRuneClearInterval / 2f, lRuneData.mX, lRuneData.mY);
                RuneSpawner.ToggleAutoRuneFall(false);
                RuneSwapAndMatch.ToggleAutoMatch(false);
                mEffects.Add(lFlipEffect);
            }

            if(lRuneEffect.mType == EffectType.None)
            {
                return;
            }

            RuneSpawner.ToggleAutoRuneFall(false);
            RuneSwapAndMatch.ToggleAutoMatch(false);
            
            // Reset here because the type branches above set only the type, interval and payload.
            lRuneEffect.mStartX = lRuneData.mX;
            lRuneEffect.mStartY = lRuneData.mY;
            lRuneEffect.mI = 0;
            lRuneEffect.mTimer = lRuneEffect.mTimeInterval;
            lRuneEffect.mState = 0;

            mEffects.Add(lRuneEffect);
        }
        else if(pEvent.mEventType == "GameEndFireworks")
        {
            // Event data is an array of [start delay in seconds, play stats].
            object[] lEventData = (object[])pEvent.mEventData;
            float pDelay = (float)lEventData[0];
            PlayStatsIc lPlayStats = (PlayStatsIc)lEventData[1];
            LevelData lData = PlayHandler.GetLevelData();
            
            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++);

            lRuneEffect.mType = EffectType.SpawnRowColDestroyers;
            lRuneEffect.mTimeInterval = SpawnRowColDestroyersInterval;
            lRuneEffect.mI = 0;
            // The first spawn waits for the event's delay instead of one interval.
            lRuneEffect.mTimer = pDelay;
            lRuneEffect.mState = 0;
            // mStartX starts at zero as the count of auto-match pauses made by this effect.
            // Fireworks never pause rune falling, and their removal skips the resume calls.
            lRuneEffect.mStartX = 0;
            lRuneEffect.mPrivateData = false;

            if (lData.mLoseCond == GameLoseCondition.MOVES)
            {
                // Remaining moves become fireworks: for example, a limit of 20 with 14 used gives
                // 6.
                lRuneEffect.mIDRunesToRemove = (int)lData.mLoseVals[0] - lPlayStats.mMoves;
            }
            else if(lData.mLoseCond == GameLoseCondition.TIMED)
            {
                // One firework per 15 seconds left, rounded to nearest: 40 s left gives (40 + 7.5)
                // / 15 = 3.17, truncated to 3. For any other lose condition the count stays -1
                // from the constructor, and the first step ends the effect.
                lRuneEffect.mIDRunesToRemove = (int)((lData.mLoseVals[1] - lPlayStats.mPlayTimer + 7.5f) / 15);
            }

            mEffects.Add(lRuneEffect);
           
        }
        else if(pEvent.mEventType == "TridentUsed")
        {
            SquareInfo lSquareInfo = (SquareInfo)pEvent.mEventData;
            // Hits the single chosen square after half a GenRuneClearInterval.
            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++, EffectType.UseTrident, GenRuneClearInterval / 2f, lSquareInfo.mX, lSquareInfo.mY);
            RuneSpawner.ToggleAutoRuneFall(false);
            RuneSwapAndMatch.ToggleAutoMatch(false);
            mEffects.Add(lRuneEffect);
        }
        else if(pEvent.mEventType == "ShuffleUsed")
        {
            // The first phase starts after one eighth of GenRuneClearInterval, 0.025 s by default.
            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++, EffectType.UseShuffle, GenRuneClearInterval / 8f, 0, 0);
            RuneSpawner.ToggleAutoRuneFall(false);
            RuneSwapAndMatch.ToggleAutoMatch(false);
            mEffects.Add(lRuneEffect);
        }
    }

    /// <summary>
    /// Turns special-square events into effects centred on the square's grid position.
    /// </summary>
    void SquareEffectHandler(GameEventIc pEvent)
    {
        if(pEvent.mEventType == "ApplyTileEffect")
        {
            // Event data is an array of [square type, Square].
            object[] lData = (object[])pEvent.mEventData;
            SquareType lSquareType = (SquareType)lData[0];
            Square lSquare = (Square)lData[1];

            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++);

            lRuneEffect.mIDRunesToRemove = 0;
            lRuneEffect.mI = 0;

            // Star essence only sets the type here. The None check below keeps it, and it is the
            // one type queued without pausing fall and match.
            if (lSquareType == SquareType.STAR_ESSENCE)
            {
                lRuneEffect.mType = EffectType.StarEssenceGathered;
                lRuneEffect.mTimeInterval = 0.1f;
            }

            // Extra delay added to the first step so the sweep starts together with the delayed
            // arrow visual.
            float lDelay = 0;

            //spawn
            if(
                lSquareType == SquareType.SPEAR_THROWER_UP || lSquareType == SquareType.SPEAR_THROWER_BOT 
                )
            {
                lRuneEffect.mType = EffectType.ColDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;
                lDelay = 0.2f;

                // 0 means sweep toward lower Y only, 1 means toward higher Y only; UpdateClearCol
                // reads this from mPrivateData.
                int lType = 0;

                if (lSquareType == SquareType.SPEAR_THROWER_BOT)
                {
                    lType = 1;
                }

                lRuneEffect.mPrivateData = lType;

                // Visual codes 0 and 1 are column arrows; the row branch below sends 2 and 3.
                object[] lVisualEffectData = { lRuneEffect.mID, lSquare.transform.position, lType, lSquare.gameObject.GetComponent<BoxCollider2D>() };

                // The arrow event is sent after the same 0.2 s that delays the first sweep step.
                LeanTween.delayedCall(lDelay, () =>
                {
                    GameEventManagerIc.EnqueueEvent("SpawnRowArrow", lVisualEffectData);
                });
            }
            else if (
                lSquareType == SquareType.SPEAR_THROWER_LEFT || lSquareType == SquareType.SPEAR_THROWER_RIGHT
                )
            {
                //spawn
                lRuneEffect.mType = EffectType.RowDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;
                lDelay = 0.2f;
                

                int lType = 0;

                if (lSquareType == SquareType.SPEAR_THROWER_RIGHT)
                {
                    lType = 1;
                }

                lRuneEffect.mPrivateData = lType;
                object[] lVisualEffectData = { lRuneEffect.mID, lSquare.transform.position, lType + 2, lSquare.gameObject.GetComponent<BoxCollider2D>() };

                LeanTween.delayedCall(lDelay, () =>
                {
                    GameEventManagerIc.EnqueueEvent("SpawnRowArrow", lVisualEffectData);
                });
            }
            else if(lSquareType == SquareType.RUNE_REMOVER)
            {
                //remove all runes of type
                lRuneEffect.mType = EffectType.ClearAllOfType;
                lRuneEffect.mTimeInterval = BombInterval;
                // The colour to remove is picked at random from the normal rune types.
                lRuneEffect.mIDRunesToRemove = RuneSpawner.GetRandomNormalRuneID();
                lRuneEffect.mPrivateData = lSquare.gameObject.transform.position;
            }
            else if(lSquareType == SquareType.FIRE_BLOWER_UP || lSquareType == SquareType.FIRE_BLOWER_BOT)
            {
                lRuneEffect.mType = EffectType.ColDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;
                
                // Same direction codes as the spear throwers, but with no arrow visual and no
                // extra delay.
                lRuneEffect.mPrivateData = 0;

                if (lSquareType == SquareType.FIRE_BLOWER_BOT)
                {
                    lRuneEffect.mPrivateData = 1;
                }

            }
            else if(lSquareType == SquareType.FIRE_BLOWER_LEFT || lSquareType == SquareType.FIRE_BLOWER_RIGHT)
            {
                lRuneEffect.mType = EffectType.RowDestroy;
                lRuneEffect.mTimeInterval = RowColRuneClearInterval;

                lRuneEffect.mPrivateData = 0;

                if (lSquareType == SquareType.FIRE_BLOWER_RIGHT)
                {
                    lRuneEffect.mPrivateData = 1;
                }
            }

            // Unrecognised square types produce no effect.
            if (lRuneEffect.mType == EffectType.None)
            {
                return;
            }

            lRuneEffect.mStartX = lSquare.mX;
            lRuneEffect.mStartY = lSquare.mY;
            // For a spear thrower: 0.15 + 0.2 = 0.35 s before the first square is swept with the
            // default interval.
            lRuneEffect.mTimer = lRuneEffect.mTimeInterval + lDelay;
            lRuneEffect.mState = 0;

            if (lRuneEffect.mType != EffectType.StarEssenceGathered)
            {
                RuneSpawner.ToggleAutoRuneFall(false);
                RuneSwapAndMatch.ToggleAutoMatch(false);
            }

            mEffects.Add(lRuneEffect);
        }
        else if(pEvent.mEventType == "SquareFlippedClear")
        {
            object[] lData = (object[])pEvent.mEventData;
            SquareType lSquareType = (SquareType)lData[0];
            Square lSquare = (Square)lData[1];

            RuneEffect lRuneEffect = new RuneEffect(mEffectIDCounter++);

            lRuneEffect.mIDRunesToRemove = 0;
            
            lRuneEffect.mI = 0;
            
            //spawn
            if (
                lSquareType == SquareType.EXPLODER
                )
            {
                lRuneEffect.mType = EffectType.SquareEffectExploder;
                lRuneEffect.mTimeInterval = 0.3f;

                // The explosion visual is requested immediately, while the neighbour flips happen
                // after 0.3 s.
                GameEventManagerIc.EnqueueEvent("ShowVfxLavaBombExplosion", new object[] { lSquare.transform.position });
            }

            if (lRuneEffect.mType == EffectType.None)
            {
                return;
            }

            lRuneEffect.mStartX = lSquare.mX;
            lRuneEffect.mStartY = lSquare.mY;
            lRuneEffect.mTimer = lRuneEffect.mTimeInterval;
            lRuneEffect.mState = 0;
            
            RuneSpawner.ToggleAutoRuneFall(false);
            RuneSwapAndMatch.ToggleAutoMatch(false);

            mEffects.Add(lRuneEffect);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Frame time drives every effect timer, so effects follow Time.timeScale.
        UpdateEffects(Time.deltaTime);
    }

    void UpdateEffects(float pDt)
    {
        // Fetched once per frame and shared by all effect updates.
        Square[,] lBoard = BoardManager.GetBoardGrid();

        for (int i = 0; i < mEffects.Count; ++i)
        {
            // List<T> returns a copy of the struct, so the copy is passed by ref and stored back
            // at the end of the iteration.
            RuneEffect lRuneEffect = mEffects[i];
            if(lRuneEffect.mType == EffectType.ColDestroy)
            {
                UpdateClearCol(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.RowDestroy)
            {
                UpdateClearRow(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.Bomb)
            {
                UpdateClearBomb(lBoard, ref lRuneEffect, pDt);
            }
            else if (lRuneEffect.mType == EffectType.BombBig)
            {
                UpdateClearBombCircle(lBoard, ref lRuneEffect, pDt, true);
            }
            else if (lRuneEffect.mType == EffectType.ClearAllOfType)
            {
                UpdateClearAllOfType(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.FlipObstructors)
            {
                UpdateFlipObstructors(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.SpawnRowColDestroyers)
            {
                UpdateSpawnRowColDestroyers(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.UseTrident)
            {
                UpdateUseTrident(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.UseShuffle)
            {
                UpdateUseShuffle(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.AdjustLife)
            {
                UpdateLifeEffect(lBoard, ref lRuneEffect, pDt);
            }
            else if(lRuneEffect.mType == EffectType.SquareEffectExploder)
            {
                UpdateSquareEffectExploder(lBoard, ref lRuneEffect, pDt);
            }

            // Without this write-back, every timer and state change made this frame would be lost.
            mEffects[i] = lRuneEffect;
        }

        // Runs backwards so RemoveAt does not shift entries that have not been checked yet.
        for(int i = mEffects.Count - 1; i >= 0; --i)
        {
            if(mEffects[i].mState == -1)
            {
                // Fireworks never called the pause methods when queued, so their removal must not
                // resume; they balance auto-match through mStartX instead.
                if(mEffects[i].mType != EffectType.SpawnRowColDestroyers)
                {
                    RuneSpawner.ToggleAutoRuneFall(true);
                    RuneSwapAndMatch.ToggleAutoMatch(true);
                }

                mEffects.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Each step moves one square further from mStartX in the chosen directions, flipping squares
    /// and destroying normal, destroyable runes. The sweep ends on the first step where no side
    /// reached a square that can hold runes, for example when both sides are off the board or at
    /// blocking squares.
    /// </summary>
    void UpdateClearRow(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {

        // 2 means both directions: lGoRight walks towards higher X and lGoLeft towards lower X.
        int lDir = 2;
        
        // The 2 default applies only when the payload is null, as for rune-triggered sweeps.
        // Square-triggered sweeps store 0 or 1.
        if(pRuneEffect.mPrivateData != null)
        {
            lDir = (int)pRuneEffect.mPrivateData;
        }

        bool lGoRight = false;

        if(lDir == 2 || lDir == 1)
        {
            lGoRight = true;
        }


        bool lGoLeft = false;
        if(lDir == 2 || lDir == 0)
        {
            lGoLeft = true;
        }

        ///go in both directions independently so if you hit a wall you dont stop

        pRuneEffect.mTimer -= pDt;

        if(pRuneEffect.mTimer <= 0)
        {
            pRuneEffect.mTimer = pRuneEffect.mTimeInterval;
            // Distance grows before use, so the start square itself is never touched. For a start
            // at X = 5, the first step hits X = 6 and X = 4, and the next hits 7 and 3.
            pRuneEffect.mI += 1;

            bool lStop = true;

            int lRuneX = pRuneEffect.mStartX + pRuneEffect.mI;
            // 19 is the column count, so the right side stops checking past X = 18.
            if(lGoRight && lRuneX < 19)
            {
                Square lSquare = pBoard[pRuneEffect.mStartY, lRuneX];

                if(HelpersGame.SquareCanHaveRunes(lSquare))
                {
                    // Any side that lands on a rune-capable square keeps the sweep alive for
                    // another step. Because both sides share mI, a side that met a blocking square
                    // keeps advancing past it while the other side is still going.
                    lStop = false;
                    BoardManager.FlipSquare(lSquare);

                    if (lSquare.mRune != null &&
                        lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                        HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                    {
                        // The rune is marked Falling before it disappears.
                        lSquare.mRune.SetProps((uint)Rune.PropBits.Falling);
                        lSquare.mRune.Disappear();
                    }
                }
                else
                {
                    lStop = true;

                    // The blocking square gets a flip effect in direction 1 (toward higher X). The
                    // left side uses 3 (toward lower X).
                    HelpersGame.ApplyFlipEffect(lSquare, 1, true, true, false);
                }
            }

            int lRuneXLeft = pRuneEffect.mStartX - pRuneEffect.mI;
            if (lGoLeft && lRuneXLeft >= 0)
            {
                Square lSquare = pBoard[pRuneEffect.mStartY, lRuneXLeft];

                if(HelpersGame.SquareCanHaveRunes(lSquare))
                {
                    lStop = false;
                    BoardManager.FlipSquare(lSquare);

                    if (lSquare.mRune != null &&
                        lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                        HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                    {
                        lSquare.mRune.SetProps((uint)Rune.PropBits.Falling);
                        lSquare.mRune.Disappear();
                    }
                }
                else
                {
                    HelpersGame.ApplyFlipEffect(lSquare, 3, true, true, false);
                }
            }

            if(lStop)
            {
                pRuneEffect.mState = -1;
                // Tells the row or column visual with this mID to stop.
                GameEventManagerIc.EnqueueEvent("StopVisualEffectRowCol", pRuneEffect.mID);
            }
        }
    }

    /// <summary>
    /// Column version of UpdateClearRow: payload 1 sweeps toward higher Y only, 0 toward lower Y
    /// only, and null both ways. Runes are removed with Disappear(0.3f) instead of the row's
    /// default call.
    /// </summary>
    void UpdateClearCol(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        int lDir = 2;

        if (pRuneEffect.mPrivateData != null)
        {
            lDir = (int)pRuneEffect.mPrivateData;
        }

        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            pRuneEffect.mTimer = pRuneEffect.mTimeInterval;
            pRuneEffect.mI += 1;

            bool lGoDown = false;

            if (lDir == 2 || lDir == 1)
            {
                lGoDown = true;
            }

            bool lStop = true;
            int lRuneY = pRuneEffect.mStartY + pRuneEffect.mI;
            // 14 is the row count, so Y runs 0..13.
            if (lGoDown && lRuneY < 14)
            {
                Square lSquare = pBoard[lRuneY, pRuneEffect.mStartX];

                if (HelpersGame.SquareCanHaveRunes(lSquare))
                {
                    lStop = false;
                    BoardManager.FlipSquare(lSquare);

                    if (lSquare.mRune != null &&
                        lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                        HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                    {
                        lSquare.mRune.SetProps((uint)Rune.PropBits.Falling);
                        lSquare.mRune.Disappear(0.3f);
                    }
                }
                else
                {
                    lStop = true;

                    // Flip direction 2 marks a hit from toward higher Y; the upward side uses 0.
                    HelpersGame.ApplyFlipEffect(lSquare, 2, true, true, false);
                }
            }

            bool lGoUp = false;

            if (lDir == 2 || lDir == 0)
            {
                lGoUp = true;
            }

            int lRuneYTop = pRuneEffect.mStartY - pRuneEffect.mI;
            if (lGoUp && lRuneYTop >= 0)
            {
                Square lSquare = pBoard[lRuneYTop, pRuneEffect.mStartX];

                if (HelpersGame.SquareCanHaveRunes(lSquare))
                {
                    lStop = false;
                    BoardManager.FlipSquare(lSquare);

                    if (lSquare.mRune != null &&
                        lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                        HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                    {
                        lSquare.mRune.SetProps((uint)Rune.PropBits.Falling);
                        lSquare.mRune.Disappear(0.3f);
                    }
                }
                else
                {
                    HelpersGame.ApplyFlipEffect(lSquare, 0, true, true, false);
                }
            }


            if (lStop)
            {
                pRuneEffect.mState = -1;
                GameEventManagerIc.EnqueueEvent("StopVisualEffectRowCol", pRuneEffect.mID);
            }
        }
    }

    /// <summary>
    /// Two-stage bomb. When the first timer expires, the 3x3 block around the start is hit once.
    /// The effect then waits BombDelayAfterExplosion in state 1 before finishing, so it lasts about
    /// 0.1 + 0.25 s with the defaults.
    /// </summary>
    void UpdateClearBomb(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            if(pRuneEffect.mState == 1)
            {
                pRuneEffect.mState = -1;
                return;
            }
            
            for(int i = pRuneEffect.mStartY - 1; i <= pRuneEffect.mStartY + 1; ++i)
            {
                // Rows and columns outside the board are skipped, so a bomb at a corner hits only
                // 4 squares.
                if(i < 0 || i >= 14)
                {
                    continue;
                }

                for(int j = pRuneEffect.mStartX - 1; j <= pRuneEffect.mStartX + 1; j++)
                {
                    if(j < 0 || j >= 19)
                    {
                        continue;
                    }

                    Square lSquare = pBoard[i, j];

                    if(HelpersGame.SquareCanHaveRunes(lSquare))
                    {
                        BoardManager.FlipSquare(lSquare);

                        if (lSquare.mRune != null &&
                            lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                            HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                        {
                            // Exploding replaces the Falling prop used by the sweeps.
                            lSquare.mRune.SetProps((uint)Rune.PropBits.Exploding);
                            lSquare.mRune.Disappear(0.3f);
                        }
                    }
                    else if (lSquare.mType == SquareType.OBSTRUCTED || lSquare.mType == SquareType.OBSTRUCTED_TWICE || lSquare.mType == SquareType.STAR_ESSENCE_COVERED)
                    {
                        BoardManager.FlipSquare(lSquare);
                    }

                }
            }


            pRuneEffect.mState = 1;
            pRuneEffect.mTimer = BombDelayAfterExplosion;
        }
    }

    void UpdateClearBombBig(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            if (pRuneEffect.mState == 1)
            {
                pRuneEffect.mState = -1;
                return;
            }

            for (int i = pRuneEffect.mStartY - 3; i <= pRuneEffect.mStartY + 3; ++i)
            {
                if (i < 0 || i >= 14)
                {
                    continue;
                }

                for (int j = pRuneEffect.mStartX - 3; j <= pRuneEffect.mStartX + 3; j++)
                {
                    if (j < 0 || j >= 19)
                    {
                        continue;
                    }

                    Square lSquare = pBoard[i, j];

                    if (HelpersGame.SquareCanHaveRunes(lSquare))
                    {
                        BoardManager.FlipSquare(lSquare);

                        if (lSquare.mRune != null &&
                            lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                            HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                        {
                            lSquare.mRune.SetProps((uint)Rune.PropBits.Exploding);
                            lSquare.mRune.Disappear(0.3f);
                        }
                    }
                    else if (lSquare.mType == SquareType.OBSTRUCTED || lSquare.mType == SquareType.OBSTRUCTED_TWICE || lSquare.mType == SquareType.STAR_ESSENCE_COVERED)
                    {
                        BoardManager.FlipSquare(lSquare);
                    }

                }
            }


            pRuneEffect.mState = 1;
            pRuneEffect.mTimer = BombDelayAfterExplosion;
        }
    }

    /// <summary>
    /// Expanding-ring blast. Each step hits the squares at radius mI along 24 rays 15 degrees
    /// apart, then grows mI until it reaches mIDRunesToRemove. With BigBoom's limit of 3, rings 0,
    /// 1, 2 and 3 fire one BombInterval apart, followed by the post-explosion delay. The dictionary
    /// is rebuilt every frame, so it only stops duplicates within one ring.
    /// </summary>
    void UpdateClearBombCircle(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt, bool pBlockable)
    {
        Dictionary<Square, int> mSquares = new Dictionary<Square, int>();

        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            if (pRuneEffect.mState == 1)
            {
                pRuneEffect.mState = -1;
                return;
            }

            bool lCentreVisited = false;

            for (int i = 0; i < 24; ++i)
            {
                float lAngle = i * Mathf.PI / 12f;
                float lCosAng = Mathf.Cos(lAngle);
                float lSinAng = Mathf.Sin(lAngle);

                for (int j = 0; j <= pRuneEffect.mI; ++j)
                {

                    // The centre (j = 0) is the same square on every ray, so only the first ray
                    // handles it.
                    if (j == 0 && lCentreVisited)
                    {
                        continue;
                    }

                    lCentreVisited = true;

                    // Ray points are rounded to grid cells. At i = 6 (90 degrees), cos is about 0
                    // and sin is 1, so j = 2 lands on (mStartX, mStartY + 2).
                    float lXF = j * lCosAng + pRuneEffect.mStartX;
                    int lY = (int)Mathf.Round(j * lSinAng + pRuneEffect.mStartY);
                    int lX = (int)Mathf.Round(lXF);

                    // Leaving the board ends this ray; further points on it would also be out.
                    if (lX < 0 || lX >  18 || lY < 0 || lY > 13)
                    {
                        break;
                    }

                    Square lSquare = pBoard[lY, lX];

                    // Each ray is walked again from the centre every step, so a blocking type at
                    // any radius up to the current ring ends the ray and shields the squares
                    // behind it in all later rings.
                    if(pBlockable && 
                        (lSquare.mType == SquareType.BLOCKED || lSquare.mType == SquareType.INVINCIBLE || 
                         lSquare.mType == SquareType.DISABLED || 
                         lSquare.mType == SquareType.ACHILLES_HEEL_UP || lSquare.mType == SquareType.ACHILLES_HEEL_BOT || 
                         lSquare.mType == SquareType.ACHILLES_HEEL_LEFT || lSquare.mType == SquareType.ACHILLES_HEEL_RIGHT || 
                         lSquare.mType == SquareType.STAR_ESSENCE))
                    {
                        break;
                    }

                    //only flip squares at max distance
                    if(j != pRuneEffect.mI || mSquares.ContainsKey(lSquare))
                    {
                        continue;
                    }

                    mSquares.Add(lSquare, 0);

                    if (HelpersGame.SquareCanHaveRunes(lSquare))
                    {
                        BoardManager.FlipSquare(lSquare);

                        if (lSquare.mRune != null &&
                            lSquare.mRune.mRuneData.mState == Rune.State.Normal &&
                            HelpersGame.CanDestroyWithEffects(lSquare.mRune))
                        {
                            lSquare.mRune.SetProps((uint)Rune.PropBits.Exploding);
                            lSquare.mRune.Disappear(0.3f);
                        }
                    }
                    else
                    {
                        int lDir = 0;
                        // Picks the flip direction from the ray angle. At 0 degrees cos 1 >= sin 0
                        // and the cell lies at higher X, giving 1; at 90 degrees cos < sin and the
                        // cell lies at higher Y, giving 2; otherwise 3 or 0.
                        if (lCosAng >= lSinAng)
                        {
                            if(lX < pRuneEffect.mStartX)
                            {
                                lDir = 3;
                            }
                            else
                            {
                                lDir = 1;
                            }
                        }
                        else
                        {
                            if (lY > pRuneEffect.mStartY)
                            {
                                lDir = 2;
                            }
                        }

                        if (lSquare.mType == SquareType.OBSTRUCTED || lSquare.mType == SquareType.OBSTRUCTED_TWICE ||
                            lSquare.mType == SquareType.STAR_ESSENCE_COVERED || lSquare.mType == SquareType.ACHILLES_HEEL_UP ||
                            lSquare.mType == SquareType.ACHILLES_HEEL_BOT || lSquare.mType == SquareType.ACHILLES_HEEL_LEFT ||
                            lSquare.mType == SquareType.ACHILLES_HEEL_RIGHT)
                        {
                            BoardManager.FlipSquare(lSquare, lDir);
                            //a square that we hit that cant have runes will block the propogation of a bomb
                            if (pBlockable)
                            {
                                // When the bomb is blockable, a hit obstructed or heel square also
                                // stops this ray for the current ring.
                                break;
                            }
                        }
                    }

                }
            }


            // Grows the ring until it equals the limit. A limit of 0 (the default from the rune
            // handler) fires only the centre.
            if(pRuneEffect.mI < pRuneEffect.mIDRunesToRemove)
            {
                pRuneEffect.mI += 1;
                pRuneEffect.mTimer = pRuneEffect.mTimeInterval;
                return;
            }
            pRuneEffect.mState = 1;
            pRuneEffect.mTimer = BombDelayAfterExplosion;
        }
    }

    /// <summary>
    /// Two phases. First it marks every matching normal rune in play and starts the
    /// colour-destroyer visual. About 1.8 s later it destroys the marked runes that are still
    /// normal and still of that type, flipping their squares.
    /// </summary>
    void UpdateClearAllOfType(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            if(pRuneEffect.mI == 0)
            {
                //spawn visual effects
                //mPrivateData = the position of the explosion
                pRuneEffect.mI = 1;
                // The 1.8 s wait before destruction lets the visual play; its own start delay is
                // 0.4 s.
                pRuneEffect.mTimer = 1.8f;
                VisualEffectsManagerAk.VisualEffectColorDestroyer lColExp = new VisualEffectsManagerAk.VisualEffectColorDestroyer();
                lColExp.mStartPos = (Vector3)pRuneEffect.mPrivateData;
                lColExp.mRuneId = pRuneEffect.mIDRunesToRemove;
                lColExp.mDelay = 0.4f;

                List<Rune> lRunes = new List<Rune>();

                List<Rune> lRuneList = RuneSpawner.GetRunesInPlay();

                for(int i = 0; i < lRuneList.Count; ++i)
                {
                    Rune lRune = lRuneList[i];

                    // Runes already claimed by another clear-all are left out, so two overlapping
                    // clears never take the same rune.
                    if(lRune.mRuneData.IsSetProperty((int)Rune.PropBits.TriggeredForDestroy))
                    {
                        continue;
                    }

                    if (lRune.mRuneData.mState == Rune.State.Normal && lRune.mRuneData.mRuneID == pRuneEffect.mIDRunesToRemove)
                    {
                        ///let rune mark itself as triggered for destruction
                        lColExp.mEnds.Add(lRune.transform.position);
                        lRunes.Add(lRune);
                        lRune.mRuneData.SetProperty((int)Rune.PropBits.TriggeredForDestroy);
                    }
                }

                // The position payload is replaced by the claimed list, which the second phase
                // reads.
                pRuneEffect.mPrivateData = lRunes;
                GameEventManagerIc.EnqueueEvent("SpawnVisualEffect", lColExp);

                return;
            }

            {
                //destroy runes
                pRuneEffect.mI = 2;
                // Finishes in a single step. mI = 2 only marks the phase.
                pRuneEffect.mState = -1;
                List<Rune> lRunes = (List<Rune>)pRuneEffect.mPrivateData;
                for(int i = 0; i < lRunes.Count; ++i)
                {
                    Rune lRune = lRunes[i];

                    // Re-checked because a claimed rune may have changed state or type during the
                    // wait.
                    if (lRune.mRuneData.mState == Rune.State.Normal && lRune.mRuneData.mRuneID == pRuneEffect.mIDRunesToRemove)
                    {
                        lRune.SetProps((uint)Rune.PropBits.Twirling);
                        lRune.Disappear(0.3f);

                        // Negative coordinates mean the rune has no board cell, so there is no
                        // square to flip.
                        if(lRune.mRuneData.mY >= 0 && lRune.mRuneData.mX >= 0)
                        {
                            BoardManager.FlipSquare(pBoard[lRune.mRuneData.mY, lRune.mRuneData.mX]);
                        }
                    }
                }

                // Emptied once processed; the record is removed this frame because mState is -1.
                lRunes.Clear();
            }
        }
    }

    /// <summary>
    /// After one interval, applies a flip effect to the four orthogonal neighbours of the start
    /// square that are on the board, then finishes. Directions: 0 for lower Y, 1 for higher X, 2
    /// for higher Y, 3 for lower X.
    /// </summary>
    void UpdateFlipObstructors(Square[,]pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if(pRuneEffect.mTimer <= 0)
        {
            int lDir = 0;

            //directions to turn to

            for(int j = -1; j < 2; ++j)
            {
                for(int k = -1; k < 2; ++k)
                {
                    // Keeps only the four edge-adjacent offsets; diagonals and the centre are
                    // skipped.
                    if((j == -1 && k == 0) ||
                        (j == 0 && k == -1) ||
                        (j == 0 && k == 1) ||
                        (j == 1 && k == 0))
                    {
                        int lY = j + pRuneEffect.mStartY;
                        int lX = k + pRuneEffect.mStartX;

                        if(lY < 0 || lX < 0 || lY > 13 || lX > 18)
                        {
                            continue;
                        }

                        lDir = 0;

                        if(k == -1)
                        {
                            lDir = 3;
                        }
                        else if(k == 1)
                        {
                            lDir = 1;
                        }
                        else if(j == 1)
                        {
                            lDir = 2;
                        }

                        HelpersGame.ApplyFlipEffect(pBoard[lY, lX], lDir, true, true, false);
                    }
                }
            }

            pRuneEffect.mState = -1;
        }
    }

    /// <summary>
    /// After one interval, passes the stored delta (+1 or -1) to the life counter and finishes.
    /// </summary>
    void UpdateLifeEffect(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            PlayHandler.ModifyLifeCounterS(pRuneEffect.mIDRunesToRemove);

            pRuneEffect.mState = -1;
        }
    }

    /// <summary>
    /// Spawns one celebration modifier per step until the count runs out. Every fifth step, and on
    /// the steps where the count is 0 or less, it triggers the spawned modifiers and waits five
    /// intervals. Tracing a count of 3: steps 1 to 3 spawn; step 3 also triggers and waits 1 s;
    /// step 4 reaches -1, sends GameEndFireworksEnded, triggers once more and finishes.
    /// </summary>
    void UpdateSpawnRowColDestroyers(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if(pRuneEffect.mTimer <= 0)
        {

            pRuneEffect.mI += 1;

            pRuneEffect.mIDRunesToRemove -= 1;

            if(pRuneEffect.mIDRunesToRemove < 0)
            {
                GameEventManagerIc.EnqueueEvent("GameEndFireworksEnded", 1);
                pRuneEffect.mState = -1;

                // Releases every auto-match pause this effect still holds before it is removed.
                while(pRuneEffect.mStartX > 0)
                {
                    RuneSwapAndMatch.ToggleAutoMatch(true);
                    pRuneEffect.mStartX -= 1;
                }
            }
            else
            {
                // The count is decremented and star actions are incremented on every step.
                // Auto-match is paused, and the spawned event is sent, only when the replaced
                // square comes back occupied.
                if(RuneSpawner.ReplaceRandomStoneWithModifier().mState == SquareState.SQUARE_OCCUPIED)
                {
                    pRuneEffect.mStartX += 1;
                    RuneSwapAndMatch.ToggleAutoMatch(false);

                    GameEventManagerIc.EnqueueEvent("GameEndFireworksSpawned", pRuneEffect.mIDRunesToRemove);
                }

                PlayStatsManagerIc.IncrementStarActions();

                pRuneEffect.mTimer = pRuneEffect.mTimeInterval;
            }

            //batch an effect which triggers every nth times

            if ((pRuneEffect.mI % 5 == 0 || pRuneEffect.mIDRunesToRemove <= 0))
            {
                bool lTriggeredEffect = (bool)pRuneEffect.mPrivateData;
                
                lTriggeredEffect = true;
                pRuneEffect.mPrivateData = lTriggeredEffect;
                // Gives the triggered modifiers five intervals (1 s by default) before the next
                // spawn.
                pRuneEffect.mTimer = 5f * pRuneEffect.mTimeInterval;


                RuneSpawner.TriggerSpecialModifiers();

                // Releases one held pause per trigger, so pauses and resumes between triggers stay
                // balanced.
                if (pRuneEffect.mStartX > 0)
                {
                    RuneSwapAndMatch.ToggleAutoMatch(true);
                    pRuneEffect.mStartX -= 1;
                }
            }
        }
    }

    /// <summary>
    /// After 0.1 s, hits the chosen square. It is flipped unless BLOCKED or NONE, and any rune on
    /// it explodes without the state and destroyability checks the other effects use.
    /// </summary>
    void UpdateUseTrident(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            int lY = pRuneEffect.mStartY;
            int lX = pRuneEffect.mStartX;

            if (lY < 0 || lX < 0 || lY > 13 || lX > 18)
            {
                return;
            }
            Square lSquare = pBoard[lY, lX];

            if(lSquare.mType != SquareType.BLOCKED && lSquare.mType != SquareType.NONE)
            {
                BoardManager.FlipSquare(lSquare);
            }

            if(lSquare.mRune != null)
            {
                lSquare.mRune.SetProps((uint)Rune.PropBits.Exploding);
                lSquare.mRune.Disappear();

                // Lightning targets the rune's own target position, read after Disappear is
                // called.
                GameEventManagerIc.EnqueueEvent("CallLightning", lSquare.mRune.mRuneData.mPosTarget);
            }

            pRuneEffect.mState = -1;
        }
    }

    /// <summary>
    /// Three phases. Phase 0 flies every normal rune to a common point. Phase 1 sends each one to a
    /// random recorded square, using each square once. Phase 2 finishes. Flight time scales with
    /// distance: the 0.6 s base times distance/383, so 383 units take 0.6 s and 766 take 1.2 s.
    /// </summary>
    void UpdateUseShuffle(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if (pRuneEffect.mTimer <= 0)
        {
            if(pRuneEffect.mI == 0)
            {
                float lTimeAnim = 0.6f;
                pRuneEffect.mI += 1;
                // Set before the loop because each flight time below is computed from mTimer.
                pRuneEffect.mTimer = lTimeAnim;

                // Gathering point in the rune's local coordinates, the parent space of
                // transform.localPosition.
                Vector3 lOrigin = new Vector3(-20f, 64f, 0);
           
                Vector2 lPos2 = new Vector2(lOrigin.x,lOrigin.y);

                List<SquareInfo> lPositions = new List<SquareInfo>();

                Square[,] lBoard = BoardManager.GetBoardGrid();
                int lRows = lBoard.GetLength(0);
                int lCols = lBoard.GetLength(1);

                for (int row = 0; row < lRows; ++row)
                {
                    for (int col = 0; col < lCols; ++col)
                    {
                        Square lSquare = lBoard[row, col];

                        if (!HelpersGame.SquareCanHaveRunes(lSquare) || lSquare.mRune == null)
                        {
                            continue;
                        }

                        Rune lRune = lSquare.mRune;

                        // Only normal runes join the shuffle. Their squares become both the
                        // sources and the destinations, so the set of occupied squares is
                        // unchanged.
                        if(lRune.mRuneData.mState == Rune.State.Normal)
                        {
                            lPositions.Add(new SquareInfo(lSquare, row, col));

                            Vector3 lPos = lRune.gameObject.transform.localPosition;
                            float lDist = (lPos - lOrigin).magnitude;

                            Vector3[] lArr = MathHelper.GetPointsOnArc(new Vector2(lPos.x, lPos.y), lPos2, lDist, 10, 0, 0f);

                            float lTimeBackwards = pRuneEffect.mTimer * (lDist / 383f);

                            lRune.MoveOnPath(lArr, lTimeBackwards);
                            // Marked as moving so other effects, which require Normal state, leave
                            // these runes alone during the shuffle.
                            lRune.mRuneData.mState = Rune.State.AnimatingMove;

                            if(lTimeAnim < lTimeBackwards)
                            {
                                lTimeAnim = lTimeBackwards;
                            }
                        }
                    }
                }

                // Waits for the longest flight plus 0.6 s before scattering.
                pRuneEffect.mTimer = lTimeAnim + 0.6f;
                pRuneEffect.mPrivateData = lPositions;

                GameEventManagerIc.EnqueueEvent("ShuffleEffects", new Vector2(0, 0));

                return;
            }
            else if (pRuneEffect.mI == 1)
            {
                float lTimeAnim = 0.6f;
                pRuneEffect.mI += 1;
                pRuneEffect.mTimer = lTimeAnim;

                List<SquareInfo> lPositions = (List<SquareInfo>)pRuneEffect.mPrivateData;

                List<SquareInfo> lNewPositions = new List<SquareInfo>();
                lNewPositions.AddRange(lPositions);

                // Runes are read from their squares before any placement, so index i keeps
                // referring to the rune first recorded at lPositions[i] whatever PlaceRuneAt does
                // to the squares.
                List<Rune> lRunes = new List<Rune>();
                for(int i = 0; i < lPositions.Count; ++i)
                {
                    lRunes.Add(lPositions[i].mSquare.mRune);
                }

                for(int i = 0; i < lPositions.Count; ++i)
                {
                    SquareInfo lSquareInfo = lPositions[i];

                    // Drawing from a shrinking pool without replacement gives a random
                    // permutation: each recorded square receives exactly one rune.
                    int lRIndex = UnityEngine.Random.Range(0, lNewPositions.Count);

                    SquareInfo lRSquareInfo = lNewPositions[lRIndex];

                    Rune lRune = lRunes[i];

                    Vector3 lPos = lRune.gameObject.transform.localPosition;
                    Vector3 lRPos = lRSquareInfo.mSquare.gameObject.transform.localPosition;
                    float lDist = (lPos - lRPos).magnitude;

                    Vector3[] lArr = MathHelper.GetPointsOnArc(new Vector2(lPos.x, lPos.y), new Vector2(lRPos.x, lRPos.y), lDist, 10, 0, lPos.z);

                    // Flight time again comes from the 0.6 s base times distance/383; runes now
                    // start from the gathering point.
                    float lTimeBackwards = pRuneEffect.mTimer * (lDist / 383f);

                    lRune.mRuneData.mPosTarget = lRPos;
                    lRune.MoveOnPath(lArr, lTimeBackwards);
                    lRune.mRuneData.mState = Rune.State.AnimatingMove;

                    // A rune that draws its own square only flies back and is not placed again.
                    if (lSquareInfo.mSquare != lRSquareInfo.mSquare)
                    {
                        RuneSpawner.PlaceRuneAt(lRSquareInfo.mY, lRSquareInfo.mX, lRune, true, lTimeBackwards);
                    }

                    lNewPositions.RemoveAt(lRIndex);

                    if(lTimeAnim < lTimeBackwards)
                    {
                        lTimeAnim = lTimeBackwards;
                    }

                }

               
                // Finishes after the longest flight plus 0.1 s.
                pRuneEffect.mTimer = lTimeAnim + 0.1f;

               

                return;
            }
            else if(pRuneEffect.mI == 2)
            {
                pRuneEffect.mI += 1;
                pRuneEffect.mState = -1;
            }
        }
    }

    /// <summary>
    /// Same neighbour flip as UpdateFlipObstructors, fired 0.3 s after an exploder square is
    /// flipped clear; the last ApplyFlipEffect argument is true here instead of false.
    /// </summary>
    void UpdateSquareEffectExploder(Square[,] pBoard, ref RuneEffect pRuneEffect, float pDt)
    {
        pRuneEffect.mTimer -= pDt;

        if(pRuneEffect.mTimer <= 0)
        {
            int lDir = 0;

            //directions to turn to

            for (int j = -1; j < 2; ++j)
            {
                for (int k = -1; k < 2; ++k)
                {
                    if ((j == -1 && k == 0) ||
                        (j == 0 && k == -1) ||
                        (j == 0 && k == 1) ||
                        (j == 1 && k == 0))
                    {
                        int lY = j + pRuneEffect.mStartY;
                        int lX = k + pRuneEffect.mStartX;

                        if (lY < 0 || lX < 0 || lY > 13 || lX > 18)
                        {
                            continue;
                        }

                        lDir = 0;

                        if (k == -1)
                        {
                            lDir = 3;
                        }
                        else if (k == 1)
                        {
                            lDir = 1;
                        }
                        else if (j == 1)
                        {
                            lDir = 2;
                        }

                        HelpersGame.ApplyFlipEffect(pBoard[lY, lX], lDir, true, true, true);
                    }
                }
            }

            pRuneEffect.mState = -1;
        }
    }
}
