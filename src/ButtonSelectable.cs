/*
 * Tracks whether a UI button is selected and shows it by making a highlight CanvasGroup fully
 * opaque or fully transparent; IntValue and FloatValue carry per-button data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSelectable : MonoBehaviour
{
    public CanvasGroup  mHighlighter;
    public bool         mIsSelected;
    public int IntValue;
    public float FloatValue;

    public void SelectionToggle(bool pSelect)
    {
        mIsSelected = pSelect;
        if(pSelect)
        {
            mHighlighter.alpha = 1.0f;
        }
        else
        {
            mHighlighter.alpha = 0.0f;
        }
    }

    public bool IsSelected()
    {
        return mIsSelected;
    }
}
