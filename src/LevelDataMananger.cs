/*
 * Loads JSON level sets from Resources and stores each one in a dictionary under the path it was
 * loaded from. Lookups take that path, a difficulty and a level index: difficulty 0 reads mLevels0
 * and 1 reads mLevels1. A path that was never loaded gives null, an empty name or -1 instead of an
 * error. Two private methods build fixed match-3 levels in code. The statics forward to the first
 * instance to wake, which persists across scenes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility fills these public fields by name, so they must match the keys in the level text.
/// </summary>
[System.Serializable]
//All levels configuration for a particular level
public class LevelsData
{
	public string		mLevelSetName;
	public LevelData[]	mLevels0;//0 for easy level
	public LevelData[]	mLevels1;//1 for hard level

	//Resets the data
	public void Reset()
	{
		mLevelSetName = "";
		mLevels0 = null;
		mLevels1 = null;
	}
}

public class LevelDataMananger : MonoBehaviour 
{
	private static LevelDataMananger _mInstance = null;
	private Dictionary<string, LevelsData>	mLevelDataDic = new Dictionary<string, LevelsData>();

	private void Awake() 
	{
		if (_mInstance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		_mInstance = this;
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Builds a 19 by 14 grid, 266 squares stored row by row at index y * 19 + x. A two-square
	/// border is blocked (columns 0, 1, 17, 18 and rows 0, 1, 12, 13), leaving 15 by 10 = 150
	/// covered squares.
	/// </summary>
	private LevelData GenerateLevelData1()
	{
		LevelData lData = new LevelData();
		lData.mGamePlayMode = GameTypes.MATCH3;
		lData.mWinningCond = GameWinningCondition.CLEAR_ALL_TILES;
		lData.mLoseCond = GameLoseCondition.MOVES;
		// Writes into mLoseVals by index, so LevelData must already hold at least two entries.
		lData.mLoseVals[0] = 60;
		lData.mLoseVals[1] = 600;
		lData.mBackGroundImg = "sc0_village_gate";
		lData.mBorderImgSet = "Bamboo";
		lData.mWinningRunes = new int[]{11, 14};
		lData.mWinningRuneNumber = new int[]{20, 40};
        lData.mPercentChanceOfSpawningModifedRunes = 4.0f;
        lData.mMaxModifiedRunesInPlay = 7;
        lData.mAllowedSpecialRunes = new int[2]{1, 2};
		lData.mAllowedNormalRunes = new int[7]{11, 14, 17, 20, 33, 32, 25};
		// Both arrays line up with mAllowedNormalRunes by index: rune 25 gets 6 and 4, while the
		// other six get -1.
		lData.mAllowedNormalMaxCount = new int[7]{-1, -1, -1, -1, -1, -1, 6};
		lData.mAllowedNormalRunePercentages = new float[7]{-1, -1, -1, -1, -1, -1, 4};
		lData.mAllowedRuneModifiers = new uint[5]{16, 4, 8, 2, 1};
		int lTotalSquares = 19 * 14;
		lData.mSquareData = new SquareProps[lTotalSquares];
		int lIndex = 0;
		for (int y = 0; y < 14; ++y)
		{
			for (int x = 0; x < 19; ++x)
			{
				SquareProps lProp = new SquareProps();

				if (y < 2 || x < 2 || y >= 12 || x >= 17)
				{
					lProp.mSquareType = SquareType.BLOCKED;
				}
				else
				{
					lProp.mSquareType = SquareType.COVERED;
				}

				lProp.mProperties = 0;

				lData.mSquareData[lIndex++] = lProp;
			}
		}
		return lData;
	}

	private LevelData GenerateLevelData2()
	{
		LevelData lData = new LevelData();
		lData.mGamePlayMode = GameTypes.MATCH3_PUZZLE;
		lData.mWinningCond = GameWinningCondition.CLEAR_ALL_TILES;
		lData.mLoseCond = GameLoseCondition.MOVES;
		lData.mLoseVals[0] = 100;
		lData.mLoseVals[1] = 600;
		lData.mBackGroundImg = "sc0_village_gate";
		lData.mBorderImgSet = "Bamboo";
		lData.mWinningRunes = new int[]{11, 14};
		lData.mWinningRuneNumber = new int[]{20, 40};
		lData.mAllowedSpecialRunes = new int[1]{1};
		lData.mAllowedNormalRunes = new int[6]{11, 14, 17, 20, 33, 32};
        lData.mAllowedRuneModifiers = new uint[1]{0};
        lData.mAllowedNormalMaxCount = new int[6]{-1, -1, -1, -1, -1, -1};
        lData.mAllowedNormalRunePercentages = new float[6]{-1, -1, -1, -1, -1, -1};

        int lTotalSquares = 19 * 14;
		lData.mSquareData = new SquareProps[lTotalSquares];
		int lIndex = 0;
		for (int y = 0; y < 14; ++y)
		{
			for (int x = 0; x < 19; ++x)
			{
				SquareProps lProp = new SquareProps();

				if (y < 2 || x < 2 || y >= 12 || x >= 17)
				{
					lProp.mSquareType = SquareType.BLOCKED;
				}
				else
				{
					lProp.mSquareType = SquareType.COVERED;
				}

				lProp.mProperties = 0;

				lData.mSquareData[lIndex++] = lProp;
			}
		}
		return lData;
	}

	/// <summary>
	/// Returns null for an unknown path or a difficulty other than 0 or 1; an index past the end of
	/// the array throws.
	/// </summary>
	private LevelData _GetLevelData(string pFilePath, int pDifficulty, int pLevelIx)
	{
		LevelsData lLvlData = null;
		if (mLevelDataDic.TryGetValue(pFilePath, out lLvlData) == true)
		{
			if (pDifficulty == 0)
			{
				return lLvlData.mLevels0[pLevelIx];
			}
			else if (pDifficulty == 1)
			{
				return lLvlData.mLevels1[pLevelIx];
			}
		}
		return null;
	}

	public void _LoadLevels(string pFilePath)
	{
		// A missing resource logs an error and leaves any set already stored under this path
		// untouched.
		TextAsset lLevelsText = Resources.Load(pFilePath) as TextAsset;
		//File doesnt exist
		if (lLevelsText == null)
		{
			GenLog.LogError(string.Format("{0}: Failed to open [{1}]. File doesn't exist/path is wrong.", GetType().FullName, pFilePath));
			return;
		}

		try
		{
			// Parsed first, so a text that fails to parse leaves the stored set as it was.
			LevelsData lNewLevels = JsonUtility.FromJson<LevelsData>(lLevelsText.text);
			LevelsData lLevels = new LevelsData();
			if (mLevelDataDic.TryGetValue(pFilePath, out lLevels) == true)
			{
				// The previously stored set is emptied before the newly parsed one replaces it
				// under the same key.
				lLevels.Reset();
			}

            mLevelDataDic[pFilePath] = lNewLevels;
		}
		catch (System.Exception lExp)
		{
			GenLog.LogError(string.Format("{0}: Failed to open [{1}]. Exception: {2}, Stacktrace: \n{3}", GetType().FullName, pFilePath, lExp.Message, lExp.StackTrace));
		}
	}

	private string _GetLevelSetName(string pFilePath)
	{
		LevelsData lLvlData = null;
		if (mLevelDataDic.TryGetValue(pFilePath, out lLvlData) == true)
		{
			return lLvlData.mLevelSetName;
		}

		return "";
	}

	private int _GetLevelSetNumLevels(string pFilePath)
	{
		LevelsData lLvlData = null;
		if (mLevelDataDic.TryGetValue(pFilePath, out lLvlData) == true)
		{
			// The count comes from the easy array only.
			return lLvlData.mLevels0.Length;
		}

		// -1 marks a set that is not loaded; callers that compare levels against it treat every
		// level as out of range.
		return -1;
	}

	#region STATICS
	public static LevelDataMananger GetInstance()
	{
		return _mInstance;
	}

	public static LevelData GetLevelData(string pFilePath, int pDifficulty, int pLevelIx)
	{
		return _mInstance._GetLevelData(pFilePath, pDifficulty, pLevelIx);
	}

	public static void LoadLevels(string pTextFilePath)
	{
		_mInstance._LoadLevels(pTextFilePath);
	}

	public static string GetLevelSetName(string pFilePath)
	{
		return _mInstance._GetLevelSetName(pFilePath);
	}

	public static int GetLevelSetNumLevels(string pFilePath)
	{
		return _mInstance._GetLevelSetNumLevels(pFilePath);
	}
	#endregion STATICS
}
