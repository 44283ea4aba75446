/*
 * Holds gameplay statistics at two levels. PlayStatsIc tracks the running game's score, moves,
 * match counts and win targets, while the serializable PlayerStatsPerLevel and PlayerStatsToSave
 * structs hold per-level and lifetime totals for saving. PartialReset clears only per-game values,
 * and PlayerStatsToSave.Clone gives a copy whose lists are separate from the source's.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayStatsIc
{
    public float mPlayTimer;
    public int mMoves;
    /// <summary>
    /// PartialReset leaves this value untouched, so a changed timeout carries over between games.
    /// </summary>
    public float mTimerAutoMatchTimeout = 2.0f;
    public float mTimerAutoMatchTotal;
    public int mAutoMatchCount;
    public int mSwipeMatchCount;
    public int mSwipeSpawnMatchCount;
    public Dictionary<int, int> mRunesMatchedCount = new Dictionary<int,int>();
    public int mScoreMultiplier = 1;
    public int mScore;
    public float mScoreMultiplierTimer;
    public float mStars;

    public Dictionary<int,int> mRunesCountToWin = new Dictionary<int,int>();
    public int mSquaresFlipToWin;

    public int mOneStarActions;
    public int mOneStarActionsDone;

    public int mStarEssenceOnBoard;
    public int mStarEssenceObtained;

    public bool mLevelWon;
    public bool mFirstPlay = true;

    /// <summary>
    /// Created once with an empty-string argument and kept through PartialReset.
    /// </summary>
    public PlayerSaveDataIc mPlrSaveData = new PlayerSaveDataIc("");

    /// <summary>
    /// Clears the per-game counters and leaves mTimerAutoMatchTimeout, mFirstPlay and mPlrSaveData
    /// as they are. The dictionaries are replaced rather than cleared, so code still holding the
    /// old ones keeps their old contents.
    /// </summary>
    public void PartialReset()
    {
        mPlayTimer = 0.0f;
        mMoves = 0;
        mTimerAutoMatchTotal = 0.0f;
        mAutoMatchCount = 0;
        mSwipeMatchCount = 0;
        mSwipeSpawnMatchCount = 0;
        mRunesMatchedCount = new Dictionary<int, int>();
        mScore = 0;
        mScoreMultiplier = 1;
        mScoreMultiplierTimer = 0;
        mStars = 0;

        mRunesCountToWin = new Dictionary<int,int>();
        mSquaresFlipToWin = 0;

        mOneStarActions = 0;
        mOneStarActionsDone = 0;

        mStarEssenceOnBoard = 0;
        mStarEssenceObtained = 0;

        mLevelWon = false;
    }
}

[Serializable]
public struct PlayerStatsPerLevel
{
    public int mScore;
    public int mStars;
    public int mAchievementID;
    public string mAchievementStr;

    public float mBestPlayTime;
    public float mTotalPlayTime;
    public int mMoves;
    public int mLosses;
    public bool mPlayStartedHere;
    public int mCountSwipeMatches;
    public int mCountGoldCollected;
    public int mCountStoneCollected; 
    public int mCountWoodCollected; 
    public int mCountIronCollected;

    /// <summary>
    /// A struct constructor must assign every field; only the score comes from the argument, and
    /// the rest start at zero, false or an empty string.
    /// </summary>
    public PlayerStatsPerLevel(int pScore)
    {
        mScore = pScore;
        mStars = 0;
        mAchievementID = 0;
        mAchievementStr = "";
        mBestPlayTime = 0.0f;
        mTotalPlayTime = 0.0f;
        mMoves = 0;
        mLosses = 0;
        mPlayStartedHere = false;

        mCountSwipeMatches = 0;
        mCountGoldCollected = 0;
        mCountStoneCollected = 0;
        mCountWoodCollected = 0;
        mCountIronCollected = 0;
    }
}

[Serializable]
public struct PlayerStatsToSave
{
    public List<bool> mTrophies;
    public List<PlayerStatsPerLevel> mLevelStats;

    public int mCountSwipeMatches;
    public int mCountAutoMatches;
    public int mCountBombBlasted;
    public int mCountLevelsCompleted;
    public int mCountMaxRunesInaSingleMatch;
    public int mCountGamesWith5MovesRemaining;
    public int mCountGoldCollected;

    public int mCountGameCompleted;
    public int mCountTownRepaired;
    public int mCountHOGCompletedWithoutHint;

    public float mTimeTotalPlayTime ;//not the play time for a single game
    public int mLastGameMusicIx;
    public string mLastGameMusicStr;

    public float mTimeSinceLastPowerUse;
    public int mTridentUsageCount;
    public int mShuffleUsageCount;
    public bool mShowGameEndingCutscene;
    public bool mWinningHelpShownThisLevel;
    public bool mWholeTowerScroll;

    /// <summary>
    /// Capacity is presized only when pNumLevels is positive, and both lists start empty either
    /// way.
    /// </summary>
    public PlayerStatsToSave(int pNumLevels)
    {
        mTrophies = new List<bool>();
        mLevelStats = new List<PlayerStatsPerLevel>();

        if(pNumLevels > 0)
        {
            mTrophies.Capacity = pNumLevels;
            mLevelStats.Capacity = pNumLevels;
        }

        mCountSwipeMatches = 0;
        mCountAutoMatches = 0;
        mCountBombBlasted = 0;
        mCountLevelsCompleted = 0;
        mCountMaxRunesInaSingleMatch = 0;
        mCountGamesWith5MovesRemaining = 0;
        mCountGoldCollected = 0;
        mCountGameCompleted = 0;
        mCountTownRepaired = 0;
        mCountHOGCompletedWithoutHint = 0;

        mTimeTotalPlayTime = 0.0f;

        mLastGameMusicIx = 0;
        mLastGameMusicStr = "";

        mTimeSinceLastPowerUse = 0.0f;
        mTridentUsageCount = 0;
        mShuffleUsageCount = 0;

        mShowGameEndingCutscene = false;
        mWinningHelpShownThisLevel = false;
        mWholeTowerScroll = false;
    }

    public PlayerStatsToSave Clone()
    {
        // Capacity comes from the trophy count, which only presizes the lists; both lists are
        // filled by AddRange below. A list missing from an older file (null) stays empty.
        PlayerStatsToSave lRet = new PlayerStatsToSave(mTrophies?.Count ?? 0);

        // ToArray snapshots the source lists before AddRange. Both element types are value types,
        // so the clone's entries are independent copies.
        if (mTrophies != null) lRet.mTrophies.AddRange(mTrophies.ToArray());
        if (mLevelStats != null) lRet.mLevelStats.AddRange(mLevelStats.ToArray());

        // The remaining fields are value types or immutable strings, so plain assignment completes
        // the copy.
        lRet.mCountSwipeMatches = mCountSwipeMatches;
        lRet.mCountAutoMatches = mCountAutoMatches;
        lRet.mCountBombBlasted = mCountBombBlasted;
        lRet.mCountLevelsCompleted = mCountLevelsCompleted;
        lRet.mCountMaxRunesInaSingleMatch = mCountMaxRunesInaSingleMatch;
        lRet.mCountGamesWith5MovesRemaining = mCountGamesWith5MovesRemaining;
        lRet.mCountGoldCollected = mCountGoldCollected;
        lRet.mCountGameCompleted = mCountGameCompleted;
        lRet.mCountTownRepaired = mCountTownRepaired;
        lRet.mCountHOGCompletedWithoutHint = mCountHOGCompletedWithoutHint;
        lRet.mTimeTotalPlayTime = mTimeTotalPlayTime;

        lRet.mLastGameMusicIx = mLastGameMusicIx;
        lRet.mLastGameMusicStr = mLastGameMusicStr;

        lRet.mTimeSinceLastPowerUse = mTimeSinceLastPowerUse;
        lRet.mTridentUsageCount = mTridentUsageCount;
        lRet.mShuffleUsageCount = mShuffleUsageCount;

        lRet.mShowGameEndingCutscene = mShowGameEndingCutscene;
        lRet.mWinningHelpShownThisLevel = mWinningHelpShownThisLevel;
        lRet.mWholeTowerScroll = mWholeTowerScroll;

        return lRet;
    }
}
