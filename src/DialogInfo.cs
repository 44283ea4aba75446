using UnityEngine;
using UnityEngine.UI;

/// Dialog system, capable of shipping out the text that the user wishes to
/// see in it.
/// Possible to fade it in and out as well.
public class DialogInfo : MonoBehaviour, Fadeable
{
    /// These UIObjects are sorted so that the instruction text is stored in mUIObjects[2].
	public GameObject[]		mUIObjects;

    /// Fade out.
	private bool mDieOnFadeout = false;

    /// Fade
	private bool mIsFadingOut = false;
	/// <summary>
	/// Remaining seconds until the object is deactivated.
	/// </summary>
	private float mFadeTimer = 0;

	/// <summary>
    /// Handle fading
	/// </summary>
	private void Update ()
	{
		// Fadeout
		if (mIsFadingOut)
		{
			mFadeTimer = mFadeTimer - Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				mIsFadingOut = false;
				// Deactivates first, then destroys if asked to. A destroy delay can still run on
				// an inactive object.
				gameObject.SetActive (false);

				if (mDieOnFadeout)
					Destroy (gameObject, 0.001f);
			}
		}
	}

	/// <summary>
    /// Toggle for fading in and out the dialog box. It switches the dialog box
    /// on and off and moves the text box over from where it's being hidden.
	/// </summary>
	public void Fade (bool pFadeIn, float pTimer, float pDelay)
	{
		// mUIObjects[1] is the dialog body that gets scaled, [2] the instruction text and [3] the
		// OK button text.
		if (pFadeIn)
		{
			// Show the object.
			gameObject.SetActive (true);
			mIsFadingOut = false;

			// Fade in the canvasgroup.
			CanvasGroup lCanvGroup = gameObject.GetComponent<CanvasGroup> ();
			LeanTween.alphaCanvas (lCanvGroup, 1.0f, pTimer).setDelay (pDelay);

			RectTransform lDialog = mUIObjects[1].GetComponent<RectTransform>();
			lDialog.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			LeanTween.scale(lDialog, new Vector3(1f, 1f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			CanvasGroup lCanvGroup = gameObject.GetComponent<CanvasGroup> ();
			LeanTween.alphaCanvas (lCanvGroup, 0.0f, pTimer).setDelay (pDelay);
			LeanTween.scale (mUIObjects[1].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay (pDelay);

			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	/// <summary>
	/// When the dialog mIsFadingOut when it's done, it may be deleted.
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
			GenLog.LogError ("{0}.OnButtonPressed(): {1}", GetType ().FullName, lExc.Message);
		}

		// Only ID 0 (close) is handled.
		// This is just the easy close-button.
		if (pButtonID == 0)
		{
			Fade (false, 0.2f, 0.1f);
		}
	}

    /// <summary>
    /// Set the instruction text.
    /// </summary>
	public void SetInstructionText (string pText)
	{
		mUIObjects [2].GetComponent<Text> ().text = pText;
	}

    /// <summary>
    /// Change the OK button text.
    /// </summary>
	public void SetButtonText (string pOkButtonText)
	{
		// An empty string keeps the current text; a null string would throw here.
		if (pOkButtonText.Length > 0)
			mUIObjects [3].GetComponent<Text> ().text = pOkButtonText;
	}
}
