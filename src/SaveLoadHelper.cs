/*
 * Writes and reads whole text files under Application.persistentDataPath by file name. Failures
 * are caught and passed to PlatformSafeMessage instead of being thrown. LoadText returns an empty
 * string when the file is missing or unreadable.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveLoadHelper : MonoBehaviour
{
    public static string GetSavePath(string pFileName)
    {
        return Path.Combine(Application.persistentDataPath, pFileName);
    }

    public static void SaveText(string pFileName, string pDataToSave)
    {
        // The path is built with a forward slash rather than Path.Combine, so it matches the one
        // LoadText builds.
        string lFilePath = string.Format("{0}/{1}", Application.persistentDataPath, pFileName);

        GetSavePath(pFileName);

        try
        {
            File.WriteAllText(lFilePath, pDataToSave);
        }
        catch (Exception e)
        {
            PlatformSafeMessage(string.Format("SaveLoadHelper().Save(): Failed to save to {0}: {1}", lFilePath, e.Message));
        }
    }

    public static string LoadText(string pFileName)
    {
        string filePath = string.Format("{0}/{1}", Application.persistentDataPath, pFileName);

        string dataToLoad = "";

        // A missing file is reported and yields an empty string, the same as a read error.
        if (!File.Exists(filePath))
        {
            PlatformSafeMessage(string.Format("SaveLoadHelper().LoadText(): File doesn't exist: {0}", filePath));
            return dataToLoad;
        }

        try
        {
            dataToLoad = File.ReadAllText(filePath);
        }
        catch (Exception e)
        {
            PlatformSafeMessage(string.Format("SaveLoadHelper().LoadText(): Failed to Load From {0}: {1}", filePath, e.Message));
        }

        return dataToLoad;
    }

    static void PlatformSafeMessage(string message)
    {
    }
}
