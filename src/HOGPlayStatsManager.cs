/*
 * Keeps the current level's play stats, taken from GameManagerIc.GetPlayStats, up to date while
 * the level runs, and folds them into the player's saved stats when the level is won or lost.
 * Awake stores the single instance that the static wrappers call, so those wrappers work only
 * after Awake has run. Update adds frame time to the play timer while playing and not paused. Each
 * "HOGObjectPicked" event or IncrementStarActions call counts one found object and recomputes the
 * stars. InitWinStats must run first, because it sets the object count that UpdateStars divides
 * by.
 */
using System;
using UnityEngine;

public class HOGPlayStatsManager : MonoBehaviour
{
    // public API members ------------------------------------
    public static void InitWinStats()
    {
        // Each static wrapper goes through _mInstance, which is null until Awake runs, so calling
        // a wrapper earlier throws.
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
    // non-public API members (instance) ---------------------
    void Awake()
    {
        // The field is static, so if more than one instance exists, the last one to wake is used.
        _mInstance = this;
    }
    void Start()
    {
        AddEventHandlers();
    }
    void OnDestroy()
    {
        RemoveEventHandlers();
    }
    void Update()
    {
        // The paused check lives here, and UpdatePlayStats checks the play state again before
        // adding time.
        if (   HOGPlayHandler.GetPlayState() == HOGPlayHandler.State.Playing
            && GameManagerIc.IsGamePaused() == false)
        {
            UpdatePlayStats(Time.deltaTime);
        }
    }
    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("HOGObjectPicked", HOGPlayStatsEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("HOGObjectPicked", HOGPlayStatsEventHandler);
    }
    void HOGPlayStatsEventHandler( GameEventIc pEvent )
    {
        // GetPlayStats is used only when the game manager exists, so a pick before that counts
        // nothing.
        if(pEvent.mEventType == "HOGObjectPicked" && GameManagerIc.IsInstantiated() )
        {
            PlayStatsIc aStats = GameManagerIc.GetPlayStats();
            aStats.mOneStarActionsDone++;
            // Each pick adds one found object and 10000 points, then refreshes the star value.
            aStats.mScore += 10000;
            UpdateStars();
        }
    }
    void UpdatePlayStats(float pDt)
    {
        if (GameManagerIc.IsInstantiated() == false)
        {
            return;
        }
        PlayStatsIc aStats = GameManagerIc.GetPlayStats();

        if (HOGPlayHandler.GetPlayState() == HOGPlayHandler.State.Playing)
        {
            aStats.mPlayTimer += pDt;
        }
    }
    
    public void UpdateStars()
    {
        PlayStatsIc aStats = GameManagerIc.GetPlayStats();
        // While objects remain the value is a fraction: 3 of 4 found gives 0.75. Once all are
        // found it is replaced by whole stars: 5 of 5 in 150 seconds gives 3, and 5 of 5 in 200
        // seconds gives 2.
        aStats.mStars = (float)aStats.mOneStarActionsDone / (float)aStats.mOneStarActions;
        if (aStats.mStars >= 0.99f)
        {
            aStats.mStars = 2;
            // mPlayTimer sums Time.deltaTime, so 180 means three minutes of unpaused play.
            if (aStats.mPlayTimer < 180)
            {
                aStats.mStars += 1;
            }
        }
    }

    public void _InitWinStats()
    {
        PlayStatsIc aStats = GameManagerIc.GetPlayStats();

        // Sets the divisor for UpdateStars to the objects still to find, and resets the found
        // count.
        aStats.mOneStarActions = HOGListHandler.GetNumObjectsLeftToFind();
        aStats.mOneStarActionsDone = 0;
    }
    
    public void _CopyStatsToSaveGameOnWin()
    {
        int aLvlId = GameManagerIc.GetCurrentLevel();
        PlayStatsIc aStats = GameManagerIc.GetPlayStats();

        // if max level not yet achieved set the achiedved level
        if (aLvlId >= aStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted)
        {
            // This field holds the highest level id won, not a count, and it is only raised here.
            aStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted = aLvlId;
        }

        // if list of levels (stats) is less than current level
        // add stats for levels between them (skipped levels)
        while (aStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= aLvlId)
        {
            aStats.mPlrSaveData.mPlayerStats.mLevelStats.Add(new PlayerStatsPerLevel(0));
        }

        // update current level stats
        PlayerStatsPerLevel aStatsPerLevel = aStats.mPlrSaveData.mPlayerStats.mLevelStats[aLvlId];
        // The entry is edited as a local copy and stored back below, so the change holds whether
        // PlayerStatsPerLevel is a value or a reference type.
        aStatsPerLevel.mMoves = aStats.mMoves;
        aStatsPerLevel.mPlayStartedHere = aStats.mFirstPlay;
        // Only the first win after mFirstPlay is set records that play started on this level.
        aStats.mFirstPlay = false;

        // Keeps the best star count. The cast truncates, so a fractional value such as 0.75 counts
        // as 0.
        if (aStatsPerLevel.mStars < (int)aStats.mStars)
        {
            aStatsPerLevel.mStars = (int)aStats.mStars;
        }
        if (aStatsPerLevel.mScore < aStats.mScore)
        {
            aStatsPerLevel.mScore = aStats.mScore;
        }
        // A stored best time at or below 0.1 is treated as unset, which covers new entries padded
        // with zero.
        if (aStatsPerLevel.mBestPlayTime <= 0.1f ||
            aStats.mPlayTimer < aStatsPerLevel.mBestPlayTime)
        {
            aStatsPerLevel.mBestPlayTime = aStats.mPlayTimer;
        }
        aStatsPerLevel.mTotalPlayTime += aStats.mPlayTimer;
        aStats.mPlrSaveData.mPlayerStats.mLevelStats[aLvlId] = aStatsPerLevel;

        // player stats update
        aStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += aStats.mPlayTimer;

        // Winning the last level of the set counts a completed game. With 10 levels, that is level
        // id 9 or higher.
        if (aLvlId >= LevelDataMananger.GetLevelSetNumLevels(GameManagerIc.GetLevelFilePath()) - 1)
        {
            aStats.mPlrSaveData.mPlayerStats.mCountGameCompleted++;
        }
    }

    public void _CopyStatsToSaveGameOnLoss()
    {
        PlayStatsIc aStats = GameManagerIc.GetPlayStats();

        // update history
        int aLvlId = GameManagerIc.GetCurrentLevel();
        // if list of levels (stats) is less than current level
        // add stats for levels between them (skipped levels)
        while (aStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= aLvlId)
        {
            aStats.mPlrSaveData.mPlayerStats.mLevelStats.Add(new PlayerStatsPerLevel(0));
        }

        // update current level stats
        PlayerStatsPerLevel aStatsPerLevel = aStats.mPlrSaveData.mPlayerStats.mLevelStats[aLvlId];
        // A loss only adds a loss and play time; stars, score and best time stay unchanged.
        aStatsPerLevel.mLosses++;
        aStatsPerLevel.mTotalPlayTime += aStats.mPlayTimer;
        aStats.mPlrSaveData.mPlayerStats.mLevelStats[aLvlId] = aStatsPerLevel;

        // player stats update
        aStats.mPlrSaveData.mPlayerStats.mTimeTotalPlayTime += aStats.mPlayTimer;
    }

    private void _IncrementStarActions()
    {
        // Same as the pick event, but it adds no score.
        GameManagerIc.GetPlayStats().mOneStarActionsDone++;
        UpdateStars();
    }
    static HOGPlayStatsManager _mInstance = null;
}
