/*
 * Slides the list panel and the hint and skip buttons in and out, shows the win dialog, and starts
 * leaving the level, all in response to game events. HOGBeginPlay runs the fader and slides the
 * panel to y 0 and the buttons to -50, then asks for tutorials. HOGObjectsAllFound slides them
 * back to -128 and 50. HOGShowWinDialog shows stars and score. Exit and continue both fade to
 * black, set a PlayerPrefs flag and raise StartFadeOutGame. OnButtonClicked raises
 * HOGObjectsAllFound directly.
 */
using System.Linq;
using UnityEngine;

public class UIHandler : MonoBehaviour
{
    public GameObject mWinDialog = null;
    public GameObject mHOGListPanel = null;
    public GameObject mButtonHint = null;
    public GameObject mButtonSkip = null;
    public GameObject mFader = null;

    // Start is called before the first frame update
    void Start()
    {
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("HOGObjectsAllFound", GameEventHandler);
        GameEventManagerIc.AddHandler("HOGShowWinDialog", GameEventHandler);
        GameEventManagerIc.AddHandler("HOGBeginPlay", GameEventHandler);
        GameEventManagerIc.AddHandler("WinDialogExitGame", GameEventHandler);
        GameEventManagerIc.AddHandler("WinDialogContinueGame", GameEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("HOGObjectsAllFound", GameEventHandler);
        GameEventManagerIc.RemoveHandler("HOGShowWinDialog", GameEventHandler);
        GameEventManagerIc.RemoveHandler("HOGBeginPlay", GameEventHandler);
        GameEventManagerIc.RemoveHandler("WinDialogExitGame", GameEventHandler);
        GameEventManagerIc.RemoveHandler("WinDialogContinueGame", GameEventHandler);
    }

    void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "HOGObjectsAllFound")
        {
            // The slide-out starts 1.6 s after the event and ends at 2.1 s.
            float aWait = 1.6f;
            float aTime = 0.5f;

            {
                RectTransform aRectTform = mHOGListPanel.gameObject.GetComponent<RectTransform>();
                // LeanTween.value is not tied to a GameObject, so LeanTween.cancel on these
                // objects does not stop it. Only y changes; x is kept.
                LeanTween.value(0.0f, -128.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                );
            }

            {
                RectTransform aRectTform = mButtonSkip.gameObject.GetComponent<RectTransform>();
                LeanTween.value(-50.0f, 50.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                );
            }
            {
                RectTransform aRectTform = mButtonHint.gameObject.GetComponent<RectTransform>();
                LeanTween.value(-50.0f, 50.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                );
            }
        }

        // This test is a separate if; the else-if chain below hangs off it, which works because
        // each event has one type.
        if (pEvent.mEventType == "HOGBeginPlay")
        {
            float aWait = 0.5f;
            float aTime = 0.4f;
            // Runs the fader with false, the opposite flag from the exit paths.
            mFader.GetComponent<PanelFadeToBlack>().Fade(false, 0.3f, 0.0f);
            {
                RectTransform aRectTform = mHOGListPanel.gameObject.GetComponent<RectTransform>();
                LeanTween.value(-128.0f, 0.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                );
            }
            {
                RectTransform aRectTform = mButtonSkip.gameObject.GetComponent<RectTransform>();
                LeanTween.value(50.0f, -50.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                );
            }
            {
                RectTransform aRectTform = mButtonHint.gameObject.GetComponent<RectTransform>();
                LeanTween.value(50.0f, -50.0f, aTime).setDelay(aWait).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float aVal) =>
                {
                    aRectTform.anchoredPosition = new Vector2(aRectTform.anchoredPosition.x, aVal);
                }
                ).setOnComplete(() =>
                {
                    GameEventManagerIc.EnqueueEvent("ShowHOGTutorials", new object[] { mHOGListPanel, mButtonHint });
                });
            }
        }
        else if (pEvent.mEventType == "HOGShowWinDialog")
        {
            PlayStatsIc aStats = GameManagerIc.GetPlayStats();
            mWinDialog.SetActive(true);
            // Stars are truncated, so after a win with all objects found this is 2 or 3.
            mWinDialog.GetComponent<UIWinDialog>().Show((int)aStats.mStars, aStats.mScore, 0.5f);
        }
        else if (pEvent.mEventType == "WinDialogExitGame")
        {
            // The fader starts after 0.3 s and runs 0.3 s, matching the 0.6 passed with
            // StartFadeOutGame.
            mFader.GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.3f);
            // set playerprefs fade in from black
            PlayerPrefs.SetInt("FadeInFromBlack", 1);
            GameEventManagerIc.EnqueueEvent("StartFadeOutGame", 0.6f);
        }
        else if (pEvent.mEventType == "WinDialogContinueGame")
        {
            // Same steps as exit; the two events differ only in their name here.
            mFader.GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.3f );
            // set playerprefs fade in from black
            PlayerPrefs.SetInt("FadeInFromBlack", 1);
            GameEventManagerIc.EnqueueEvent("StartFadeOutGame", 0.6f);

        }
    }

    public void OnButtonClicked()
    {
        AudioManager.PlaySfx("ui_button_click_big", -1, 0.0f);
        // Passes 1.2 as event data; the handler above does not read it.
        GameEventManagerIc.EnqueueEvent("HOGObjectsAllFound", 1.2f);
    }
}
