/*
 * Opens a store page with Application.OpenURL when the button is clicked. Of the configured links,
 * only the Windows one is read here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAppstoreButton : MonoBehaviour
{
    #region links
    public string MacAppstoreURL;
    public string iOSAppstoreURL;
    public string AndroidAppstoreURL;
    public string WindowsAppstoreURL;
    public string AmazonAppstoreURL;
    public string SteamAppstoreURL;
    #endregion

    [HideInInspector]
    public bool mIsActive = false;
    [HideInInspector]
    public bool mIsAmazon = false;

    public void OnClick()
    {
        // A null or empty Windows link makes the click do nothing.
        if (!string.IsNullOrEmpty(WindowsAppstoreURL))
        {
            Application.OpenURL(WindowsAppstoreURL);
            return;
        }
    }
}
