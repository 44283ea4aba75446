/*
 * Keeps the current mini-game's play statistics up to date and copies them into the player's save
 * data when a level ends. Event handlers registered in Start turn gameplay events (card matches,
 * jigsaw drops and placements, slider moves, board clears) into moves, score and progress toward
 * the one-star goal. Update adds play time each unpaused gameplay frame and recalculates the star
 * rating from that progress. The rating is stored as a float in the shared play-stats object,
 * which the HUD reads to draw its bar. _InitWinStats must set the one-star goal before play,
 * because it is the divisor for the rating. The static wrappers then route win and loss results
 * into the save data.
 */
using UnityEngine;
using System.Linq;
using System;

public class MiniGamePlaystatsManager : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake and used by the static wrappers at the bottom, so those wrappers need a live
    /// instance whose Awake has already run.
    /// </summary>
    private static MiniGamePlaystatsManager _mInstance = null;

    void Awake()
    {
        _mInstance = this;
    }

    // Use this for initialization
    void Start ()
    {
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // Play time and stars only advance during active, unpaused gameplay, so time spent in the
	    // pause dialog does not count against the player.
	    if( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay &&
            !MiniGameManager.IsPaused() )
        {
            UpdatePlayStats(Time.deltaTime);
        }
	}

    private void AddEventHandlers()
    {
        // Every event routes to the same handler, which tells them apart by event type;
        // RemoveEventHandlers must unregister the same list on destroy.
        GameEventManagerIc.AddHandler("MemoryCardsMatched", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("MemoryCardsNotMatched", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("JigsawPieceDropped", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("JigsawPiecePlaced", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("SliderMoved", PlayStatsEventHandler);
        
        GameEventManagerIc.AddHandler("MemoryGameCleared", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("JigsawGameCleared", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("SliderGameCleared", PlayStatsEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("MemoryCardsMatched", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("MemoryCardsNotMatched", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("JigsawPieceDropped", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("JigsawPiecePlaced", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("SliderMoved", PlayStatsEventHandler);
        
        GameEventManagerIc.RemoveHandler("MemoryGameCleared", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("JigsawGameCleared", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("SliderGameCleared", PlayStatsEventHandler);
    }


    /// <summary>
    /// Move events add one move, and successful actions also add 10000 points and one step toward
    /// the one-star goal. Clear events add bonus score and can raise the rating to three stars.
    /// Each branch checks that the game manager exists before touching the shared stats.
    /// </summary>
    private void PlayStatsEventHandler ( GameEventIc pEvent )
    {
        if ( pEvent.mEventType == "MemoryCardsMatched" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mMoves += 1;
                lStats.mScore += 10000;
                // Progress stops at the goal, so the ratio in UpdateStars never goes above 1 from
                // matches alone.
                if (lStats.mOneStarActionsDone < lStats.mOneStarActions) {
                    lStats.mOneStarActionsDone++;
                }
                // Raised after every stat change that could affect an achievement, so listeners
                // can re-check their goals.
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        }
        else if ( pEvent.mEventType == "MemoryCardsNotMatched" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mMoves += 1;
            }
        }
        else if ( pEvent.mEventType == "JigsawPieceDropped" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mMoves += 1;
            }
        }
        else if ( pEvent.mEventType == "JigsawPiecePlaced" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mMoves += 1;
                lStats.mScore += 10000;
                if ( lStats.mOneStarActionsDone < lStats.mOneStarActions )
                {
                    lStats.mOneStarActionsDone++;
                }
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        } 
        else if ( pEvent.mEventType == "SliderMoved" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mMoves++;
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        } 
        else if ( pEvent.mEventType == "SliderGameCleared" )
        {
            // A slider clear always fills progress, sets exactly two stars, and then adds a third
            // if the board was solved in under 180 seconds of play.
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mScore += 200000;

                if ( lStats.mOneStarActionsDone < lStats.mOneStarActions )
                {
                    lStats.mOneStarActionsDone = lStats.mOneStarActions;
                }

                lStats.mStars = 2;
                if( (int)lStats.mStars == 2 &&
                   ( lStats.mPlayTimer < 180f ) )
                {
                    lStats.mStars++;
                }
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        }
        else if ( pEvent.mEventType == "MemoryGameCleared" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mScore += 10000;
                // Memory and jigsaw clears only grant the third star if UpdateStars has already
                // reached two. For example, a clear at 150 seconds with stars at 2.0 gives 3; with
                // stars at 1.6 it gives nothing.
                if( (int)lStats.mStars == 2 &&
                   ( lStats.mPlayTimer < 180f ) )
                {
                    lStats.mStars++;
                }
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        }
        else if ( pEvent.mEventType == "JigsawGameCleared" )
        {
            if ( GameManagerIc.IsInstantiated() ) 
            {
                PlayStatsIc lStats = GameManagerIc.GetPlayStats();
                lStats.mScore += 10000;
                if( (int)lStats.mStars == 2 &&
                   ( lStats.mPlayTimer < 180f ) )
                {
                    lStats.mStars++;
                }
                GameEventManagerIc.EnqueueEvent("UpdateAchievement","");
            }
        }
    }


    /// <summary>
    /// Play time uses the frame delta directly; power-use time runs in both gameplay and the win
    /// display.
    /// </summary>
    private void UpdatePlayStats(float pDt)
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();

        if ( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay )
        {
            lStats.mPlayTimer += Time.deltaTime;
        }

        if ( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay || MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.WinDisplay )
        {
            lStats.mPlrSaveData.mPlayerStats.mTimeSinceLastPowerUse += pDt;
            
            
            UpdateStars ();
        }
    }

    /// <summary>
    /// The rating is done / goal. For example, 9 of 15 memory matches gives 0.6, and 12 of 15 gives
    /// 0.8, which is at or above 0.75 and so becomes 2. Once the truncated value is 2, the rating
    /// is left alone so a clear bonus can build on it.
    /// </summary>
    public void UpdateStars ()
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();

        if ((int)lStats.mStars == 2) {
            return;
        }
            
        lStats.mStars = (float)lStats.mOneStarActionsDone / (float)lStats.mOneStarActions;

        //clamps it down back to 2 stars
        if ( lStats.mStars >= 0.75f )
        {
            lStats.mStars = 2;
        }
    }


    /// <summary>
    /// Must run before stars are computed, since the goal set here is the divisor in UpdateStars.
    /// Memory needs 15 matches on difficulty 1 and 12 otherwise; jigsaw needs 16 and slider 14.
    /// Each win awards 10 essence.
    /// </summary>
    public void _InitWinStats()
    {
        if ( !GameManagerIc.IsInstantiated() ) { return; }

        LevelData lLevel = MiniGameManager.GetLevelData();

        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        lStats.mStarEssenceOnBoard = 0;
        lStats.mStarEssenceObtained = 10;


        if ( lLevel.mGamePlayMode == GameTypes.MEMORY )
        {
            lStats.mOneStarActions = GameManagerIc.GetCurDifficulty() == 1 ? 15 : 12;
        }
        else if ( lLevel.mGamePlayMode == GameTypes.JIGSAW )
        {
            lStats.mOneStarActions = 16;
        }
        else if ( lLevel.mGamePlayMode == GameTypes.SLIDER )
        {
            lStats.mOneStarActions = 14;
        }
    }

    /// <summary>
    /// Merges this run into the saved per-level record. Stars, score and best time only improve,
    /// while moves, play time and counters add up. The list is padded with empty records so the
    /// current level index always exists.
    /// </summary>
    public void _CopyStatsToSaveGameOnWin()
    {
        if ( !GameManagerIc.IsInstantiated() ) { return; }
        int lCurLevel = GameManagerIc.GetCurrentLevel();

        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        // Stores the highest level index reached, not a running count.
        if ( lCurLevel >= lStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted)
        {
            lStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted = lCurLevel;
        }

        lStats.mPlrSaveData.mResources[(int)GamePlayRes.ESSENCE] += lStats.mStarEssenceObtained;

        while ( lStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= lCurLevel )
        {
            lStats.mPlrSaveData.mPlayerStats.mLevelStats.Add(new PlayerStatsPerLevel(0));
        }
        PlayerStatsPerLevel lPlrStat = lStats.mPlrSaveData.mPlayerStats.mLevelStats[lCurLevel];
        lPlrStat.mMoves = lStats.mMoves;
        // The first-play flag is recorded once and then cleared, so later wins of the same session
        // are not marked as the first play.
        lPlrStat.mPlayStartedHere = lStats.mFirstPlay;
        lStats.mFirstPlay = false;

        lPlrStat.mCountSwipeMatches += lStats.mMoves;

        if (lPlrStat.mStars < (int)lStats.mStars)
        {
            lPlrStat.mStars = (int)lStats.mStars;
        }
        Debug.LogFormat("Level Stats lvl = {0}, mstars = {1}", 
            lCurLevel, lPlrStat.mStars);
            

        if (lPlrStat.mScore < lStats.mScore)
        {
            lPlrStat.mScore = lStats.mScore;
        }

        // A saved best time of 0.1 seconds or less is treated as unset, so the first win always
        // records its time.
        if(lPlrStat.mBestPlayTime <= 0.1f || lStats.mPlayTimer < lPlrStat.mBestPlayTime)
        {
            lPlrStat.mBestPlayTime = lStats.mPlayTimer;
        }
        lPlrStat.mTotalPlayTime += lStats.mPlayTimer;

        // The updated record is stored back into the list at the level's index.
        lStats.mPlrSaveData.mPlayerStats.mLevelStats[lCurLevel] = lPlrStat;
        lStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += lStats.mPlayTimer;

        LevelData lLevel = MiniGameManager.GetLevelData();
        if ( lLevel.mLoseCond == GameLoseCondition.NONE ||
            lLevel.mLoseCond == GameLoseCondition.MOVES )
        {
            int lMaxMoves = (int)lLevel.mLoseVals[0];
            int lMovesUsed = lStats.mMoves;
            // Counts wins with more than five moves to spare. For example, a 30-move limit with 22
            // moves used leaves 8, which counts.
            if(lMaxMoves - lMovesUsed > 5)
            {
                lStats.mPlrSaveData.mPlayerStats.mCountGamesWith5MovesRemaining += 1;
            }
        }
        else if(lLevel.mLoseCond == GameLoseCondition.TIMED)
        {
            float lTimeLeft = lLevel.mLoseVals[1] - lStats.mPlayTimer;
            // For timed levels the spare time is divided by 20 seconds before comparing with 5, so
            // more than 100 seconds must remain. For example, a 180-second limit finished at 60
            // seconds leaves 120, and 120/20 = 6 counts.
            if((lTimeLeft/20) > 5)
            {
                lStats.mPlrSaveData.mPlayerStats.mCountGamesWith5MovesRemaining += 1;
            }
        }

        // Level indices start at 0, so winning the last level of the level set counts as
        // completing the game.
        if (lCurLevel >= LevelDataMananger.GetLevelSetNumLevels(GameManagerIc.GetLevelFilePath())-1) // if you've beaten the whole world
        {
            lStats.mPlrSaveData.mPlayerStats.mCountGameCompleted += 1;
        }
    }

    /// <summary>
    /// A loss only adds a loss and play time to the level record. Stars, score and best time are
    /// untouched.
    /// </summary>
    public void _CopyStatsToSaveGameOnLoss()
    {
         if ( !GameManagerIc.IsInstantiated() ) { return; }

        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        int lCurLevel = GameManagerIc.GetCurrentLevel();
        while ( lStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= lCurLevel )
        {
            lStats.mPlrSaveData.mPlayerStats.mLevelStats.Add(new PlayerStatsPerLevel(0));
        }
        PlayerStatsPerLevel lPlrStat = lStats.mPlrSaveData.mPlayerStats.mLevelStats[lCurLevel];
        lPlrStat.mLosses += 1;

        lPlrStat.mTotalPlayTime += lStats.mPlayTimer;

        lStats.mPlrSaveData.mPlayerStats.mLevelStats[lCurLevel] = lPlrStat;
        lStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += lStats.mPlayTimer;
    }

    private void _IncrementStarActions () {
        if (!GameManagerIc.IsInstantiated ()) {
            return;
        }
        PlayStatsIc lStats = GameManagerIc.GetPlayStats ();
        // This bypasses the cap used in the event handler, so done can pass the goal and push the
        // ratio in UpdateStars above 1.
        lStats.mOneStarActionsDone += 1;
        UpdateStars ();
    }


    /// <summary>
    /// Static entry points for other systems; each one calls through the instance set in Awake.
    /// </summary>
    public static void InitWinStats() { _mInstance._InitWinStats(); }
    public static void CopyStatsToSaveGameOnWin() { _mInstance._CopyStatsToSaveGameOnWin(); }
    public static void CopyStatsToSaveGameOnLoss() { _mInstance._CopyStatsToSaveGameOnLoss(); }
    public static void IncrementStarActions () {_mInstance._IncrementStarActions();}
}
