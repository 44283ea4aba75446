/*
 * Shows and hides the rune power bar along with the board. When the board enters Playing it fades
 * in, and when the play state becomes RemovingBoard it fades out, then deactivates itself after
 * the fade. Element 0 is the bar that gets scaled, and elements 1 and 2 hold the trident and
 * shuffle buttons, whose own Fade calls are driven from here.
 */
using UnityEngine;

public class RunePowersDisplay : MonoBehaviour
{
    public GameObject[] mUIObjects;

    public Vector3 StartPos;
    public Vector3 EndPos;

    /// <summary>
    /// Flipped before each call to Fade, so each transition starts its fade only once rather than
    /// every frame.
    /// </summary>
    public bool mIsShowing = false;
    private bool mIsFadingOut = false;
    private bool mDieOnFadeout = false;
    private float mFadeTimer = 0.0f;

    void Update()
    {
        //fade in
        if (!mIsShowing )
        {
            if(BoardManager.GetBoardState() == BoardManager.State.Playing)
            {
                mIsShowing = true;

                Fade(true, 0.5f, 0.001f);
            }
        }
        //fade out
        else if(PlayHandler.GetPlayState() == PlayHandler.PlayState.RemovingBoard)
        {
            mIsShowing = false;

            Fade(false, 0.5f, 0.001f);
        }

        //wait for fading out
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

    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn)
        {
            gameObject.SetActive(true);
            mIsFadingOut = false;

            mUIObjects[0].transform.localScale = Vector3.one;

            string currSetName = PlayHandler.GetLevelSetName();
            int currLevel = GameManagerIc.GetCurrentLevel();
            // On the first two levels, 0 and 1, of this set, neither button's Fade is called.
            if (currSetName == "Angkor Campaign" && currLevel <= 1)
            {
                //don't fade in first two runes on level 0 & 1
            }
            else
            {
                // Buttons fade in over half the bar's time, 0.25 s for the 0.5 s used in Update.
                mUIObjects[1].GetComponent<RunePowerTrident>().Fade(true, pTimer / 2.0f, pDelay);
                mUIObjects[2].GetComponent<RunePowerShuffle>().Fade(true, pTimer / 2.0f, pDelay);
            }


        }
        else
        {
            // Buttons fade over 0.8 of the time, 0.4 s, so they finish before this object
            // deactivates at pTimer plus pDelay, 0.501 s.
            mUIObjects[1].GetComponent<RunePowerTrident>().Fade(false, pTimer * 0.8f, pDelay);
            mUIObjects[2].GetComponent<RunePowerShuffle>().Fade(false, pTimer * 0.8f, pDelay);

            // The bar shrinks to half size as it hides; a later fade-in resets its scale to one.
            LeanTween.scale(mUIObjects[0], new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);

            mIsFadingOut = true;
            mFadeTimer = pTimer + pDelay;
        }
    }
}
