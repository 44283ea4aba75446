/*
 * Keeps the list of player profiles, each a name plus the path of that player's save file, along
 * with the name of the current player. The whole set is stored as one JSON file under
 * Application.persistentDataPath. One instance survives scene loads, loads the file in Awake and
 * serves static methods that forward to it. Adding, removing and choosing the current profile only
 * change memory, so callers must call SavePlrProfiles to keep those changes. Removing a profile
 * also deletes its save file on disk at once.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class PlrProfileManager : MonoBehaviour
{
    [System.Serializable]
    public struct PlayerProfileData
    {
        /// <summary>
        /// A default-constructed value, such as the one GetPlrProfile returns for an unknown name,
        /// has a null name and a null path.
        /// </summary>
        public PlayerProfileData(string pPlrName, string pSaveFileName)
        {
            mPlayerName = pPlrName;
            mSaveFileName = pSaveFileName;
        }
        // Data Fields
        public string mPlayerName;
        public string mSaveFileName;        // Players saved game files
    }

    // -------------------------------------------------------------------
    // Instance Fields
    // -------------------------------------------------------------------
    // Holds the save players' names and filename
    public class PlayerProfiles
    {
        public List<PlayerProfileData> mPlayers = new List<PlayerProfileData>();
        /// <summary>
        /// Empty until a profile is chosen or a loaded file sets it. It is not cleared when the
        /// named profile is removed.
        /// </summary>
        public string mCurrentPlayer = "";
    }
    // -------------------------------------------------------------------
    // Class fields
    // -------------------------------------------------------------------
    private static PlrProfileManager _mInstance = null;

    private PlayerProfiles mPlrProfiles = new PlayerProfiles();

    // Fields set in the Unity Inspector pane
    public string PlayerProfileFileName = "PlayerPrefs.json";      // File path
    /// <summary>
    /// Set once in Awake and used by every call to SavePlrProfiles.
    /// </summary>
    private string mPlayerPrefsFilePathFull = "";

    // =====================================================================
    //                          Unity Interface
    // =====================================================================
    void Awake()
    {   if (_mInstance != null) { Destroy(gameObject); return; }
        _mInstance = this;
        DontDestroyOnLoad(this);

        mPlayerPrefsFilePathFull = Application.persistentDataPath + "/" + PlayerProfileFileName;
        // On a first run with no file, the failure is logged and the list stays empty. No file is
        // written until SavePlrProfiles runs.
        LoadPlrProfiles(mPlayerPrefsFilePathFull);
    }

    // =====================================================================
    //              File Handling (private functions)
    // =====================================================================
    // - Load Profile
    private void LoadPlrProfilesI(string pFilePath)
    {
        try
        {
            using (StreamReader r = new StreamReader(pFilePath))
            {
                string json = r.ReadToEnd();

                // On failure, or for an empty file (which parses to null), the previous in-memory
                // list, empty at startup, is kept and nothing is written.
                mPlrProfiles = JsonUtility.FromJson<PlayerProfiles>(json) ?? mPlrProfiles;
            }
        }
        catch (System.Exception e)
        {
            GenLog.LogError("{0}: LoadPlrProfiles(): {1}: Stacktrace:\n{2}", GetType().FullName, e.Message, e.StackTrace);
        }
    }
    // -------------------------------------------------------------------
    // - Save Profile
    private void SavePlrProfilesI(string pFilePath)
    {
        try
        {
            using (StreamWriter file = new StreamWriter(pFilePath))
            {
                // Writes the whole list and the current player each time, overwriting the file.
                // Errors are logged, and memory is left unchanged.
                string json = JsonUtility.ToJson(mPlrProfiles, true);

                file.WriteLine(json);
            }
        }
        catch (System.Exception e)
        {
            GenLog.LogError("{0}: SavePlrProfiles(): {1}: Stacktrace:\n{2}", GetType().FullName, e.Message, e.StackTrace);
        }
    }
    // -------------------------------------------------------------------
    // - Add New Profile
    private void AddPlrProfileI(string pPlayerName)
    {
        // The save path comes from an MD5 of the name, so the same name always maps to the same
        // file. There is no duplicate check, so adding a name twice gives two entries that share
        // one save file.
        string saveFileName = Application.persistentDataPath + "/" + GenMiscHelpers.Md5(pPlayerName) + ".json";   // This is the default path of the saved game file
        PlayerProfileData plrProfData = new PlayerProfileData(pPlayerName, saveFileName);

        mPlrProfiles.mPlayers.Add(plrProfData);
    }
    // -------------------------------------------------------------------
    // - Remove Profile(S)
    private bool RemovePlrProfileI(string pPlayerName)
    {
        // When no name matches, the loop leaves lFindIndex equal to Count, which means not found.
        // Only the first matching entry is removed. Any error from deleting its save file is
        // ignored, and the entry is removed from the list either way.
        int lFindIndex = -1;
        for (lFindIndex = 0; lFindIndex < mPlrProfiles.mPlayers.Count; lFindIndex++)
        {   if (mPlrProfiles.mPlayers[lFindIndex].mPlayerName == pPlayerName) break;
        }
        if (lFindIndex == mPlrProfiles.mPlayers.Count)
        {   // Not found
            return false;
        }
        // Delete the saved file too
        try
        {   System.IO.File.Delete(mPlrProfiles.mPlayers[lFindIndex].mSaveFileName);
        }
        catch (System.Exception)
        {
        }
        // ...and remove from the list
        mPlrProfiles.mPlayers.RemoveAt(lFindIndex);
        return true;
    }
    // -------------------------------------------------------------------
    // - Get Profile
    public PlayerProfileData GetPlrProfileI(string pPlayerName)
    {
        // Names are compared with ==, which is ordinal and case-sensitive, and the first match
        // wins. A miss returns a default value with null fields instead of throwing. Because the
        // profile is a struct, the result is a copy, so changing it does not alter the stored
        // profile.
        for (int i = 0; i < mPlrProfiles.mPlayers.Count; i++)
        {
            if (mPlrProfiles.mPlayers[i].mPlayerName == pPlayerName)
            {   return mPlrProfiles.mPlayers[i];
            }
        }
        return new PlayerProfileData();
    }
    // -------------------------------------------------------------------
    private string[] GetPlayersI()
    {
        // Names come out in list order, which is the order they were added unless a load replaced
        // the list.
        List<string> lPlrs = new List<string>();
        foreach (PlayerProfileData lPlr in mPlrProfiles.mPlayers)
        {   lPlrs.Add(lPlr.mPlayerName);
        }
        return lPlrs.ToArray();
    }
    // -------------------------------------------------------------------
    private void SetCurrentProfileI(string pPlayerName)
    {
        // An unknown name is ignored, and the current player stays as it was.
        for (int i = 0; i < mPlrProfiles.mPlayers.Count; i++)
        {
            if (mPlrProfiles.mPlayers[i].mPlayerName == pPlayerName)
            {   mPlrProfiles.mCurrentPlayer = pPlayerName;
                return;
            }
        }
    }

    // -------------------------------------------------------------------
    private int GetPlayerCountI()
    {
        return mPlrProfiles.mPlayers.Count;
    }
    // -------------------------------------------------------------------
    // - Exists Profile
    public bool _ExistsProfile(string pPlrName)
    {
        // Uses the same case-sensitive match as GetPlrProfileI, so names differing only in case
        // count as different profiles.
        for (int i = 0; i < mPlrProfiles.mPlayers.Count; i++)
        {
            if (mPlrProfiles.mPlayers[i].mPlayerName == pPlrName)
            {
                return true;
            }
        }
        return false;
    }
    // =====================================================================
    //                          Static Methods
    // =====================================================================
    // ---------------------------------------------
    // - Load Profile
    public static void LoadPlrProfiles(string pFilePath)
    {
        _mInstance.LoadPlrProfilesI(pFilePath);
    }
    // ---------------------------------------------
    // - Save Profile
    public static void SavePlrProfiles()
    {
        _mInstance.SavePlrProfilesI(_mInstance.mPlayerPrefsFilePathFull);
    }
    // ---------------------------------------------
    // - Add New Profile
    public static void AddPlrProfile(string pPlayerName)
    {
        _mInstance.AddPlrProfileI(pPlayerName);
    }
    // ---------------------------------------------
    // - Remove Profile(S)
    public static bool RemovePlrProfile(string pPlayerName)
    {
        return _mInstance.RemovePlrProfileI(pPlayerName);
    }
    // ---------------------------------------------
    // - Get Profile
    public static PlrProfileManager.PlayerProfileData GetPlrProfile(string pPlayerName)
    {
        return _mInstance.GetPlrProfileI(pPlayerName);
    }
    // ---------------------------------------------
    // - Get Current Profile
    public static string GetCurrentProfile()
    {
        // Read directly from the profile data, so an empty string means no current player has been
        // set.
        return _mInstance.mPlrProfiles.mCurrentPlayer;
    }
    // ---------------------------------------------
    // - Get Players
    public static string[] GetPlayers()
    {
        return _mInstance.GetPlayersI();
    }
    // ---------------------------------------------
    // - Set Current Profile
    public static void SetCurrentProfile(string pPlayerName)
    {
        _mInstance.SetCurrentProfileI(pPlayerName);
    }
    // ---------------------------------------------
    // - Get Player Count
    public static int GetPlayerCount()
    {
        return _mInstance.GetPlayerCountI();
    }
    // -------------------------------------------------------------------
    // - ExistsProfile
    public static bool ExistsProfile(string pPlrName)
    {
        return _mInstance._ExistsProfile(pPlrName);
    }
}
