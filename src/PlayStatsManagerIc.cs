/*
 * Tracks score, moves, timers and star progress for the level in play, and writes them into the
 * player's save data. Handlers registered in Start react to gameplay events posted through
 * GameEventManagerIc: they add points, count moves and advance mOneStarActionsDone toward the
 * target that InitWinStats sets from the level data. Update advances timers only while play is
 * active and unpaused, and it recomputes the star rating from that progress. All of this state
 * lives in the shared PlayStatsIc object from GameManagerIc. At the end of a level, one of the
 * copy methods merges it into the per-level and lifetime stats.
 */
using System;

using UnityEngine;


public class PlayStatsManagerIc : MonoBehaviour
{
	// Delay in Score Reduction from 2x to 1x
	public float ScoreCoolDownInterval = 12.0f;

	////////////////////////////////////////////////

	static PlayStatsManagerIc _mInstance;

	public GameObject mLoseCondition;

	/// <summary>
	/// Chooses which state source, MiniGameManager or PlayHandler, gates updates. It also changes
	/// how the match score and stars are computed.
	/// </summary>
	public bool mIsMiniGame = false;

	////////////////////////////////////////////////

	void Awake()
	{
		// The static wrappers at the end of the class call through this instance.
		_mInstance = this;
	}

	void Start()
	{
		// Registration here and removal in OnDestroy use the same event names, so both lists must
		// be changed together.
		AddEventHandlers();
	}

	void OnDestroy()
	{
		RemoveEventHandlers();
	}
	
	void Update()
	{
		if( mIsMiniGame )
		{
			if( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay && !MiniGameManager.IsPaused() )
				UpdatePlayStats( Time.deltaTime );
		}
		else
		{
			if( PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay && !GameManagerIc.IsGamePaused() )
				UpdatePlayStats( Time.deltaTime );
		}
	}
	
	void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler( "MatchMadeOnSwipe", PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "MatchMadeAuto",    PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "RuneRemoved",      PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "SquareFlipped",    PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "SquareFlippedClear",    PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "TridentUsed",      PlayStatsEventHandler );
		GameEventManagerIc.AddHandler( "ShuffleUsed",      PlayStatsEventHandler );

		GameEventManagerIc.AddHandler( "MemoryCardsMatched",    PlayStatsEventHandler );
	    GameEventManagerIc.AddHandler( "MemoryCardsNotMatched", PlayStatsEventHandler );

        GameEventManagerIc.AddHandler( "JigsawPieceDropped", PlayStatsEventHandler );
        GameEventManagerIc.AddHandler( "JigsawPiecePlaced",  PlayStatsEventHandler );

        GameEventManagerIc.AddHandler( "SliderMoved",        PlayStatsEventHandler );

        GameEventManagerIc.AddHandler( "MemoryGameCleared",  PlayStatsEventHandler );
        GameEventManagerIc.AddHandler( "JigsawGameCleared",  PlayStatsEventHandler );
        GameEventManagerIc.AddHandler( "SliderGameCleared",  PlayStatsEventHandler );
    }

    void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler( "MatchMadeOnSwipe", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "MatchMadeAuto", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "RuneRemoved", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "SquareFlipped", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "SquareFlippedClear", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "TridentUsed", PlayStatsEventHandler );
		GameEventManagerIc.RemoveHandler( "ShuffleUsed", PlayStatsEventHandler );

		GameEventManagerIc.RemoveHandler( "MemoryCardsMatched", PlayStatsEventHandler );
	    GameEventManagerIc.RemoveHandler( "MemoryCardsNotMatched", PlayStatsEventHandler );

        GameEventManagerIc.RemoveHandler( "JigsawPieceDropped", PlayStatsEventHandler );
	    GameEventManagerIc.RemoveHandler( "JigsawPiecePlaced",  PlayStatsEventHandler );

		GameEventManagerIc.RemoveHandler( "SliderMoved",        PlayStatsEventHandler );

        GameEventManagerIc.RemoveHandler( "MemoryGameCleared", PlayStatsEventHandler );
	    GameEventManagerIc.RemoveHandler( "JigsawGameCleared", PlayStatsEventHandler );
	    GameEventManagerIc.RemoveHandler( "SliderGameCleared", PlayStatsEventHandler );
    }
	
	/// <summary>
	/// A main-game match of 5 runes scores 500 plus a bonus of (5-3)*100, giving 700, and a 2x
	/// multiplier makes it 1400. In mini games there is no bonus, so the same match scores 500
	/// times the multiplier.
	/// </summary>
	int GetMatchScore( int pMatchCount = 0, int pRuneID = 0 )
	{
		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
		
		int aScore = pMatchCount * 100; // Each rune = 100pts	
		
		if( mIsMiniGame == true )
		{
			aScore *= aPlayStats.mScoreMultiplier;
			return aScore;
		}
		if( pMatchCount > 3 )
			aScore += ( pMatchCount - 3 ) * 100; // 100 bonus pts for each rune > 3	

		aScore *= aPlayStats.mScoreMultiplier;
		return aScore;
	}


	void PlayStatsEventHandler( GameEventIc pEvent )
	{
		if( pEvent.mEventType == "MatchMadeOnSwipe" )
		{
			RuneMatchResult aMatchResult = (RuneMatchResult)pEvent.mEventData;
			
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			
			// Overwritten with the latest swipe's size, not summed.
			aPlayStats.mSwipeMatchCount = aMatchResult.mMatchCount;
			aPlayStats.mPlrSaveData.mPlayerStats.mCountSwipeMatches++;

			int aMatchedRuneId = HelpersGame.GetMatchedRuneID( aMatchResult );
			aPlayStats.mScore += GetMatchScore( aMatchResult.mMatchCount, aMatchedRuneId );
			
			if( aPlayStats.mPlrSaveData.mPlayerStats.mCountMaxRunesInaSingleMatch < aMatchResult.mMatchCount )
				aPlayStats.mPlrSaveData.mPlayerStats.mCountMaxRunesInaSingleMatch = aMatchResult.mMatchCount;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
		else
		if( pEvent.mEventType == "MatchMadeAuto" )
		{
			RuneMatchResult aMatchResult = (RuneMatchResult)pEvent.mEventData;
			
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			
			// Each auto match extends the chain count and restarts the 2 s window that
			// UpdatePlayStats counts down.
			aPlayStats.mAutoMatchCount++;

			aPlayStats.mTimerAutoMatchTimeout = 2.0f;
			aPlayStats.mPlrSaveData.mPlayerStats.mCountAutoMatches++;

			int aMatchedRuneId = HelpersGame.GetMatchedRuneID( aMatchResult );
			aPlayStats.mScore += GetMatchScore( aMatchResult.mMatchCount, aMatchedRuneId );

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
		else
		if( pEvent.mEventType == "RuneRemoved" )
		{
			Rune.RuneData aRuneData = (Rune.RuneData)pEvent.mEventData;
			
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			
			if( ( aRuneData.mFlags & (uint)Rune.RuneFlags.BOMB ) == (uint)Rune.RuneFlags.BOMB )
			{
				// Count blast
				aPlayStats.mPlrSaveData.mPlayerStats.mCountBombBlasted++;
			}

            // Queued before the gold check below, so a non-coin gold rune still triggers an
            // achievement update.
            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );

            // A gold rune without the coin property returns here. It adds nothing to the rune
            // counts or star progress.
            if( aRuneData.mRuneID == (int)Rune.RuneId.GOLD )
			{
				// Count only 'coin' runes
				if( ( aRuneData.mProps & (uint)Rune.RuneProp.TYPE_COIN ) != (uint)Rune.RuneProp.TYPE_COIN )
					return;
			}
			else
			if( aRuneData.mRuneID == (int)Rune.RuneId.STAR )
			{
				// The multiplier doubles on each star rune (1, 2, 4 and so on), and the cooldown
				// restarts each time.
				aPlayStats.mScoreMultiplier *= 2;
				aPlayStats.mScoreMultiplierTimer = ScoreCoolDownInterval;
			}

			// The first removal of a rune id inserts zero, so that the increment below has a key
			// to work on.
			if( !aPlayStats.mRunesMatchedCount.ContainsKey( aRuneData.mRuneID ) )
				aPlayStats.mRunesMatchedCount[aRuneData.mRuneID] = 0;
				
			aPlayStats.mRunesMatchedCount[aRuneData.mRuneID]++;

			// Only ids placed in this table by _InitWinStats are decremented. No lower bound is
			// applied.
			if( aPlayStats.mRunesCountToWin.ContainsKey( aRuneData.mRuneID ) )
				aPlayStats.mRunesCountToWin[aRuneData.mRuneID]--;

			LevelData ld = PlayHandler.GetLevelData();
			if( ld.mWinningCond == GameWinningCondition.MAKE_RUNE_FALL 
				|| ld.mWinningCond == GameWinningCondition.MATCH_RUNES )
			{
				// For rune goals, only runes listed in the win table count, and progress stops
				// growing at mOneStarActions.
				if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
				{
					if( aPlayStats.mRunesCountToWin.ContainsKey( aRuneData.mRuneID ) )
						aPlayStats.mOneStarActionsDone++;
				}

			}
			else
			if( ld.mWinningCond == GameWinningCondition.REACH_SCORE )
			{
				// For score goals, progress is the score itself. The cap check runs before the
				// assignment, so one large gain can carry the value past the threshold.
				if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
					aPlayStats.mOneStarActionsDone = aPlayStats.mScore;
			}
		}
		else
		if( pEvent.mEventType == "SquareFlipped" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

			aPlayStats.mScore += 10000; // Each clear is 10000 points

			LevelData ld = PlayHandler.GetLevelData();
			if( ld.mWinningCond == GameWinningCondition.REACH_SCORE )
			{
				if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
					aPlayStats.mOneStarActionsDone = aPlayStats.mScore;
			}

		}
		else
		if( pEvent.mEventType == "SquareFlippedClear" )
		{
			// The payload is expected to be an object array holding the square type and then the
			// square. It is forwarded unchanged below.
			object[] aData = pEvent.mEventData as object[];
			SquareType aSquareType = (SquareType)aData[0];
			Square aSquare = (Square)aData[1];
			
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

			LevelData ld = PlayHandler.GetLevelData();
			// For clear-all-tiles levels, each cleared tile counts as one star action.
			if( ld.mWinningCond == GameWinningCondition.CLEAR_ALL_TILES )
			{
				if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
					aPlayStats.mOneStarActionsDone++; //this is tiles cleared in all tiles win condition case
			}

			if( aSquareType == SquareType.STAR_ESSENCE )
			{
				aPlayStats.mStarEssenceObtained++; // because the square is now showing a gold essence instead of colour. Cant count in the beginning.
				GameEventManagerIc.EnqueueEvent( "ApplyTileEffect", pEvent.mEventData );
			}
		}
		else
		if( pEvent.mEventType == "TridentUsed" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

			aPlayStats.mPlrSaveData.mPlayerStats.mTridentUsageCount++;
			// Resetting this restarts the idle-power timer that UpdatePlayStats advances.
			aPlayStats.mPlrSaveData.mPlayerStats.mTimeSinceLastPowerUse = 0;
		}
		else
		if( pEvent.mEventType == "ShuffleUsed" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

			aPlayStats.mPlrSaveData.mPlayerStats.mShuffleUsageCount++;
			aPlayStats.mPlrSaveData.mPlayerStats.mTimeSinceLastPowerUse = 0;
		}
		else
		if( pEvent.mEventType == "MemoryCardsMatched" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

			// A matched pair counts as a move, earns 10000 points and adds one star action.
			aPlayStats.mMoves++;
			aPlayStats.mScore += 10000;
	        if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
				aPlayStats.mOneStarActionsDone++;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );

        }
		else
		if( pEvent.mEventType == "MemoryCardsNotMatched" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			aPlayStats.mMoves += 1;
		}
        else
		if( pEvent.mEventType == "JigsawPieceDropped" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			aPlayStats.mMoves += 1;
		}
        else
		if( pEvent.mEventType == "JigsawPiecePlaced" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			aPlayStats.mMoves += 1;
			aPlayStats.mScore += 10000;
	        if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
				aPlayStats.mOneStarActionsDone++;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
		else
		if( pEvent.mEventType == "SliderMoved" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			aPlayStats.mMoves += 1;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
        else
		if( pEvent.mEventType == "JigsawGameCleared" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
            aPlayStats.mScore += 10000;

            // A third star is granted only when the player already has 2 stars and finished within
            // 180 seconds of play time.
            if( aPlayStats.mStars == 2 && aPlayStats.mPlayTimer < 180 )
                aPlayStats.mStars += 1;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
		else
		if( pEvent.mEventType == "SliderGameCleared" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
			// Clearing the slider forces full progress and 2 stars, so the third star depends only
			// on the 180 s time check.
			aPlayStats.mScore += 200000;
	        if( aPlayStats.mOneStarActionsDone < aPlayStats.mOneStarActions )
				aPlayStats.mOneStarActionsDone = aPlayStats.mOneStarActions;
            aPlayStats.mStars = 2;

            if( aPlayStats.mStars == 2 && aPlayStats.mPlayTimer < 180 )
                aPlayStats.mStars += 1;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
		else
		if( pEvent.mEventType == "MemoryGameCleared" )
		{
			PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
            aPlayStats.mScore += 10000;

            if( aPlayStats.mStars == 2 && aPlayStats.mPlayTimer < 180 )
                aPlayStats.mStars += 1;

            GameEventManagerIc.EnqueueEvent( "UpdateAchievement", "" );
        }
	}

	/// <summary>
	/// Advances per-frame timers. The auto-match chain resets after 12 s in total or after 2 s with
	/// no new auto match, whichever comes first.
	/// </summary>
	void UpdatePlayStats( float pDt )
	{
		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
		
		if( aPlayStats.mAutoMatchCount > 0 )
		{
			aPlayStats.mTimerAutoMatchTotal += pDt;
			
			aPlayStats.mTimerAutoMatchTimeout -= pDt;
			if( aPlayStats.mTimerAutoMatchTotal >= 12.0f || aPlayStats.mTimerAutoMatchTimeout <= 0 )
			{
				aPlayStats.mTimerAutoMatchTotal = 0;
				aPlayStats.mTimerAutoMatchTimeout = 2.0f;
				
				aPlayStats.mAutoMatchCount = 0;
			}
		}
		
		if( aPlayStats.mScoreMultiplier > 1 )
		{
			aPlayStats.mScoreMultiplierTimer -= pDt;
			if( aPlayStats.mScoreMultiplierTimer <= 0 )
			{
				// Halves the multiplier each time the cooldown runs out. The clamp keeps it from
				// dropping below 1.
				aPlayStats.mScoreMultiplier /= 2;
				if( aPlayStats.mScoreMultiplier < 1 )
					aPlayStats.mScoreMultiplier = 1;

				aPlayStats.mScoreMultiplierTimer = ScoreCoolDownInterval;
			}
		}
		
		// mPlayTimer grows only in GamePlay. The idle-power timer and star refresh are also
		// allowed during WinDisplay.
		if( mIsMiniGame )
		{
			if( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay )
				aPlayStats.mPlayTimer += Time.deltaTime;
		
			if( MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay || MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.WinDisplay  )
			{
				aPlayStats.mPlrSaveData.mPlayerStats.mTimeSinceLastPowerUse += pDt;

				UpdateStars();
			}
		}
		else
		{
			PlayHandler.PlayState aPlayState = PlayHandler.GetPlayState();

			if( aPlayState == PlayHandler.PlayState.GamePlay )
				aPlayStats.mPlayTimer += Time.deltaTime;
			
			if( aPlayState == PlayHandler.PlayState.GamePlay || aPlayState == PlayHandler.PlayState.WinDisplay )
			{
				aPlayStats.mPlrSaveData.mPlayerStats.mTimeSinceLastPowerUse += pDt;

				UpdateStars();
			}
		}
	}
	
	/// <summary>
	/// Mini games use a 2-star scale: with a target of 12, doing 9 gives 0.75, which snaps to 2,
	/// and once the rating reaches 2 it is not recomputed. Main levels show a fractional rating
	/// below 1. Above the target, each extra star needs double the previous step, starting at 5.
	/// With a target of 20 and 32 done, 12 extra minus 5 gives 2 stars, leaving 7 against a step of
	/// 10, so the rating is 2.7. The result is capped at 3.
	/// </summary>
	public void UpdateStars()
	{
		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

		if( mIsMiniGame )
		{
			// For Mini Games: current star rating out of 2.

			if( aPlayStats.mStars == 2 )
				return;
			
			aPlayStats.mStars = (float)aPlayStats.mOneStarActionsDone / (float)aPlayStats.mOneStarActions;
			if( aPlayStats.mStars >= 0.75f )
				aPlayStats.mStars = 2;
                
            return;
		}
		
		aPlayStats.mStars = (float)aPlayStats.mOneStarActionsDone / (float)aPlayStats.mOneStarActions;
		if( aPlayStats.mStars >= 1 )
		{
			float aStep = 5;
			float aActionsAboveBase = aPlayStats.mOneStarActionsDone - aPlayStats.mOneStarActions;
			aPlayStats.mStars = 1;

			while( aActionsAboveBase > aStep )
			{
				aActionsAboveBase -= aStep;
				aPlayStats.mStars += 1;
				aStep += aStep;
			}

			if( aActionsAboveBase > 0 )
				aPlayStats.mStars += aActionsAboveBase / aStep;

			if( aPlayStats.mStars > 3 )
				aPlayStats.mStars = 3;
		}
	}


	public void _InitWinStats()
	{
		// Mini games always take the NONE branch, whatever their level data holds.
		LevelData aLevelData = mIsMiniGame == false ? PlayHandler.GetLevelData() : MiniGameManager.GetLevelData();
		GameWinningCondition aWinConditionType = mIsMiniGame == false ? aLevelData.mWinningCond : GameWinningCondition.NONE;
		int[] aWinningRuneNums = aLevelData.mWinningRuneNumber;

		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

		// Get squares to flip according to the current level data
		int aSquaresToFlip = 0;
		// Counts the squares that start unflipped. This count is used by the tile and score goals.
		for( int aI = 0; aI < aLevelData.mSquareData.Length; ++aI )
		{
			if( HelpersGame.SquareIsUnFlipped( aLevelData.mSquareData[aI].mSquareType ) )
				aSquaresToFlip++;
		}

		// Set win condition thresholds in play-stats data model
		if( aWinConditionType == GameWinningCondition.CLEAR_ALL_TILES )
		{
			aPlayStats.mOneStarActions = aSquaresToFlip;
			aPlayStats.mSquaresFlipToWin = aSquaresToFlip;

			int aStarEssenceInLevel = 0;
			for( int aI = 0; aI < aLevelData.mSquareData.Length; ++aI )
			{
				if( aLevelData.mSquareData[aI].mSquareType == SquareType.STAR_ESSENCE
						|| aLevelData.mSquareData[aI].mSquareType == SquareType.STAR_ESSENCE_COVERED )
				{
					aStarEssenceInLevel++;
				}
			}
			
			aPlayStats.mStarEssenceOnBoard = aStarEssenceInLevel;
			aPlayStats.mStarEssenceObtained = 0;
		}
		else
		if( aWinConditionType == GameWinningCondition.REACH_SCORE )
		{
			aPlayStats.mOneStarActions = aLevelData.mWinningRuneNumber[0]; // aLevelData.mWinningRuneNumber[0] = Threshold Score
			aPlayStats.mSquaresFlipToWin = aSquaresToFlip;
		}
		else
		if( aWinConditionType == GameWinningCondition.MATCH_RUNES )
		{
			aPlayStats.mOneStarActions = 0;

			// mWinningRunes and mWinningRuneNumber are parallel arrays. With runes {11, 14} and
			// counts {10, 5}, the target is 15 and each rune gets its own countdown.
			for( int aI = 0; aI < aLevelData.mWinningRunes.Length; ++aI )
			{
				aPlayStats.mOneStarActions += aWinningRuneNums[aI];
				aPlayStats.mRunesCountToWin[aLevelData.mWinningRunes[aI]] = aWinningRuneNums[aI];
			}
		}
		else
		if( aWinConditionType == GameWinningCondition.MAKE_RUNE_FALL )
		{
			aPlayStats.mOneStarActions = 0;
			
			for( int aI = 0; aI < aLevelData.mWinningRunes.Length; ++aI )
			{
				aPlayStats.mOneStarActions += aWinningRuneNums[aI];
				aPlayStats.mRunesCountToWin[aLevelData.mWinningRunes[aI]] = aWinningRuneNums[aI];
			}
		}
		else
		if( aWinConditionType == GameWinningCondition.NONE  )
		{
			// A main level with no win condition returns here and leaves the thresholds unchanged.
			if( mIsMiniGame == false )
				return;
			
			aPlayStats.mStarEssenceOnBoard = 1;
			aPlayStats.mStarEssenceObtained = 0;
		
			// Memory needs 15 actions at difficulty 1 and 12 otherwise.
			if( aLevelData.mGamePlayMode == GameTypes.MEMORY )
				aPlayStats.mOneStarActions = GameManagerIc.GetCurDifficulty() == 1 ?  15 : 12 ;
			else if( aLevelData.mGamePlayMode == GameTypes.JIGSAW )
				aPlayStats.mOneStarActions = 16;
			else if( aLevelData.mGamePlayMode == GameTypes.SLIDER )
				aPlayStats.mOneStarActions = 14;
		}
	}

	public void _CopyStatsToSaveGameOnWin()
	{
		int aLevelNum = GameManagerIc.GetCurrentLevel();
		
		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();

		// The completed-level count only ever grows to the highest level number won.
		if( aLevelNum >= aPlayStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted)
			aPlayStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted = aLevelNum;

		aPlayStats.mPlrSaveData.mResources[(int)GamePlayRes.ESSENCE] += aPlayStats.mStarEssenceObtained;

		// Pads the per-level list so that the current level number is a valid index.
		while( aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= aLevelNum )
			aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats.Add( new PlayerStatsPerLevel(0) );

		PlayerStatsPerLevel aPerLevel = aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats[aLevelNum];

		aPerLevel.mMoves = aPlayStats.mMoves;

		LevelData ld;
		if( mIsMiniGame == false )
		{
			// 11, 12, 13    Gold
			// 14, 15, 16    Wood 
			// 17, 18, 19    Stone 
			// 20, 21, 22    Iron 
			
			aPerLevel.mCountGoldCollected = 0;
			// Each matched rune in a resource group adds 10 to that resource. For example, 7
			// matches of id 12 give 70 gold. Only gold also adds to the lifetime collected
			// counter.
			for( int aI = 11; aI <= 13; ++aI )
				if( aPlayStats.mRunesMatchedCount.ContainsKey( aI ) )
				{
					int aRes = aPlayStats.mRunesMatchedCount[aI] * 10;
					
					aPlayStats.mPlrSaveData.mResources[(int)GamePlayRes.GOLD] += aRes;
				
					aPlayStats.mPlrSaveData.mPlayerStats.mCountGoldCollected += aRes;
					aPerLevel.mCountGoldCollected += aRes;
				}
				
			aPerLevel.mCountWoodCollected = 0;
			for( int aI = 14; aI <= 16; ++aI )
				if( aPlayStats.mRunesMatchedCount.ContainsKey( aI ) )
				{
					int aRes = aPlayStats.mRunesMatchedCount[aI] * 10;
					
					aPlayStats.mPlrSaveData.mResources[(int)GamePlayRes.WOOD] += aRes;
					
					aPerLevel.mCountWoodCollected += aRes;
				}
				
			aPerLevel.mCountStoneCollected = 0;
			for( int aI = 17; aI <= 19; ++aI )
				if( aPlayStats.mRunesMatchedCount.ContainsKey( aI ) )
				{
					int aRes = aPlayStats.mRunesMatchedCount[aI] * 10;
				
					aPlayStats.mPlrSaveData.mResources[(int)GamePlayRes.STONE] += aRes;
				
					aPerLevel.mCountStoneCollected += aRes;
				}
				
			aPerLevel.mCountIronCollected = 0;
			for( int aI = 20; aI <= 22; ++aI )
				if( aPlayStats.mRunesMatchedCount.ContainsKey( aI ) )
				{
					int aRes = aPlayStats.mRunesMatchedCount[aI] * 10;
				
					aPlayStats.mPlrSaveData.mResources[(int)GamePlayRes.IRON] += aRes;
				
					aPerLevel.mCountIronCollected += aRes;
				}
		}

		// The first-play flag is consumed here, so only the first win records it.
		aPerLevel.mPlayStartedHere = aPlayStats.mFirstPlay;
		
		aPlayStats.mFirstPlay = false;

		aPerLevel.mCountSwipeMatches += aPlayStats.mMoves;
		
		// Keeps the best star count. The fractional rating is truncated, so 2.7 stores as 2.
		if( aPerLevel.mStars < (int)aPlayStats.mStars )
			aPerLevel.mStars = (int)aPlayStats.mStars;
		Debug.LogFormat( "Level Stats lvl = {0}, mstars = {1}", aLevelNum, aPerLevel.mStars );
		
		if( aPerLevel.mScore < aPlayStats.mScore )
			aPerLevel.mScore = aPlayStats.mScore;
		
		// A stored best time of 0.1 s or less is treated as unset.
		if( aPerLevel.mBestPlayTime <= 0.1f || aPlayStats.mPlayTimer < aPerLevel.mBestPlayTime )
			aPerLevel.mBestPlayTime = aPlayStats.mPlayTimer;
		
		aPerLevel.mTotalPlayTime += aPlayStats.mPlayTimer;

		// The modified entry is stored back into the list.
		aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats[aLevelNum] = aPerLevel;

		aPlayStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += aPlayStats.mPlayTimer;

		// --------------------
		if( mIsMiniGame == false )
			ld = PlayHandler.GetLevelData();
		else
			ld = MiniGameManager.GetLevelData();
		
		if( ld.mLoseCond == GameLoseCondition.MOVES )
		{
			// With a 30-move limit and 22 moves used, 8 moves remain, which is more than 5, so the
			// counter increases.
			if( ( (int)ld.mLoseVals[0] - aPlayStats.mMoves ) > 5 )
				aPlayStats.mPlrSaveData.mPlayerStats.mCountGamesWith5MovesRemaining += 1;
		}
		else
		if( ld.mLoseCond == GameLoseCondition.TIMED )
		{
			// 20 turns worth of play time.
			if( ( ( ld.mLoseVals[1] - aPlayStats.mPlayTimer ) / 20.0f ) > 5 )
				aPlayStats.mPlrSaveData.mPlayerStats.mCountGamesWith5MovesRemaining += 1;
		}

		// Winning the last level of the current set counts as completing the game.
		if( aLevelNum >= LevelDataMananger.GetLevelSetNumLevels( GameManagerIc.GetLevelFilePath() ) - 1 )
		    aPlayStats.mPlrSaveData.mPlayerStats.mCountGameCompleted++;
	}

	/// <summary>
	/// A loss adds one to the level's loss count and adds the play time to both the per-level and
	/// lifetime totals.
	/// </summary>
	public void _CopyStatsToSaveGameOnLoss()
	{
		PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
		
		int aLevNum = GameManagerIc.GetCurrentLevel();

		while( aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= aLevNum )
			aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats.Add( new PlayerStatsPerLevel(0) );

		PlayerStatsPerLevel aPerLevel = aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats[aLevNum];
		aPerLevel.mLosses++;
		
		//Add total Play time to Level stats AND Player stats
		aPerLevel.mTotalPlayTime += aPlayStats.mPlayTimer;
		
		aPlayStats.mPlrSaveData.mPlayerStats.mLevelStats[aLevNum] = aPerLevel;
		
		aPlayStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += aPlayStats.mPlayTimer;
	}

	/// <summary>
	/// Recomputes the stars at once, so the new progress shows on the same frame.
	/// </summary>
	void _IncrementStarActions()
	{
		GameManagerIc.GetPlayStats().mOneStarActionsDone++;
		
		UpdateStars();
	}

	////////////////////////////////////////////////

	public static void InitWinStats()
	{
		_mInstance._InitWinStats();
	}

	public static void CopyStatsToSaveGameOnWin()
	{
		_mInstance._CopyStatsToSaveGameOnWin();
	}
	
	public static void CopyStatsToSaveGameOnLoss()
	{
		_mInstance._CopyStatsToSaveGameOnLoss();
	}

	public static void IncrementStarActions()
	{
		_mInstance._IncrementStarActions();
	}
}
