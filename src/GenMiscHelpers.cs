/*
 * Two static helpers: an MD5 digest of a string's UTF-8 bytes, and screenshot capture numbered by
 * a counter kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class GenMiscHelpers {

    public static string Md5(string originalKey) {
        Byte[] keyBytes = new UTF8Encoding().GetBytes(originalKey);
        // BitConverter gives uppercase pairs joined by dashes; removing them leaves 32 uppercase
        // hex characters.
        string hashString = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(keyBytes));
        hashString = hashString.Replace("-", string.Empty);
        return hashString;
    }

    public static void TakeScreenshot(string pFilePrefix) {
        int _vImageNum = PlayerPrefs.GetInt("ScreenshotNum", 0);
        // Prefix "shot" with counter 7 gives "shot_0007.png"; the counter is then saved as 8.
        ScreenCapture.CaptureScreenshot(string.Format("{0}_{1:0000}.png", pFilePrefix, _vImageNum));
        _vImageNum++;   // largest image file number
        PlayerPrefs.SetInt("ScreenshotNum", _vImageNum);
    }
}
