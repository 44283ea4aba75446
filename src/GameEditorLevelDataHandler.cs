/*
 * Holds one editor level set in static state, as parallel lists for difficulty 0 and 1, and
 * converts it to and from JSON with JsonUtility. LoadLevelData reads a TextAsset through Resources
 * and replaces the set only when parsing succeeds, then remembers the name in PlayerPrefs;
 * SaveLevelData writes under that name. Static methods reach the instance helpers through
 * _mInstance, so Awake must have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// do not use any sounds in this script!!

public class GameEditorLevelDataHandler : MonoBehaviour
{
    /// <summary>
    /// Name without extension as passed to Resources.Load; restored from PlayerPrefs in Start and
    /// reused by SaveLevelData for the output path.
    /// </summary>
    public static string mCurFileName = "";

    [Serializable]
    public struct LevelDataList
    {
        public string mLevelSetName;
        public List<LevelData> mLevels0;
        public List<LevelData> mLevels1;

        /// <summary>
        /// Unlike the parameterless default, this creates empty lists, so the static set starts
        /// with usable rather than null lists.
        /// </summary>
        public LevelDataList(int pList)
        {
            mLevelSetName   = "";
            mLevels0        = new List<LevelData>();
            mLevels1        = new List<LevelData>();
        }
    }

    private static GameEditorLevelDataHandler _mInstance        = null;
    private static LevelDataList        mLevelData              = new LevelDataList(1);

    // Use this for initialization
    void Awake ()
    {
        _mInstance = this;
	}
	
	void Start ()
    {
        mCurFileName = PlayerPrefs.GetString("LevelEditorLastFileName", "");
    }

    /// <summary>
    /// Empty input yields a default struct whose lists are null, not empty; a parse failure is
    /// logged and thrown on to LoadLevelData, which reports it.
    /// </summary>
    private LevelDataList JsonToLevelDataList(string pJson)
    {
        LevelDataList lLDL = new LevelDataList();

        if (!string.IsNullOrEmpty(pJson))
        {
            try
            {
                lLDL = JsonUtility.FromJson<LevelDataList>(pJson);
            }
            catch (Exception e)
            {
                GenLog.LogError(string.Concat("GameEditorLevelDataHandler.JsonToLevelDataList(): Error : ", e.Message));
                throw;
            }
        }

        return lLDL;
    }

    private string LevelDataListToJson(LevelDataList pData)
    {
        try
        {
            // Indented output; on failure the empty string below is what SaveLevelData writes.
            return JsonUtility.ToJson(pData, true);
        }
        catch (Exception e)
        {
            GenLog.LogError(string.Concat("GameEditorLevelDataHandler.LevelDataListToJson(): Error : ", e.Message));
            return "";
        }
    }

    private void UpdateCurFileName(string pStr)
    {
        mCurFileName = pStr;
        PlayerPrefs.SetString("LevelEditorLastFileName", mCurFileName);
    }

    #region public functions

    /// <summary>
    /// Returns a struct copy whose lists are the same List objects, so editing them alters the
    /// loaded set but renaming the copy does not.
    /// </summary>
    public static LevelDataList GetLevelDataList()
    {
        return mLevelData;
    }

    public static int GetNumLevels()
    {
        return mLevelData.mLevels0.Count;
    }

    public static LevelData GetLevelData(int pIx, int pDifficulty)
    {
        if( pDifficulty == 0)
        {
            if (pIx >= 0 && pIx < mLevelData.mLevels0.Count)
                return mLevelData.mLevels0[pIx];
        }
        else if(pDifficulty == 1 && pIx >= 0 && pIx < mLevelData.mLevels1.Count)
        {
            return mLevelData.mLevels1[pIx];
        }
        // Reached for an out-of-range index or a difficulty other than 0 or 1.
        return null;
    }

    public static void SaveLevelData()
    {
        string lStrData = _mInstance.LevelDataListToJson(mLevelData);
        // Relative to the working directory, pointing into the folder Resources.Load reads from;
        // File.CreateText replaces any existing file.
        StreamWriter lFWriter = File.CreateText("Assets/Resources/" + mCurFileName + ".json");
        lFWriter.WriteLine(lStrData);
        lFWriter.Close();
    }

    public static string LoadLevelData(string pLevelFile)
    {
        // Stays empty on success; callers distinguish success by an empty return versus an error
        // message.
        string lStr = "";
        if(string.IsNullOrEmpty(pLevelFile))
        {
            lStr = "LoadLevelData(): Filename is empty!";
            GenLog.LogError(lStr);
            return lStr;
        }

        TextAsset   lTextAsset = null;

        lTextAsset = Resources.Load(pLevelFile) as TextAsset;

        if( lTextAsset == null || string.IsNullOrEmpty(lTextAsset.text) )
        {
            lStr = string.Format("{0}.LoadLevelData(): Failed to open [{1}]. File doesn't exist or the path is wrong.", typeof(GameEditorLevelDataHandler).Name, pLevelFile);
            GenLog.LogError(lStr);
            return lStr;
        }

        try
        {
            // A parse error from JsonToLevelDataList lands here and leaves the loaded set as it was.
            mLevelData = _mInstance.JsonToLevelDataList(lTextAsset.text);
        }
        catch (Exception e)
        {
            lStr = string.Format("{0}.LoadLevelData(): Failed to convert data to level data [{1}]: {2}", typeof(GameEditorLevelDataHandler).Name, pLevelFile, e.Message);
            return lStr;
        }

        // Reached only after a successful parse, so a failed load leaves both the set and the file
        // name unchanged.
        _mInstance.UpdateCurFileName(pLevelFile);
        return lStr;
    }

    /// <summary>
    /// Replaces level pLevelNo in the chosen difficulty or appends it when pLevelNo equals that
    /// list's count; other indices and difficulties are ignored. When the other list holds exactly
    /// pLevelNo entries, a Clone() of pData is appended there too. Example: both lists hold 3
    /// levels and level 3 is added at difficulty 0, so mLevels0 appends pData and mLevels1 appends
    /// the clone; editing level 1 touches mLevels0 only.
    /// </summary>
    public static void AddUpdateLevelData(int pLevelNo, int pDifficulty, LevelData pData)
    {
        if (pLevelNo < 0)
            return;

        if (pData == null)
            return;

        if (pDifficulty == 0)
        {
            // our levelno excludes starting no, so just do a simple check to see if it can just add
            if (pLevelNo < mLevelData.mLevels0.Count)
                mLevelData.mLevels0[pLevelNo] = pData;
            else if (pLevelNo == mLevelData.mLevels0.Count)
                mLevelData.mLevels0.Add(pData);

            if (pLevelNo == mLevelData.mLevels1.Count)
                mLevelData.mLevels1.Add(pData.Clone());
        }
        else if (pDifficulty == 1)
        {
            if (pLevelNo < mLevelData.mLevels1.Count)
                mLevelData.mLevels1[pLevelNo] = pData;
            else if (pLevelNo == mLevelData.mLevels1.Count)
                mLevelData.mLevels1.Add(pData);

            if (pLevelNo == mLevelData.mLevels0.Count)
                mLevelData.mLevels0.Add(pData.Clone());
        }
    }

    /// <summary>
    /// Update Levelset name.
    /// </summary>
    /// <param name="pName"></param>
    public static void UpdateLevelsetName(string pName)
    {
        if (pName != null)
            mLevelData.mLevelSetName = pName;
    }

    /// <summary>
    /// Remove at. Index must be modified to start at 0 as per our level designs are starting from L1.
    /// </summary>
    /// <param name="pIndex"></param>
    public static void RemoveAt(int pIndex)
    {
        // Each list is bounds-checked separately, so an index valid for only one difficulty still
        // removes from it.
        if (pIndex >= 0 && pIndex < mLevelData.mLevels0.Count)
            mLevelData.mLevels0.RemoveAt(pIndex);

        if (pIndex >= 0 && pIndex < mLevelData.mLevels1.Count)
            mLevelData.mLevels1.RemoveAt(pIndex);
    }
    #endregion

}
