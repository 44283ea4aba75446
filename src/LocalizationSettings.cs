/*
 * Sets the active I2 Localization language on Awake: from the stored PlayerPrefs code when
 * present, otherwise from the first two characters of a StreamingAssets file, read through a WWW
 * request in a coroutine.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using I2.Loc;

public class LocalizationSettings : MonoBehaviour
{
    public string SettingFileName = "CurrentLanguage";

    void Awake() 
    {
        if (PlayerPrefs.HasKey("CurrentLanguageCode"))
        {
            LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString("CurrentLanguageCode");
        }
        else
        {
            string aPath = "file://" + Path.Combine(Application.streamingAssetsPath, SettingFileName);
            StartCoroutine( SetLanguage(aPath) );
        }
    }

    IEnumerator SetLanguage (string aPath)
    {
        WWW aRequest = new WWW(aPath);
        yield return aRequest;

        LocalizationManager.CurrentLanguageCode = aRequest.text.Substring(0, 2);
    }
}
