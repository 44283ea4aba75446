/*
 * Keeps the player's settings (volumes, screen mode, difficulty, ending mode, graphics quality and
 * language) in one object and saves it as pretty-printed JSON under
 * Application.persistentDataPath. One instance survives scene loads. Its Awake builds the file
 * path and loads the file, and it writes a default file if reading fails or the file is empty.
 * Callers reach everything through the static methods, which need that Awake to have run first.
 */
using System;
using System.IO;
using UnityEngine;

public class PlrGameSettingsManager : MonoBehaviour
{
    [System.Serializable]
    public class PlayerGameSettingsData
    {
        public PlayerGameSettingsData()
        {
            mMasterVolume = 1f;
            mSoundFXVolume = 1f;
            mIsFullScreen = true;
            mDifficultyLevel = 0;   // 0 = easy, 1 = normal, 2 = difficult
            mEndingMode = 0;       // 0 = Normal, 1 = Infinite
            mGraphicsQuality = 0;   // 0 = low, 1 = normal, 2 = high             
            mLanguage = "Russian";
        }

        public float mMasterVolume;
        public float mSoundFXVolume;
        public bool mIsFullScreen;
        public int  mDifficultyLevel;
        public int  mEndingMode;
        public int  mGraphicsQuality;
        public string mLanguage;
    }

    // Fields set in the Unity Inspector pane
    public string PlayerSettingsFileName = "PlrGameSettings.json";      // File path
    /// <summary>
    /// Set once in Awake. Every save writes to this path, whatever path LoadPlrSettings was given.
    /// </summary>
    private string mPlayerSettingsFilePathFull = "";

    private static PlrGameSettingsManager _mInstance = null;

    /// <summary>
    /// Starts with defaults so readers get usable values before any load. A successful load
    /// replaces the whole object.
    /// </summary>
    private PlayerGameSettingsData mGameSettingsData = new PlayerGameSettingsData();
    // =====================================================================
    //                          Unity Interface
    // =====================================================================
    void Awake()
    {   if (_mInstance != null) { Destroy(gameObject); return; }
        _mInstance = this;
        DontDestroyOnLoad(this);

        mPlayerSettingsFilePathFull = Application.persistentDataPath + "/" + PlayerSettingsFileName;
        LoadPlrSettings(mPlayerSettingsFilePathFull);
    }

    // =====================================================================
    //                          Public Interface
    // =====================================================================

    // -------------------------------------------------------------------
    private PlayerGameSettingsData GetPlayerSettingsData()
    {
        return mGameSettingsData;
    }
    // =====================================================================
    //              File Handling
    // =====================================================================

    // -------------------------------------------------------------------
    private void LoadPlrSettingsI(string pFilePath)
    {
        // A missing or unreadable file throws inside the try, and an empty file sets this flag
        // directly. Both cases end with defaults being saved.
        bool lErrorLoad = false;

        try
        {
            using (StreamReader r = new StreamReader(pFilePath))
            {
                string json = r.ReadToEnd();
                if (!string.IsNullOrEmpty(json))
                {
                    // FromJson builds a new object, so references taken earlier through
                    // GetPlrSettingsData keep the old values.
                    mGameSettingsData = JsonUtility.FromJson<PlayerGameSettingsData>(json);
                }
                else
                {
                    lErrorLoad = true;
                }
            }
        }
        catch (Exception e)
        {
            GenLog.LogError("{0}: LoadPlrSettingsI(): Failed loading player settings: {1}: Stacktrace:\n{2}", 
                GetType().FullName, e.Message, e.StackTrace);
                lErrorLoad = true;
        }
        if (lErrorLoad)
        {   //  ..save a new version
            // Recovery resets every setting, not just the unreadable ones. It saves to
            // mPlayerSettingsFilePathFull rather than to pFilePath.
            mGameSettingsData = new PlayerGameSettingsData();
            SavePlrSettingsI();
        }
    }

    // -------------------------------------------------------------------
    private void SavePlrSettingsI()
    {
        try
        {
            // StreamWriter overwrites the whole file. A failure is only logged, and the settings
            // in memory stay unsaved.
            using (StreamWriter file = new StreamWriter(mPlayerSettingsFilePathFull))
            {
                string json = JsonUtility.ToJson(mGameSettingsData, true);
                file.WriteLine(json);
            }
        }
        catch (Exception e)
        {
            GenLog.LogError("{0}: SavePlrSettingsI(): Error saving settings: {1}: Stacktrace:\n{2}", 
                GetType().FullName, e.Message, e.StackTrace);
        }
    }
    // -------------------------------------------------------------------
    private void SavePlrSettingsI(PlayerGameSettingsData pPlrSettingsData)
    {
        // Values are copied into the existing object rather than replacing it, so references
        // handed out by GetPlrSettingsData see the new values. Passing that same object is
        // harmless, since each field just copies onto itself.
        mGameSettingsData.mMasterVolume     = pPlrSettingsData.mMasterVolume;
        mGameSettingsData.mSoundFXVolume    = pPlrSettingsData.mSoundFXVolume;
        mGameSettingsData.mIsFullScreen     = pPlrSettingsData.mIsFullScreen;
        mGameSettingsData.mDifficultyLevel  = pPlrSettingsData.mDifficultyLevel;
        mGameSettingsData.mEndingMode       = pPlrSettingsData.mEndingMode;
        mGameSettingsData.mGraphicsQuality  = pPlrSettingsData.mGraphicsQuality;
        mGameSettingsData.mLanguage         = pPlrSettingsData.mLanguage;

        SavePlrSettingsI();
    }

    // ---------------------------------------------
    // Static Methods
    // ---------------------------------------------
    public static PlrGameSettingsManager.PlayerGameSettingsData GetPlrSettingsData() 
    {
        // Returns the live object. Edits change the settings in memory at once but only reach the
        // file through SavePlrSettings.
        return _mInstance.GetPlayerSettingsData();
    }

    public static void LoadPlrSettings(string pFilePath) 
    {
        _mInstance.LoadPlrSettingsI(pFilePath);
    }

    public static void SavePlrSettings() 
    {
        _mInstance.SavePlrSettingsI();
    }
    // -------------------------------------------------------------------
    public static void SavePlrSettings(PlrGameSettingsManager.PlayerGameSettingsData pPlrSettingsData)
    {
        _mInstance.SavePlrSettingsI(pPlrSettingsData);
    }
}
