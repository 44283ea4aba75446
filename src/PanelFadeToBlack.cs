/*
 * Full-screen cover whose CanvasGroup alpha is tweened to black and back; while it is shown it
 * takes input and raycasts so clicks don't reach the UI behind it. Fade(false) has Update
 * deactivate the object after pTimer + pDelay, and Fade(true) cancels that pending deactivation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelFadeToBlack : MonoBehaviour 
{
    public bool StartWithBlack;

	private bool mIsFadingOut;
	private float mFadeTimer;

    // Use this for initialization
    private void Awake()
    {
        if (StartWithBlack)
        {
            CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
            cg.interactable     = true;
            cg.blocksRaycasts   = true;
            cg.alpha            = 1.0f;
        }
    }

	// Update is called once per frame
	private void Update () 
	{
		if (mIsFadingOut)
		{
			mFadeTimer -= Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				mIsFadingOut = false;
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Input is blocked only above 0.1 alpha, e.g. 0.05 lets clicks through while 0.5 blocks them.
	/// </summary>
	public void SetAlpha(float aAlpha)
	{
		CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
		cg.alpha = aAlpha;
		bool enable = false;
		if (aAlpha > 0.1f)
			enable = true;
		cg.interactable = enable;
		cg.blocksRaycasts = enable;
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn)
		{
			gameObject.SetActive(true);
			mIsFadingOut = false;
			CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
			cg.interactable = true;
			cg.blocksRaycasts = true;
			LeanTween.alphaCanvas(cg, 1.0f, pTimer).setDelay(pDelay);
		}
		else
		{
			CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
			cg.interactable = false;
			cg.blocksRaycasts = false;
			// A zero duration sets alpha at once with no tween; the object is still deactivated
			// after pDelay.
			if(pTimer > Mathf.Epsilon)
				LeanTween.alphaCanvas(cg, 0.0f, pTimer).setDelay(pDelay);
			else
				cg.alpha = 0.0f;
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}
}
