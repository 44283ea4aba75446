/*
 * A yes/no popup. Fade shows it with a scale-up. A press on OK or Cancel disables that button,
 * starts the fade-out and calls every added response handler with true or false. Update counts
 * down the fade-out time, then re-enables the button, hides the object and destroys it if
 * ToogleDieOnFadeout was set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogYesNo :
	MonoBehaviour,
	Fadeable
{
	public delegate void DialogResponse(bool pYes);

	/// <summary>
	/// Values are indices into mUIObjects.
	/// </summary>
	private enum UIIDs
	{ 
		OKButton = 0,
		CancelButton,
		MainDialog,
		InstructionText,
		OKButtonText,
		CancelButtonText
	}

	public GameObject[] mUIObjects;

	/// <summary>
	/// Handlers added with AddDelegate are combined, so one press calls all of them in the order
	/// they were added.
	/// </summary>
	private DialogResponse mDialogResponseDelegates;
	private bool mIsFadingOut;
	private bool mDieOnFadeout;
	private float mFadeTimer;
	/// <summary>
	/// Index of the button pressed, or -1 when none. It stays disabled until the fade-out finishes,
	/// and no press counts until then, so the response fires once.
	/// </summary>
	private int mPressedButton = -1;

	void Update()
	{
		if( mIsFadingOut ){
			mFadeTimer -= Time.deltaTime;
			if( mFadeTimer <= 0.0f ){
				if( mPressedButton >= 0 ){
					mUIObjects[mPressedButton].GetComponent<Button>().interactable = true;
					mPressedButton = -1;
				}

				mIsFadingOut = false;
				gameObject.SetActive(false);
				if( mDieOnFadeout ){
					// The object is deactivated first, so it is already hidden during the short
					// destroy delay.
					Destroy(gameObject, 0.001f);
				}
			}
		}
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
		if( pFadeIn ){
			gameObject.SetActive(true);
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);
			RectTransform lMainDlgTransform = mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>();
			lMainDlgTransform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			LeanTween.scale(lMainDlgTransform, new Vector3(1.0f, 1.0f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}else{
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
			LeanTween.scale(mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay);
			mIsFadingOut = true;
			// Update hides the object once this sum has elapsed, e.g. 0.3 seconds for the 0.2/0.1
			// fade that button presses use.
			mFadeTimer = pTimer + pDelay;
		}
	}

	public void ToogleDieOnFadeout(bool pDieOnFadeOut)
	{
		mDieOnFadeout = pDieOnFadeOut;
	}

	public void OnButtonPressed(int pButtonID)
	{
		try{
			// The click sound is wrapped so that a failure there is logged and the press is still
			// handled.
			AudioManager.PlaySfx("ui_button_click_small");
		}catch(Exception exc){
			GenLog.LogError("{0}.OnButtonPressed(): {1}", GetType().FullName, exc.Message);
		}
		
		// The button's OnClick passes 0 for OK and 1 for Cancel. Any other value matches neither
		// branch and only plays the click, as does a press while the dialog fades out.
		UIIDs lID = (UIIDs)(pButtonID + (int)UIIDs.OKButton);

		if( mIsFadingOut ){
			return;
		}

		if( lID == UIIDs.OKButton ){
			mPressedButton = (int)lID;
			mUIObjects[mPressedButton].GetComponent<Button>().interactable = false;
			Fade(false, 0.2f, 0.1f);
			// Response handlers run right after the fade-out starts, while the popup is still
			// visible.
			if( mDialogResponseDelegates != null ){
				mDialogResponseDelegates(true);
			}
		}else if( lID == UIIDs.CancelButton ){
			mPressedButton = (int)lID;
			mUIObjects[mPressedButton].GetComponent<Button>().interactable = false;
			Fade(false, 0.2f, 0.1f);
			if( mDialogResponseDelegates != null ){
				mDialogResponseDelegates(false);
			}
		}
	}

	public void AddDelegate(DialogResponse pDelegate)
	{
		mDialogResponseDelegates += pDelegate;
	}

	public void SetInstructionText(string pText)
	{
		mUIObjects[(int)UIIDs.InstructionText].GetComponent<Text>().text = pText;
	}

	public void SetButtonText(string pOkButtonText, string pCancelButtonText)
	{
		// An empty string leaves that button's current label unchanged.
		if( pOkButtonText.Length > 0 ){
			mUIObjects[(int)UIIDs.OKButtonText].GetComponent<Text>().text = pOkButtonText;
		}
		if( pCancelButtonText.Length > 0 ){
			mUIObjects[(int)UIIDs.CancelButtonText].GetComponent<Text>().text = pCancelButtonText;
		}
	}
}
