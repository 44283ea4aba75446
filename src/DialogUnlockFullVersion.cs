using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class DialogUnlockFullVersion : MonoBehaviour
{  
    #region PUBLIC_MEMBERS
    public ScrollSnapBase   mSnapBase;
    public GameObject		SlideContainer;
    public float 			SlideTimer;
	public Button			ButtonPurchase;
	public Button			ButtonRestorePurchase;
    #endregion
    
    /// <summary>
    /// How long should a slide show? Pretty obvious.
    /// </summary>
    private WaitForSeconds  aSlideWaiter;

    /// <summary>
    /// Same as in gameeventmaster; a slideloop is the only Coroutine started here.
    /// </summary>
    Coroutine mSliderCo = null;

    #region PRIVATE_DATA_MEMBERS
    /// <summary>
    /// Exactly the same as in gameeventmaster. Holds data that makes us able to start a level 
    /// in gameEventMaster.
    /// </summary>
    private int mLevel = -1;
    #endregion

    private void OnEnable ()
    {
		aSlideWaiter = new WaitForSeconds (SlideTimer);
		// The coroutine handle is kept so OnDestroy can stop the slideshow.
		mSliderCo = StartCoroutine (DoSlideShow ());
    }

	private void OnDestroy ()
	{
		if (mSliderCo != null)
			StopCoroutine (mSliderCo);
	}

    /// <summary>
    /// First, gets the number of slides; then starts managing the slides.
	/// This thing runs until the full version has been bought.
    /// </summary>
    private IEnumerator DoSlideShow()
    {
        int aNumChildren = SlideContainer.GetComponent<Transform>().childCount;
		int aI = 0;
        while(true)
        {
            // The purchase is checked once per slide interval, so closing can lag the purchase by
            // up to SlideTimer.
            yield return aSlideWaiter;

			// The purchase has taken place; close this thing and start the level.
			if (IAPHelper.IsBoughtIAP ("BuyFullVersion"))
			{
				Fade (false, 0.1f, 0.0f);
				// Starts the level stored through SetLevel; it is still -1 if SetLevel was never
				// called.
				GameEventManagerIc.EnqueueEvent ("StartPlayingLevel", mLevel);

				// Stop the slideshow once the purchase is done.
				break;
			}

			// Moves forward once per child and then jumps back to screen 0, so with N slides the
			// loop takes N+1 intervals.
			if (aI < aNumChildren)
			{
				mSnapBase.NextScreen ();
				aI++;
			}
			else
			{
				mSnapBase.GoToScreen (0);
				aI = 0;
			}
        }
    }

    public void OnClickButton(int pButtonID)
    {
		if (pButtonID == 0)
        {
			AudioManager.PlaySfx ("ui_button_click_small");
			Fade (false, 0.3f, 0.2f);
        }
		else if (pButtonID == 1)
		{
			AudioManager.PlaySfx ("ui_button_click_small");
			// Restore is called only on iOS; on other platforms this button only plays the click
			// sound.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				IAPHelper.RestorePurchases ();
		}
		else if (pButtonID == 2)
		{
			AudioManager.PlaySfx ("ui_button_click_small");
			IAPHelper.Buy ("BuyFullVersion");
		}
    }
    
    public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
        // Play sounds for apperance and disappearance of dialog.
        if (pFadeIn)
            AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
        else
            AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");

		gameObject.GetComponent<FadeCanvasGroupPanel>().Fade(pFadeIn, pTimer, pDelay);
	}

    /// <summary>
    /// EXacty the same as in gameeventmaster
    /// </summary>
    /// <param name="pLevel"></param>
    public void SetLevel (int pLevel)
    {
        mLevel = pLevel;
    }
}
