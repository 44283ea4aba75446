using UnityEngine;
using UnityEngine.UI;

// A keyboard popup userd for entering text.
// Could potentially need a character limit, if you're entering a file name.
public class DialogTextEntry : MonoBehaviour, Fadeable
{
	#region UIObjects
	/// <summary>
	/// Order of UIObjects follows UIIDs below.
	/// </summary>
	public GameObject[]		mUIObjects;

	/// <summary>
	/// The delegates to event handler methods that are hooked in by the parent.
	/// </summary>
	private GetEnteredText 	mTextEntryDelegates = null;
	#endregion

	#region UIObjectTranslation
	/// <summary>
	/// Translation of the GameObjects one might need in the Dialog-script (if he's bored enough).
	/// </summary>
	enum UIIDs {
		/// <summary>
		/// These values are indices into mUIObjects, so the inspector order must match this list.
		/// </summary>
		TextEntry 			= 0,
		OKButton1 			= 1,
		CancelButton 		= 2,
		MainDialog 			= 3,
		InstructionText 	= 4,
		ButtonPanelOKCancel = 5,
		ButtonPanelOK 		= 6,
		OKButton2 			= 7,
		OKButton1Text 		= 8,
		OKButton2Text 		= 9,
		CancelButtonText 	= 10
	}
	#endregion

	#region PRIVATE_MEMBERS
	private bool mIsFadingOut = false;
	private bool mDieOnFadeout = false;
	private float mFadeTimer = 0;
	/// <summary>
	/// Any value of zero or below turns the character limit off, since an InputField limit of 0
	/// means unlimited.
	/// </summary>
	private int mMaxChars = -1;
	/// <summary>
	/// Index of the OK button that was disabled on press; -1 means none. It is enabled again when
	/// the fade-out ends, so the dialog can be reused, or at once when the text was empty.
	/// </summary>
	private int mPressedButton = -1;
	#endregion

	#region ENUMERATORS_AND_DELEGATES
	public delegate void GetEnteredText(string pTextInTextEntry);
	#endregion

	/// <summary>
	/// Let the user input field have focus, so that he can type right away.
	/// </summary>
	private void Start ()
	{
		InputField					lInputField = mUIObjects[(int)UIIDs.TextEntry].GetComponent<UnityEngine.UI.InputField>();
		// Select and ActivateInputField together give the field focus and put the caret there, so
		// typing can start at once.
		lInputField.Select();
		lInputField.ActivateInputField();
	}

	private void Update ()
	{
		// Fadeout
		if (mIsFadingOut)
		{
			mFadeTimer = mFadeTimer - Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				if (mPressedButton >= 0)
				{
					mUIObjects[mPressedButton].GetComponent<Button>().interactable = true;
					mPressedButton = -1;
				}

				mIsFadingOut = false;
				gameObject.SetActive(false);

				if (mDieOnFadeout)
					Destroy (gameObject, 0.001f);
			}
		}
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn)
		{
			AudioManager.PlaySfx ("sfx_dialog_appears_whoosh");

			// Show the object.
			gameObject.SetActive (true);

			// Fade in the canvasgroup.
			CanvasGroup lCanvGroup = gameObject.GetComponent<CanvasGroup> ();
			LeanTween.alphaCanvas (lCanvGroup, 1.0f, pTimer).setDelay (pDelay);

			RectTransform lDialog = mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>();
			lDialog.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			LeanTween.scale(lDialog, new Vector3(1f, 1f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			AudioManager.PlaySfx ("sfx_dialog_disappears_whoosh");

			CanvasGroup lCanvGroup = gameObject.GetComponent<CanvasGroup> ();
			LeanTween.alphaCanvas (lCanvGroup, 0.0f, pTimer).setDelay (pDelay);
			LeanTween.scale (mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay (pDelay);

			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	/// <summary>
	/// When the dialog isfading, it may kill itself when it's done.
	/// </summary>
	public void ToogleDieOnFadeout (bool pDieOnFadeOut)
	{
		mDieOnFadeout = pDieOnFadeOut;
	}

	public void OnButtonPressed (int pButtonID)
	{
		try
		{
			AudioManager.PlaySfx ("ui_button_click_small");
		}
		catch (System.Exception lExc)
		{
			GenLog.LogError("{0}.OnButtonPressed(): {1}", GetType().FullName, lExc.Message);
		}

		UIIDs lButtonID = (UIIDs)pButtonID;
		// This is just the easy close-button.
		if (lButtonID == UIIDs.OKButton1 || lButtonID == UIIDs.OKButton2)
		{
			mPressedButton = (int)lButtonID;
			mUIObjects[mPressedButton].GetComponent<Button>().interactable = false;

			if (mTextEntryDelegates != null)
			{
				InputField lInputField = mUIObjects[(int)UIIDs.TextEntry].GetComponent<UnityEngine.UI.InputField>();
				// The delegates run before the fade. With empty text the dialog stays open and the
				// OK button is enabled again.
				mTextEntryDelegates(lInputField.text);
				// Fade out.
				if (!string.IsNullOrEmpty(lInputField.text))
					Fade(false, 0.2f, 0.1f);
				else
					mUIObjects[mPressedButton].GetComponent<Button>().interactable = true;
			}
			else
			{
				// Fade out.
				Fade(false, 0.2f, 0.1f);
			}
		}

		// Cancel
		else if (lButtonID == UIIDs.CancelButton)
		{
			// Cancel sends an empty string to the delegates; they get the same value as an empty
			// OK.
			Fade(false, 0.2f, 0.1f);
			if (mTextEntryDelegates != null)
				mTextEntryDelegates("");
		}
	}

	public void AddDelegate (GetEnteredText pDelegate)
	{
		// Delegates build up and are never removed, so adding one twice calls it twice.
		mTextEntryDelegates += pDelegate;
	}

	public void SetInstructionText (string pText)
	{
		mUIObjects[(int)UIIDs.InstructionText].GetComponent<Text> ().text = pText;
	}

	public void SetMaxCharsInInput (int pNum)
	{
		mMaxChars = pNum;
		InputField lInputField = mUIObjects[(int)UIIDs.TextEntry].GetComponent<UnityEngine.UI.InputField>();
		if (pNum > 0)
			lInputField.characterLimit = mMaxChars;
		else 
			lInputField.characterLimit = 0;
	}

	public void ToggleCancelButton (bool pEnable)
	{
		mUIObjects [(int)UIIDs.ButtonPanelOKCancel].SetActive (pEnable);
		mUIObjects [(int)UIIDs.ButtonPanelOK].SetActive (!pEnable);
	}

	public void SetButtonText (string pOkButtonText, string pCancelButtonText)
	{
		if (pOkButtonText.Length > 0)
		{
			mUIObjects [(int)UIIDs.OKButton1Text].GetComponent<Text> ().text = pOkButtonText;
			mUIObjects [(int)UIIDs.OKButton2Text].GetComponent<Text> ().text = pOkButtonText;
		}

		if (pCancelButtonText.Length > 0)
			mUIObjects [(int)UIIDs.CancelButtonText].GetComponent<Text> ().text = pCancelButtonText;
	}

}
