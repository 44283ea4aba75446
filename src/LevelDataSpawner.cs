/*
 * Runs a level-editor screen for a 19×14 board whose outer 2-cell ring is always blocked, so only
 * the inner 15×10 squares exist as spawned ReplaceRune children of SquareSpawnPanel. Loading walks
 * a flat 266-entry row-major SquareProps array into those children, and saving walks the same
 * coordinates back, finding each cell's child by (y-2)*15+(x-2). Awake stores the instance for the
 * static wrappers, so they must not run before Awake. Static fields hold the current brush
 * (sprite, modifier letter, square type) for the static getters, plus the square picked for unlock
 * editing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelDataSpawner : MonoBehaviour
{
    private void Awake()
    {
        // Every static wrapper below calls through this reference, so it has to be set before any
        // of them runs.
        _mInstance = this;

        // Sets LeanTween's tween capacity once, before any tween is started.
        LeanTween.init(8192);
    }

    private void Update()
    {
        // The panel for the number of winning runes is shown only for dropdown options 1 and 3. It
        // is checked every frame, so it follows the dropdown without a change handler.
        if (this.WinningConditionsDropdown.value == 1 || this.WinningConditionsDropdown.value == 3)
        {
            this.WinningRunesNumPanel.SetActive(true);
            return;
        }
        this.WinningRunesNumPanel.SetActive(false);
    }

    private void Start()
    {
        if (this.SquareSpawnPanel.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during the
            // loop and every old child is removed.
            for (int i = 0; i < this.SquareSpawnPanel.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(this.SquareSpawnPanel.transform.GetChild(i).gameObject);
            }
        }

        // Fills the editable area with 10 rows of 15 placeholder squares. This is the same count
        // and order that GetSquareData indexes into.
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 15; j++)
            {
                ReplaceRune sq = Instantiate(this.SquareObj, this.SquareSpawnPanel.transform).GetComponent<ReplaceRune>();
                sq.mOverrideSprite = DefaultSquareSprite;
                sq.mTileID = 0;
                sq.mX = j;
                sq.mY = i;
            }
        }
    }

    private void _ResetOnLevelLoad()
    {
        aSpriteToReplace = DefaultSquareSprite;
        mSpriteToReplace = aSpriteToReplace;

        mReplaceRune = null;
    }

    public void _LoadSquareGrid(LevelData pLevelData)
    {
        if (this.SquareSpawnPanel.transform.childCount > 0)
        {
            for (int i = 0; i < this.SquareSpawnPanel.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(this.SquareSpawnPanel.transform.GetChild(i).gameObject);
            }
        }

        // aIndx is the row-major index into the full 19-wide array (y*19+x). j only numbers the
        // spawned squares, so cell (2,2) reads entry 40 and is named Sqr_0.
        int j = 0, aIndx = 0, aOffsetX = 2, aOffsetY = 2;

        if (pLevelData.mSquareData == null || pLevelData.mSquareData.Length == 0)
        {
            // With no saved data, a fresh 266-entry array is built in place on pLevelData. Every
            // cell starts BLOCKED, and only the inner cells also get a spawned square.
            pLevelData.mSquareData = null;
            pLevelData.mSquareData = new SquareProps[266];
            int totalIndx = 0, xOffset = 2, yOffset = 2;
            for (int y = 0; y < 14; y++)
            {
                for (int x = 0; x < 19; x++)
                {
                    SquareProps prps = new SquareProps(SquareType.BLOCKED);
                    // The margin test keeps x in 2..16 and y in 2..11. That leaves 15×10 = 150
                    // inner cells, which matches the children GetSquareData expects.
                    if (y < yOffset || x < xOffset || y >= 14 - yOffset || x >= 19 - xOffset)
                    {
                        prps.mSquareType = SquareType.BLOCKED;
                    }
                    else
                    {
                        prps.mSquareType = SquareType.BLOCKED;
                        GameObject go = UnityEngine.Object.Instantiate(this.SquareObj, this.SquareSpawnPanel.transform);
                        go.name = string.Format("Sqr_({0},{1})", x, y);
                        SetSquareData(go, ref prps, x, y);
                    }

                    pLevelData.mSquareData[totalIndx++] = prps;
                }
            }
        }
        else
        {
            for (int y = 0; y < 14; y++)
            {
                for (int x = 0; x < 19; x++)
                {
                    // Border cells still advance aIndx, so the flat index stays aligned with (x,y)
                    // even though nothing is spawned for them.
                    if (y < aOffsetY || x < aOffsetX || y >= 14 - aOffsetY || x >= 19 - aOffsetX)
                    {
                        aIndx += 1;
                        continue;
                    }

                    GameObject go = UnityEngine.Object.Instantiate(this.SquareObj, this.SquareSpawnPanel.transform);
                    go.name = "Sqr_" + j;
                    // Passed by ref, so the square gets its sprite, tile id and flags straight
                    // from the array element.
                    SetSquareData(go, ref pLevelData.mSquareData[aIndx], x, y);
                    ++j;
                    aIndx += 1;
                }
            }
        }
    }

    private void SetSquareData(GameObject pGameObject, ref SquareProps pSqProps, int pX, int pY)
    {
        ReplaceRune pSq = pGameObject.GetComponent<ReplaceRune>();

        pSq.mOverrideSprite = GameEditorUIHandler.GetSquareSprite((int)pSqProps.mSquareType);
        pSq.mTileID = (int)pSqProps.mSquareType;
        pSq.mX = pX;
        pSq.mY = pY;
        // The full props are kept on the square so GetSquareData can copy back the unlock count
        // and unlock rune id, which have no other home on the square.
        pSq.mProps = pSqProps;

        pSq.mSqPropsStr = "";

        // Only one letter is kept, checked in the order 2 (D), 1 (B), 4 (H). A value with bits 1
        // and 2 both set shows as "D", and on save it comes back as 2 only.
        if ((pSqProps.mProperties & 2) == 2)
        {
            pSq.mSqPropsStr = "D";
        }
        else if ((pSqProps.mProperties & 1) == 1)
        {
            pSq.mSqPropsStr = "B";
        }
        else if ((pSqProps.mProperties & 4) == 4)
        {
            pSq.mSqPropsStr = "H";
        }
    }

    public SquareProps GetSquareData(int pX, int pY, int pRealIx)
    {
        int aOffsetX = 2, aOffsetY = 2;
        SquareProps pSqProps = new SquareProps(SquareType.BLOCKED);

        // Cells in the 2-wide border are not backed by a child; they always save as a new BLOCKED
        // entry with no flags.
        if (pX < aOffsetX || pX >= 19 - aOffsetX ||
            pY < aOffsetY || pY >= 14 - aOffsetY)
        {
            return pSqProps;
        }

        // Example: (2,2) maps to child 0 and (16,11) maps to 9*15+14 = 149, the last of the 150
        // children.
        int indx = ((pY - aOffsetY) * 15) + (pX - aOffsetX);

        ReplaceRune pSq = this.SquareSpawnPanel.transform.GetChild(indx).gameObject.GetComponent<ReplaceRune>();

        pSqProps.mSquareType = (SquareType)pSq.mTileID;

        // This reverses SetSquareData's letter coding, turning D into bit 2, B into bit 1 and H
        // into bit 4. Any other text leaves mProperties unchanged.
        if (pSq.mSqPropsStr == "D")
        {
            pSqProps.mProperties |= 2;
        }
        else if (pSq.mSqPropsStr == "B")
        {
            pSqProps.mProperties |= 1;
        }
        else if (pSq.mSqPropsStr == "H")
        {
            pSqProps.mProperties |= 4;
        }

        pSqProps.mUnlockCount = pSq.mProps.mUnlockCount;
        pSqProps.mUnlockRuneID = pSq.mProps.mUnlockRuneID;

        return pSqProps;
    }

    public void _GetSquareGridData(LevelData pLevelData)
    {
        int i = 0;
        // Replaces the level's array with a new one of 266 cells, filled row by row in the same
        // order _LoadSquareGrid reads it.
        pLevelData.mSquareData = null;
        pLevelData.mSquareData = new SquareProps[266];

        for (int y = 0; y < 14; y++)
        {
            for (int x = 0; x < 19; x++)
            {
                pLevelData.mSquareData[i++] = GetSquareData(x, y, i);
            }
        }
    }

    private void SetRunePercentAndMaxCount(int pIndex, Sprite pRuneSprite)
    {
        aRuneSprite = pRuneSprite;
        Debug.Log(aRuneSprite.name);

        // -1 means no rune has been shown yet. The first call then saves the fields under the rune
        // being opened.
        if (this.aCurrentSelected == -1)
        {
            this.aCurrentSelected = pIndex;
        }

        // The input fields still show the previous rune's values, so they are saved under
        // aCurrentSelected before the fields are refilled. Text that is not a number makes Convert
        // throw here.
        if (LevelLoader.mAllowedRunePercent.ContainsKey(this.aCurrentSelected))
        {
            LevelLoader.mAllowedRunePercent[this.aCurrentSelected] = Convert.ToSingle(this.AllowedRunePercent.text);
            LevelLoader.mAllowedRuneMaxCount[this.aCurrentSelected] = Convert.ToInt32(this.AllowedRuneMaxCount.text);
        }
        else
        {
            LevelLoader.mAllowedRunePercent.Add(this.aCurrentSelected, Convert.ToSingle(this.AllowedRunePercent.text));
            LevelLoader.mAllowedRuneMaxCount.Add(this.aCurrentSelected, Convert.ToInt32(this.AllowedRuneMaxCount.text));
        }

        this.RuneNumber.text = "Rune:" + (pIndex + 1).ToString();

        if (LevelLoader.mAllowedRunePercent.ContainsKey(pIndex))
        {
            this.AllowedRunePercent.text = LevelLoader.mAllowedRunePercent[pIndex].ToString();
            this.AllowedRuneMaxCount.text = LevelLoader.mAllowedRuneMaxCount[pIndex].ToString();
        }
        else
        {
            // A rune with no stored values shows -1 in both fields.
            this.AllowedRunePercent.text = "-1";
            this.AllowedRuneMaxCount.text = "-1";
        }
        this.aCurrentSelected = pIndex;
    }

    private void SetSquareSprite(Toggle pToggle)
    {
        if (pToggle.isOn)
        {
            // The sprite comes from the Image on the toggle's first grandchild. Turning the toggle
            // off switches the brush to the clear tile.
            this.aSpriteToReplace = pToggle.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite;
        }
        else
        {
            this.aSpriteToReplace = this.DefaultClearTile;
        }
        // Copied to the static field so that GetSquareSelectedSprite returns the same brush.
        mSpriteToReplace = aSpriteToReplace;
    }

    public void SetSquarePropsText(Toggle pToggle)
    {
        if (pToggle.isOn)
        {
            // The label text on the toggle's second child becomes the modifier letter returned by
            // GetSquareSelectedModifier.
            mSqProps = pToggle.transform.GetChild(1).GetComponent<Text>().text;
        }
        else
        {
            mSqProps = "";
        }
    }

    private void OnClickSquareObj(GameObject pObj)
    {
        // With no brush sprite chosen, a click leaves the square's image as it is.
        if (this.aSpriteToReplace != null)
        {
            pObj.GetComponent<Image>().overrideSprite = this.aSpriteToReplace;
        }
    }

    private void OnClickWinningRune(GameObject aObj)
    {
        aObj.GetComponent<Image>().overrideSprite = this.aRuneSprite;
    }

    private void OnBackgroundvalueChanged(Sprite pBGSprite)
    {
        this.BackgroundImage.overrideSprite = pBGSprite;
    }

    private void _SetBackground(LevelData pLevelData)
    {
        // The background and the border are selected by their option text. If no option text
        // matches, that selection is left unchanged.
        for (int j = 0; j < LevelBGDropdown.options.Count; j++)
        {
            if (pLevelData.mBackGroundImg == LevelBGDropdown.options[j].text)
            {
                // There is no break, so if several options share the text, the last match wins.
                // The border loop below stops at its first match instead.
                LevelBGDropdown.value = j;
            }
        }

        for (int j = 0; j < BorderDropdown.options.Count; j++)
        {
            if (pLevelData.mBorderImgSet == BorderDropdown.options[j].text)
            {
                BorderDropdown.value = j;
                return;
            }
        }
    }

    public void OnSquareLockDataChange(string pUnlockNumber)
    {
        // The parameter is ignored and the field's text is read instead. An empty field, or no
        // selected square, leaves the props unchanged. Text that is not an integer makes Convert
        // throw.
        if (SquareUnlockCount == null || string.IsNullOrEmpty(SquareUnlockCount.text))
        {
            return;
        }
        if (mReplaceRune == null)
        {
            return;
        }

        mReplaceRune.mProps.mUnlockCount = Convert.ToInt32(this.SquareUnlockCount.text);
    }

    public void OnSquareLockRuneIDDataChange(string pUnlockNumber)
    {
        if (SquareUnlockRuneID == null || string.IsNullOrEmpty(SquareUnlockRuneID.text))
        {
            return;
        }
        if (mReplaceRune == null)
        {
            return;
        }

        // Writes into the selected square's props, which GetSquareData copies into the saved
        // level.
        mReplaceRune.mProps.mUnlockRuneID = Convert.ToInt32(this.SquareUnlockRuneID.text);
    }

    public static Sprite GetSquareSelectedSprite()
    {
        return mSpriteToReplace;
    }

    public static string GetSquareSelectedModifier()
    {
        return mSqProps;
    }

    public static int GetSquareSelectedType()
    {
        return mSqType;
    }

    public static void SetSquareSelectedSprite(Sprite pSpr)
    {
        mSpriteToReplace = pSpr;
    }

    public static void SetSquareSelectedModifier(int pModif)
    {
        mSqProps = "";
        // Maps the flag bits 1, 2 and 4 to the same letters SetSquareData uses. Any other value,
        // including combined bits, clears the modifier.
        if (pModif == 1)
        {
            mSqProps = "B";
        }
        else if (pModif == 2)
        {
            mSqProps = "D";
        }
        else if (pModif == 4)
        {
            mSqProps = "H";
        }
    }

    public static void SetSquareSelectedType(int pSqType)
    {
        mSqType = pSqType;
    }

    public static void SetBackground(LevelData pLevelData)
    {
        _mInstance._SetBackground(pLevelData);
    }

    public static void ResetOnLevelLoad()
    {
        _mInstance._ResetOnLevelLoad();
    }

    public static void LoadSquareGrid(LevelData pLevelData)
    {
        _mInstance._LoadSquareGrid(pLevelData);
    }

    public static void GetSquareGridData(LevelData pLevelData)
    {
        _mInstance._GetSquareGridData(pLevelData);
    }

    public static void OnSquareSelected(ReplaceRune pReplaceRune)
    {
        // The square is stored before the fields are written, so the handlers above write back to
        // this square and not the previous one.
        _mInstance.mReplaceRune = pReplaceRune;

        _mInstance.SquareUnlockCount.text = pReplaceRune.mProps.mUnlockCount.ToString();
        _mInstance.SquareUnlockRuneID.text = pReplaceRune.mProps.mUnlockRuneID.ToString();
    }

    [Header("GameBoard")]
    public GameObject SquareSpawnPanel;
    public GameObject SquareObj;
    public Sprite DefaultSquareSprite;
    public GameObject[] SquarePropsToggles;

    [Header("Dropdowns")]
    public Dropdown GameModeDropdown;
    public Dropdown WinningConditionsDropdown;
    public Dropdown LosingConditionsDropdown;
    public GameObject WinningRunesNumPanel;

    [Header("Runes Spawning Panels")]
    public GameObject AllowedRuneSpawnPanel;
    public GameObject AllowedSpecialRuneSpawnPanel;
    public GameObject AllowedModifiersSpawnPanel;
    public GameObject AllowedRuneObj;
    public GameObject AllowedSpecialRuneObj;
    public GameObject AllowedModifierObj;

    [Header("Rune Sprites")]
    public Sprite[] RuneSprites;
    public Sprite[] SpecialRuneSprites;
    public Sprite[] ModifiersSprites;

    [Header("Spawn Percent/Max Count")]
    public InputField AllowedRunePercent;
    public InputField AllowedRuneMaxCount;
    public Text RuneNumber;
    public Text LevelData;
    public Sprite DefaultClearTile;
    public Sprite[] SquareSprites;

    [Header("Winning Runes")]
    public GameObject[] WinningRunes;
    public InputField[] WinningRuneNumbers;

    [Header("Generic Variables")]
    public InputField LoseValueText;
    public InputField ModifiersPercentText;
    public InputField ModifiersMaxCountText;

    [Header("Background and borders")]
    public Dropdown LevelBGDropdown;
    public Dropdown BorderDropdown;
    public Image BackgroundImage;
    public Sprite[] LevelBackgroundImg;

    private Sprite aRuneSprite;
    private Sprite aSpriteToReplace;

    /// <summary>
    /// Index of the rune whose values the percent and max-count fields currently hold; -1 until the
    /// first selection.
    /// </summary>
    private int aCurrentSelected = -1;

    private static LevelDataSpawner _mInstance = null;

    private ReplaceRune mReplaceRune;

    public InputField SquareUnlockCount;
    public InputField SquareUnlockRuneID;

    /// <summary>
    /// Static brush state, shared through the static getters and setters with code that has no
    /// reference to the instance.
    /// </summary>
    private static Sprite mSpriteToReplace = null;

    private static string mSqProps = "";

    /// <summary>
    /// The selected square type starts at 4 until SetSquareSelectedType changes it.
    /// </summary>
    private static int mSqType = 4;
}
