using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor palette state; static wrappers below forward to the single instance set in Awake.
/// </summary>
public class GameEditorUIHandler : MonoBehaviour
{
    public static GameEditorUIHandler _mInstance;

    public GameObject[]         UIObjects;

    public ButtonSelectable[]   SquareButtons;
    public ButtonSelectable[]   SquareModifiers;

    public ButtonSelectable[]   RuneButtons;
    int                         mRuneButtonClickedCount;

    public ButtonSelectable[]   RuneModifierButtons;

    public InputField           RuneSpawnPercent;

    public InputField           RuneSpawnMax;
    public Text                 RuneSpawnID;

    /// <summary>
    /// -1 means nothing selected.
    /// </summary>
    int                         mSquareButtonSelectedIx = -1;
    int                         mSquareModifierSelectedIx = -1;
    int                         mRuneButtonSelectedIx = -1;

    int                         mRuneButtonClickedIx = -1;   // to track first click of the same rune

    // Use this for initialization
    void Awake ()
    {
        _mInstance = this;
	}

    #region private functions
    public int _GetSquareSelectedIx()
    {
        return mSquareButtonSelectedIx;
    }

    public Sprite _GetSquareSelectedSprite()
    {
        if (mSquareButtonSelectedIx < 0)
            return null;

        return SquareButtons[mSquareButtonSelectedIx].gameObject.GetComponent<Image>().sprite;
    }

    /// <summary>
    /// No upper bound check; pSqType must be below SquareButtons.Length.
    /// </summary>
    public Sprite _GetSquareSprite(int pSqType)
    {
        if (pSqType < 0)
            return null;

        return SquareButtons[pSqType].gameObject.GetComponent<Image>().sprite;
    }

    public void OnSquareButtonClick(int pIx)
    {
        if (pIx == mSquareButtonSelectedIx)
            return;

        if (pIx >= 0 && pIx < SquareButtons.Length)
        {
            if (mSquareButtonSelectedIx >= 0)
                SquareButtons[mSquareButtonSelectedIx].SelectionToggle(false);

            SquareButtons[pIx].SelectionToggle(true);
            mSquareButtonSelectedIx = pIx;

            LevelDataSpawner.SetSquareSelectedType(pIx);
            LevelDataSpawner.SetSquareSelectedSprite(_GetSquareSprite(pIx));
        }
    }

    public int _GetSquareModifierSelectedIx()
    {
        return mSquareModifierSelectedIx;
    }

    /// <summary>
    /// Clicking the selected modifier again deselects it and sends modifier 0.
    /// </summary>
    public void OnSquareModifierButtonClick(int pIx)
    {
        if (mSquareModifierSelectedIx >= 0)
            SquareModifiers[mSquareModifierSelectedIx].SelectionToggle(false);

        if( pIx == mSquareModifierSelectedIx)
        {
            mSquareModifierSelectedIx = -1;
            LevelDataSpawner.SetSquareSelectedModifier(0);
            return;
        }

        if (pIx >= 0 && pIx < SquareModifiers.Length)
        {
            SquareModifiers[pIx].SelectionToggle(true);
            mSquareModifierSelectedIx = pIx;

            LevelDataSpawner.SetSquareSelectedModifier(SquareModifiers[pIx].IntValue);
        }
    }

    public int _GetRuneSelectedIx()
    {
        return mRuneButtonSelectedIx;
    }


    /// <summary>
    /// Returns indices of every highlighted rune button, the runes the level may spawn; only the
    /// last one clicked has its values in the fields.
    /// </summary>
    public int[] _GetRunesSelectedIx()
    {
        List<int> lLst = new List<int>();
        for(int i = 0; i < RuneButtons.Length; i++)
        {
            if (RuneButtons[i].IsSelected())
                lLst.Add(i);
        }
        return lLst.ToArray();
    }

    private void _ResetButtonRunes()
    {
        for (int i = 0; i < RuneButtons.Length; i++)
        {
            RuneButtons[i].SelectionToggle(false);
        }
    }

    /// <summary>
    /// On Rune button click, show whether will be selecting for Rune Level or Square Level.
    /// If Rune level/Square level is enabled and a square level/rune is selected, it will show 
    /// indication only. It will not evoke the function for that button.
    /// If Rune level and a rune button is clicked, it will turn on/off the function to spawn that
    /// button for that rune level.
    /// </summary>
    /// <param name="pIx"></param>
    public void OnRuneButtonClick(int pIx)
    {
        // click of -99, means it is a refersh of the current set of the runes (from input field)
        if(pIx == -99)
        {
            if(mRuneButtonSelectedIx >= 0)
            {
                // FOR NOW will only allow one for editing, so just use the Idx
                // This is due to the way that the data sorts spawning rune levels.
                float lRuneSpawnPercent             = GetRuneSpawnPercentage();
                int lRuneSpawnMaxCount              = GetRuneSpawnMaxCount();
                LevelLoader.UpdateRuneSpawnInfo(true, mRuneButtonSelectedIx, lRuneSpawnPercent, lRuneSpawnMaxCount);
            }
            return;
        }

        if (pIx >= 0 && pIx < RuneButtons.Length)
        {
            // Currently it is not possible to spawn multiple runes of the same type. Only one id at a time.
            // use mRuneButtonSelectedIx and use that instead of a list of indexes. and a list of ids.
            if (RuneButtons[pIx].IsSelected())
            {
                // A selected rune needs a second click in a row to be deselected; the first click
                // only loads its values into the fields.
                if(mRuneButtonClickedIx == pIx)
                {
                    mRuneButtonClickedCount++;
                    if(mRuneButtonClickedCount >= 2)
                    {
                        RuneButtons[pIx].SelectionToggle(false);
                        // Passing false removes the rune's spawn entry for this level; -1 marks
                        // the values unset.
                        LevelLoader.UpdateRuneSpawnInfo(false, mRuneButtonSelectedIx, -1, -1);

                        // invalidate rune selected
                        mRuneButtonSelectedIx = -1;
                        _SetRuneSpawnData(-1.0f, -1, -1);

                        mRuneButtonClickedIx = -1;
                        mRuneButtonClickedCount = 0;
                    }
                }
                else
                {
                    mRuneButtonClickedIx = pIx;
                    mRuneButtonClickedCount = 1;
                    mRuneButtonSelectedIx = pIx;

                    float lRuneSpawnPercent             = -1.0f;
                    int lRuneSpawnMaxCount              = -1;
                    LevelLoader.GetRuneSpawnInfo(pIx, out lRuneSpawnPercent, out lRuneSpawnMaxCount);
                    _SetRuneSpawnData(lRuneSpawnPercent, lRuneSpawnMaxCount, pIx);
                }
            }
            else
            {
                mRuneButtonClickedIx = -1;
                mRuneButtonClickedCount = 0;

                // must add the prev value to quee
                if (mRuneButtonSelectedIx >= 0)
                {
                    float lRuneSpawnPercent = GetRuneSpawnPercentage();
                    int lRuneSpawnMaxCount = GetRuneSpawnMaxCount();
                    LevelLoader.UpdateRuneSpawnInfo(true, mRuneButtonSelectedIx, lRuneSpawnPercent, lRuneSpawnMaxCount);
                }

                    // Fields are refilled from the new rune before it is highlighted, so the
                    // stored values are shown.
                    float lRuneSpawnPct         = -1.0f;
                    int lRuneSpawnMaxCnt        = -1;
                    LevelLoader.GetRuneSpawnInfo(pIx, out lRuneSpawnPct, out lRuneSpawnMaxCnt);
                    _SetRuneSpawnData(lRuneSpawnPct, lRuneSpawnMaxCnt, pIx);

                RuneButtons[pIx].SelectionToggle(true);

                mRuneButtonSelectedIx = pIx;
            }
        }
    }

    /// <summary>
    /// Set Rune Selected
    /// </summary>
    /// <param name="pSelected"></param>
    /// <param name="pIx"></param>
    private void _SetRuneSelected(bool pSelected, int pIx)
    {
        if (pIx >= 0 && pIx < RuneButtons.Length)
        {
            RuneButtons[pIx].SelectionToggle(pSelected);
        }
    }

    /// <summary>
    /// Returns indices of Rune Modifiers that are selected.
    /// </summary>
    /// <returns></returns>
    public int[] _GetRuneModifiersSelected()
    {
        List<int> lLst = new List<int>();
        for (int i = 0; i < RuneModifierButtons.Length; i++)
        {
            if (RuneModifierButtons[i].IsSelected())
                lLst.Add(i);
        }
        return lLst.ToArray();
    }

    /// <summary>
    /// Reset the Rune Modifier buttons
    /// </summary>
    private void _ResetButtonRuneModifiers()
    {
        for(int i = 0; i < RuneModifierButtons.Length; i++)
        {
            RuneModifierButtons[i].SelectionToggle(false);
        }
    }

    /// <summary>
    /// On Rune Modifier button click toggle selection on/off.
    /// </summary>
    /// <param name="pIx"></param>
    public void OnRuneModifierButtonClick(int pIx)
    {
        if (pIx >= 0 && pIx < RuneModifierButtons.Length)
        {
            if (RuneModifierButtons[pIx].IsSelected())
                RuneModifierButtons[pIx].SelectionToggle(false);
            else
                RuneModifierButtons[pIx].SelectionToggle(true);
        }
    }

    /// <summary>
    /// Set Rune Modifier Button Selected
    /// </summary>
    /// <param name="pSelected"></param>
    /// <param name="pIx"></param>
    private void _SetRuneModifierBtnSelected(bool pSelected, int pIx)
    {
        if (pIx >= 0 && pIx < RuneModifierButtons.Length)
        {
            RuneModifierButtons[pIx].SelectionToggle(pSelected);
        }
    }

    /// <summary>
    /// Main palette select. We want just to select between Rune and Square level, which controls the palette behind the 
    /// mid-view section.
    /// </summary>
    /// <param name="pIx"></param>
    public void OnRuneOrSquarePaletteSelect(int pIx)
    {
        // Only two panels: index 0 shows UIObjects[0] and hides UIObjects[1]; any other value
        // shows it and hides index 0.
        int lIdx = pIx;
        int lIdxOther = -1;

        if (pIx == 0)
            lIdxOther = 1;
        else
            lIdxOther = 0;

        CanvasGroup lUIObj = UIObjects[lIdx].GetComponent<CanvasGroup>();
        lUIObj.alpha = 1.0f;
        lUIObj.interactable = true;
        lUIObj.blocksRaycasts = true;

        CanvasGroup lUIObjOther = UIObjects[lIdxOther].GetComponent<CanvasGroup>();
        lUIObjOther.alpha = 0.0f;
        lUIObjOther.interactable = false;
        lUIObjOther.blocksRaycasts = false;
    }

    /// <summary>
    /// Field text is read again rather than using pVal so both values are sent together.
    /// </summary>
    public void OnRunePercentChanged(string pVal)
    {
        if (mRuneButtonSelectedIx >= 0)
        {
            float lRuneSpawnPercent         = GetRuneSpawnPercentage();
            int lRuneSpawnMaxCount          = GetRuneSpawnMaxCount();
            LevelLoader.UpdateRuneSpawnInfo(true, mRuneButtonSelectedIx, lRuneSpawnPercent, lRuneSpawnMaxCount);
        }
    }

    public void OnRuneMaxChanged(string pVal)
    {
        if (mRuneButtonSelectedIx >= 0)
        {
            float lRuneSpawnPercent         = GetRuneSpawnPercentage();
            int lRuneSpawnMaxCount          = GetRuneSpawnMaxCount();
            LevelLoader.UpdateRuneSpawnInfo(true, mRuneButtonSelectedIx, lRuneSpawnPercent, lRuneSpawnMaxCount);
        }
    }

    private void _SetRuneSpawnData(float pRuneSpawnPercent, int pRuneSpawnMaxCount, int pRuneID)
    {
        // -1 values appear as "-1" in the fields, meaning unset.
        RuneSpawnPercent.text   = pRuneSpawnPercent.ToString();
        RuneSpawnMax.text       = pRuneSpawnMaxCount.ToString();
        RuneSpawnID.text        = string.Format("Rune: {0}", pRuneID);
    }

    private void _GetRuneSpawnData(out float pRuneSpawnPercent, out int pRuneSpawnMaxCount)
    {
        // Throws on empty or non-numeric text, unlike the getters below that map empty to -1.
        pRuneSpawnPercent       = System.Convert.ToSingle(RuneSpawnPercent.text);
        pRuneSpawnMaxCount      = System.Convert.ToInt32(RuneSpawnMax.text);
    }

    /// <summary>
    /// Empty maps to -1; non-numeric text throws FormatException, parsed with the current culture.
    /// </summary>
    private float GetRuneSpawnPercentage()
    {
        if(string.IsNullOrEmpty(RuneSpawnPercent.text))
            return -1.0f;

        return System.Convert.ToSingle(RuneSpawnPercent.text);
    }

    private int GetRuneSpawnMaxCount()
    {
        if (string.IsNullOrEmpty(RuneSpawnMax.text))
            return -1;

        return System.Convert.ToInt32(RuneSpawnMax.text);
    }
    #endregion

    public static int GetSquareSelectedIx()
    {
        return _mInstance._GetSquareSelectedIx();
    }

    public static Sprite GetSquareSelectedSprite()
    {
        return _mInstance._GetSquareSelectedSprite();
    }

    public static Sprite GetSquareSprite(int pSqType)
    {
        return _mInstance._GetSquareSprite(pSqType);
    }

    public static int[] GetRunesSelectedIx()
    {
        return _mInstance._GetRunesSelectedIx();
    }

    public static int GetRuneSelectedIx()
    {
        return _mInstance._GetRuneSelectedIx();
    }

    public static int[] GetRuneModifiersSelected()
    {
        return _mInstance._GetRuneModifiersSelected();
    }

    public static void ResetButtonRunes()
    {
        _mInstance._ResetButtonRunes();
    }

    public static void ResetButtonRuneModifiers()
    {
        _mInstance._ResetButtonRuneModifiers();
    }

    public static void SetRuneSelected(bool pSelected, int pIx)
    {
        _mInstance._SetRuneSelected(pSelected, pIx);
    }

    public static void SetRuneModifierBtnSelected(bool pSelected, int pIx)
    {
        _mInstance._SetRuneModifierBtnSelected(pSelected, pIx);
    }

    public static void SetRuneSpawnData(float pRuneSpawnPercent, int pRuneSpawnMaxCount, int pRuneID)
    {
        _mInstance._SetRuneSpawnData(pRuneSpawnPercent, pRuneSpawnMaxCount, pRuneID);
    }

    /// <summary>
    /// Get Rune spawning data: Chance for Rune to spawn and max count of spawned Runes.
    /// </summary>
    /// <param name="pRuneSpawnPercent"></param>
    /// <param name="pRuneSpawnMaxCount"></param>
    public static void GetRuneSpawnData(out float pRuneSpawnPercent, out int pRuneSpawnMaxCount)
    {
        _mInstance._GetRuneSpawnData(out pRuneSpawnPercent, out pRuneSpawnMaxCount);
    }
}
