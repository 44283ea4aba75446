/*
 * Runs the lose dialog as a timed sequence. Fade(true) scales and spins the central element in and
 * enters FadingIn; Update moves to Idle once the fade time has passed, and after Life more seconds
 * it enqueues StartFadeOutGame and marks itself FadingOut. Fade(false) fades the panel out, and
 * Update then deactivates it, also destroying it if mDieOnFadeout is set. Update pulses the
 * background alpha every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// UI for lose dialog
/// </summary>
public class UILoseDialog : MonoBehaviour
{
    enum State { Start, FadingIn, FadingOut, Idle, End };

    public GameObject[] mUIObjects;
    public float Life = 5f;

    bool mIsFadingOut = false;
    bool mDieOnFadeout = false;
    /// <summary>
    /// mFadeTimer is shared: it counts the fade-in, then the Idle life, then the fade-out wait.
    /// </summary>
    float mFadeTimer = 0f;

    Image mBgImg;
    Color mBgImgCol;
    float mBgImgTimerAccu = 0f;

    State mState = State.Start;

    void Start()
    {
        mBgImg = mUIObjects[0].GetComponent<Image>();
        mBgImgCol = mBgImg.color;
    }

    void Update()
    {
        if (mIsFadingOut)
        {
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0f)
            {
                mIsFadingOut = false;
                gameObject.SetActive(false);
                if (mDieOnFadeout)
                {
                    GameObject.Destroy(gameObject, 0.001f);
                }
            }
        }

        if (mState == State.FadingIn)
        {
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0f)
            {
                mState = State.Idle;
                mFadeTimer = Life;
            }
        }
        else if (mState == State.Idle)
        {
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0f)
            {
                mState = State.FadingOut;
                // Because the state changes here, the event is enqueued only once. The dialog
                // stays visible until Fade(false) is called.
                GameEventManagerIc.EnqueueEvent("StartFadeOutGame", 0f);
            }
        }

        mBgImgTimerAccu += Time.deltaTime;
        Color newCol = mBgImgCol;
        // Alpha swings 0.1 above and below the colour read in Start, completing one cycle about
        // every 1.57 s (2π / 4).
        newCol.a += (float)(0.1f * System.Math.Sin(4.0 * mBgImgTimerAccu));
        mBgImg.color = newCol;
    }

    /// <summary>
    /// Setup dialog text
    /// Localization expected
    /// </summary>
    /// <param name="pText">Localization key of the text</param>
    public void Setup(string pText)
    {
        // mUIObjects[2] holds the message. The key is stored on its LocalizationHelper, its
        // current translation is written at once, and ForceMeshUpdate(true) rebuilds the text mesh
        // right away.
        GameObject go = mUIObjects[2];
        go.GetComponent<LocalizationHelper>().TextID = pText;

        TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
        text.text = I2.Loc.LocalizationManager.GetTranslation(pText);
        text.ForceMeshUpdate(true);
    }

    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn)
        {
            AudioManager.PlaySfx("sfx_level_stats_fadein");
            gameObject.SetActive(true);
            mIsFadingOut = false;
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, pTimer).setDelay(pDelay);

            RectTransform rect = mUIObjects[1].GetComponent<RectTransform>();
            rect.localScale = new Vector3(0.2f, 0.2f, 1f);
            LeanTween.scale(rect, new Vector3(1f, 1f, 1f), pTimer*0.95f).setDelay(pDelay).setEase(LeanTweenType.easeInQuad);
            LeanTween.rotate(rect, 361f, pTimer).setDelay(pDelay).setEase(LeanTweenType.easeInQuad);

            mFadeTimer = pTimer + pDelay;
            mState = State.FadingIn;
        }
        else
        {
            AudioManager.PlaySfx("sfx_level_stats_fadeout");
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, pTimer*0.9f).setDelay(pDelay);
            LeanTween.scale(mUIObjects[1].GetComponent<RectTransform>(), new Vector3(0.1f, 0.1f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);
            mIsFadingOut = true;
            mFadeTimer = pTimer + pDelay;
            mState = State.FadingOut;
        }
    }
}
