/*
 * Sets the level's background sprite when play first reaches GamePlay, easing it from 1.1 to
 * normal scale, and lets static callers tint it through the instance stored in Awake.
 */
using UnityEngine;

public class BackgroundLoader : MonoBehaviour
{
    static BackgroundLoader _mInstance;
    private bool mIsInitialized;

    void Awake()
    {
        _mInstance = this;
    }
    void Update()
    {
        if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay && !mIsInitialized)
        {
            InitBG();
            // Keeps the setup from repeating on later frames.
            mIsInitialized = true;
        }
    }

    void InitBG()
    {
        var bgSprite = ResourceManagerIc.GetSprite(PlayHandler.GetLevelData().mBackGroundImg, "Backgrounds");
        gameObject.GetComponentInParent<SpriteRenderer>().sprite = bgSprite;
        gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.5f).setDelay(0.3f);
    }
    public static void SetColorMag(float pColorMag)
    {
        // Equal RGB values dim or brighten without a hue shift; needs Awake to have run.
        LeanTween.color(_mInstance.gameObject, new Color(pColorMag, pColorMag, pColorMag), 0.5f);
    }


}
