/*
 * Shows and hides an in-game panel. Fade(true) activates the panel and tweens its canvas alpha to
 * 1, while the first UI object scales from 0.5 to 1 with an overshoot. Fade(false) tweens both
 * back and lets Update deactivate the object once the fade time has run out.
 */
using UnityEngine;

/// <summary>
/// Simple script that fades the downspawning panel
/// </summary>
public class UIInGameMenu : MonoBehaviour, Fadeable
{
    public GameObject[] mUIObjects;

    bool mIsFadingOut = false;
    bool mDieOnFadeout = false;
    float mFadeTimer = 0f;

    void Update()
    {
        if (mIsFadingOut)
        {
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0f)
            {
                mIsFadingOut = false;
                gameObject.SetActive(false);
                if(mDieOnFadeout)
                {
                    // The deactivated panel is destroyed as well only if ToogleDieOnFadeout(true)
                    // was called before the wait ended.
                    GameObject.Destroy(gameObject,0.001f);
                }
            }
        }
    }

    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn)
        {
            gameObject.SetActive(true);
            mIsFadingOut = false;
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, pTimer).setDelay(pDelay);

            RectTransform rect = mUIObjects[0].GetComponent<RectTransform>();
            // The scale is reset to 0.5 first, so each fade-in starts from the same size.
            rect.localScale = new Vector3(0.5f, 0.5f, 1f);
            LeanTween.scale(rect, new Vector3(1f, 1f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
        }
        else
        {
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, pTimer).setDelay(pDelay);
            LeanTween.scale(mUIObjects[0].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay(pDelay);
            mIsFadingOut = true;
            // The wait includes the delay. A fade-in during this wait stops the pending
            // deactivation.
            mFadeTimer = pTimer + pDelay;
        }
    }

    public void ToogleDieOnFadeout(bool pDieOnFadeOut)
    {
        mDieOnFadeout = pDieOnFadeOut;
    }
}
