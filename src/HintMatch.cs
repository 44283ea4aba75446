/*
 * Shows one hint arrow on the board that points from a square toward its swap target, then pulses
 * it until it times out or is hidden. Awake stores the instance in a static field, so the static
 * ShowMatch and HideMatch act on whichever instance woke last and can only be used after that.
 * ShowMatch starts spin, shrink and fade tweens and arms the timers that Update counts down, and
 * HideMatch cancels those tweens before fading out.
 */
using UnityEngine;

public class HintMatch : MonoBehaviour 
{
    private static HintMatch _mInstance;

    public Sprite[] HintSprites;
    public GameObject GameObjGlow;

    SpriteRenderer mSpriteRenderer;
    SpriteRenderer mGlowSpriteRenderer;
    bool mShowing = false;
    float mShowingTimer = 0.0f;
    float mFadeInTimer = 0.0f;
    float mAngle = 0.0f;


	// Use this for initialization
    void Awake()
    {
        _mInstance = this;
    }
	void Start () 
    {
        mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        mGlowSpriteRenderer = GameObjGlow.GetComponent<SpriteRenderer>();
	}

    // Update is called once per frame
    void Update()
    {
        if (true == mShowing)
        {
            mShowingTimer -= Time.deltaTime;

            if (mShowingTimer <= 0.0f)
            {
                _HideMatch(0.1f);
            }
            else
            {
                mFadeInTimer -= Time.deltaTime;

                if (mFadeInTimer <= 0.0f)
                {
                    mAngle += Time.deltaTime * Mathf.PI;

                    // mAngle grows by π per second, so over a 2 s cycle the scale swings between
                    // 0.43 and 0.49 and the glow alpha between 0 and 1.
                    float lScale = 0.46f + 0.03f * Mathf.Cos(mAngle);
                    gameObject.transform.localScale = new Vector3(lScale, lScale, 1.0f);

                    Color lColor = mGlowSpriteRenderer.color;
                    float lColorAlpha = 0.5f + 0.5f * Mathf.Cos(mAngle);
                    mGlowSpriteRenderer.color = new Color(lColor.r, lColor.g, lColor.b, lColorAlpha);
                }
            }
        }
    }

    void _ShowMatch(SquareInfo pSrc, SquareInfo pDest, float pTimer)
    {
        // The horizontal difference is tested first, so a diagonal target gets a left or right
        // sprite, and identical squares keep index 0. HintSprites needs at least four entries, in
        // left, right, bottom, up order.
        int lType = 0;
        if(pDest.mX < pSrc.mX) // left...
        {
            lType = 0;
        }
        else if (pDest.mX > pSrc.mX) // right
        {
            lType = 1;
        }
        else if (pDest.mY < pSrc.mY) // bot
        {
            lType = 2;
        }
        else if (pDest.mY > pSrc.mY) // up...
        {
            lType = 3;
        }

        mSpriteRenderer.sprite = HintSprites[lType];
        mGlowSpriteRenderer.sprite = HintSprites[lType];

        gameObject.transform.localPosition = pSrc.mSquare.gameObject.transform.localPosition;
        gameObject.transform.localScale = new Vector3(4f, 4f, 1f);

        LeanTween.alpha(gameObject, 1.0f, pTimer);
        LeanTween.rotateLocal(gameObject, new Vector3(0f, 0f, (360 * 2f)), pTimer * 2);
        LeanTween.scale(gameObject, new Vector3(1.0f, 1.0f, 1.0f), pTimer * 2);

        LeanTween.alpha(GameObjGlow, 1.0f, pTimer);

        mShowing = true;
        // The 7 s lifetime includes the 2 × pTimer spin-in, after which the pulse begins.
        mShowingTimer = 7.0f;
        mFadeInTimer = (pTimer * 2);
    }

    void _HideMatch(float pTimer)
    {
        if (true == mShowing)
        {
            mShowing = false;
            mShowingTimer = 0.0f;

            // Cancelling first stops the spin, shrink and fade-in tweens so they cannot overwrite
            // the fade-out.
            LeanTween.cancel(gameObject);
            LeanTween.cancel(GameObjGlow);

            LeanTween.alpha(gameObject, 0.0f, pTimer);
            LeanTween.alpha(GameObjGlow, 0.0f, pTimer);
        }
    }

    public static void ShowMatch(SquareInfo pSrc, SquareInfo pDest, float pTimer)
    {
        _mInstance._ShowMatch(pSrc, pDest, pTimer);
    }

    public static void HideMatch(float pTimer = 0.1f)
    {
        _mInstance._HideMatch(pTimer);
    }
}
