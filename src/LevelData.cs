/*
 * A serializable description of one level, covering its win and lose conditions, rune spawn rules,
 * square layout and art names. Clone builds a copy with its own arrays, so a caller can change the
 * copy's array contents without touching the source level.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public GameWinningCondition mWinningCond;
    public GameLoseCondition mLoseCond;
    public GameTypes mGamePlayMode;
    public float[] mLoseVals = new float[2];
    public int[] mWinningRunes = null;
    public int[] mWinningRuneNumber = null;
    public int[] mAllowedNormalRunes = null;
    public float[] mAllowedNormalRunePercentages = null;
    public int[] mAllowedNormalMaxCount = null;
    public int[] mAllowedSpecialRunes = null;
    public uint[] mAllowedRuneModifiers = null;
    public float mPercentChanceOfSpawningModifedRunes = 0.0f; // should be in range 0-100 (percent chance of spawning modified runes hence...)
    public int mMaxModifiedRunesInPlay = 0; // to limit the number of modified runes allowed on the baord.
    public SquareProps[] mSquareData;
    public string mBackGroundImg = null;
    public string mBorderImgSet = null;

    public LevelData Clone()
    {
        LevelData lClone = new LevelData();
        lClone.mWinningCond = mWinningCond;
        lClone.mLoseCond = mLoseCond;
        lClone.mGamePlayMode = mGamePlayMode;
        lClone.mLoseVals = (float[])mLoseVals.Clone();

        lClone.mWinningRunes = null;
        lClone.mWinningRuneNumber = null;
        // Both arrays are copied inside one try. If mWinningRunes is null, the exception leaves
        // both copies null; if only mWinningRuneNumber is null, the runes are copied and the
        // counts stay null.
        try
        {
            lClone.mWinningRunes = (int[])mWinningRunes.Clone();
            lClone.mWinningRuneNumber = (int[])mWinningRuneNumber.Clone();
        }
        catch(System.Exception)
        {
        }
        lClone.mAllowedNormalRunes = null;
        if (mAllowedNormalRunes != null)
        {
            lClone.mAllowedNormalRunes = (int[])mAllowedNormalRunes.Clone();
        }

        if (mAllowedNormalRunePercentages != null)
        {
            lClone.mAllowedNormalRunePercentages = (float[])mAllowedNormalRunePercentages.Clone();
        }

        if (mAllowedNormalMaxCount != null)
        {

            lClone.mAllowedNormalMaxCount = (int[])mAllowedNormalMaxCount.Clone();
        }

        if (mAllowedSpecialRunes != null)
        {

            lClone.mAllowedSpecialRunes = (int[])mAllowedSpecialRunes.Clone();
        }

        if (mAllowedRuneModifiers != null)
        {

            lClone.mAllowedRuneModifiers = (uint[])mAllowedRuneModifiers.Clone();
        }

        lClone.mPercentChanceOfSpawningModifedRunes = mPercentChanceOfSpawningModifedRunes;

        lClone.mMaxModifiedRunesInPlay = mMaxModifiedRunesInPlay;

        if (mSquareData != null)
        {
            // Array.Clone is shallow, so if SquareProps is a reference type, the new array shares
            // its elements with the source.
            lClone.mSquareData = (SquareProps[])mSquareData.Clone();
        }

        // Strings are immutable, so sharing the reference is enough.
        lClone.mBackGroundImg = mBackGroundImg;
        lClone.mBorderImgSet = mBorderImgSet;

        return lClone;
    }
}
