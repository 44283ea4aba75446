/*
 * Fills a Text, or failing that a TextMeshProUGUI, on the same object with the translation of
 * TextID formatted with Args, and does it again whenever a LanguageChanged game event arrives.
 * Awake finds the component before Start localizes and registers the handler, and OnDestroy
 * unregisters it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class LocalizationHelper : MonoBehaviour
{
    private Text mTxt;
    private TextMeshProUGUI mTxtMeshGUI;

    public string TextID = "";
    public string[] Args;

    void Awake()
    {
        mTxt = GetComponent<Text>();

		if (mTxt == null)
		{
			mTxtMeshGUI = GetComponent<TextMeshProUGUI>();
		}
    }

	// Use this for initialization
	void Start ()
    {
        DoLocalize();

        GameEventManagerIc.AddHandler("LanguageChanged", HandleGameEvent);
	}
	
    void OnDestroy()
    {
        GameEventManagerIc.RemoveHandler("LanguageChanged", HandleGameEvent);
    }

    public void DoLocalize()
    {
        if ((mTxt ==null && mTxtMeshGUI == null) || string.IsNullOrEmpty(TextID))
        {
            return;
        }
            

        string translation = LocalizationManager.GetTranslation(TextID);
        // Turns the two-character sequence backslash-n in the stored text into a real line break.
        translation = translation.Replace("\\n", "\n");

        string localizedText = translation;

        //Replace text string with the arguments provided
        if (Args == null || Args.Length == 0)
        {
            localizedText = translation;
        }
        else if (Args.Length == 1)
        {
            // A single argument fills {0}; if the translation has more placeholders than Args
            // supplies, string.Format throws a FormatException.
            localizedText = string.Format(translation, Args[0]);
        }
        else if (Args.Length >= 2)
        {
            localizedText = string.Format(translation, Args);
        }

        if (mTxt != null)
		{
			mTxt.text = localizedText;
		}
		else if (mTxtMeshGUI != null)
		{
			mTxtMeshGUI.text = localizedText;
		}
    }

    private void HandleGameEvent(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "LanguageChanged")
        {
            DoLocalize();
        }
    }
}
