/*
 * A selection panel that callers poll. Button 0 fades the panel out, disables that button and
 * latches a done flag, which DifficultySelected reports. GetToggleSelectedIx then turns the
 * toggles in slots 1 to 3 into a zero-based choice. Fade looks up the panel's FadeCanvasGroupPanel
 * the first time it is needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultySelect : MonoBehaviour {

    public GameObject[]     mUIObjects;                 // our UI elements

    private FadeCanvasGroupPanel mFader;

    private bool            mDifficultySelectionDone;   
    

    public void OnButtonClicked(int pButtonID)
    {
        AudioManager.PlaySfx("ui_button_click_big");

        if (pButtonID == 0)
        {
            Fade(false, 0.4f, 0.2f);
            mUIObjects[0].GetComponent<Button>().interactable = false;
            mDifficultySelectionDone = true;
        }
    }

    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        // On first use this fetches the fader from the same object; if none exists it logs and
        // returns without touching the button.
        if (mFader == null)
        {
            mFader = gameObject.GetComponent<FadeCanvasGroupPanel>();
            if (mFader == null)
            {
                GenLog.LogError("{0}.Fade(): Failed to get FadeCanvasGroupPanel", GetType().FullName);
                return;
            }
        }

        if (pFadeIn)
        {
            mUIObjects[0].GetComponent<Button>().interactable = true;
        }

        mFader.Fade(pFadeIn, pTimer, pDelay);
    }

    public bool DifficultySelected()
    {
        return mDifficultySelectionDone;
    }

    public int GetToggleSelectedIx()
    {
        int aSelectedIx = -1;

        // Slots 1 to 3 map to results 0 to 2, so an on toggle in slot 2 gives 1. The first slot
        // that is on wins, null slots are skipped, and a shorter array or no toggle on gives -1.
        for (int i = 1; i <= 3; ++i)
        {
            if (i > mUIObjects.Length - 1)
            {
                return aSelectedIx;
            }

            if (mUIObjects[i] == null)
            {
                continue;
            }

            if (mUIObjects[i].GetComponent<Toggle>().isOn)
            {
                aSelectedIx = (i - 1);
                return aSelectedIx;
            }
        }

        return aSelectedIx;
    }
}
