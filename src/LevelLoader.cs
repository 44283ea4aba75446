/*
 * Drives the level editor screen. The working level lives in mCurLevelData, placed by
 * mCurLevelNumber and mCurDifficulty, while GameEditorLevelDataHandler holds the whole set by
 * level and difficulty and loads and saves the file. FetchDataFromEditorUI reads the dropdowns,
 * fields, rune buttons and grid into mCurLevelData, and PushLevelDataToEditorUI writes a LevelData
 * back out to them. The next, previous, first, last, jump and difficulty handlers all fetch the
 * UI, store it under the old position, change the position, read the new level from the handler
 * and push it. Per-rune spawn percent and max count live in two static dictionaries that other
 * code edits through UpdateRuneSpawnInfo, each push rebuilds and each fetch reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static rune-spawn methods use it only to do nothing before an editor
    /// exists.
    /// </summary>
    private static LevelLoader _mInstance = null;

    /// <summary>
    /// The level being edited; navigation stores it into GameEditorLevelDataHandler and then
    /// replaces it.
    /// </summary>
    private LevelData mCurLevelData = new LevelData();
    /// <summary>
    /// Clipboard for copy and paste; it starts as an empty level, so pasting before any copy blanks
    /// the editor.
    /// </summary>
    private LevelData mLevelToBeCopied = new LevelData();
    /// <summary>
    /// -1 means no level is shown, which Update labels as No Data.
    /// </summary>
    private int mCurLevelNumber = -1;
    /// <summary>
    /// Index into TogglesDifficulty, and the difficulty key passed to GameEditorLevelDataHandler.
    /// </summary>
    private int mCurDifficulty = -1;
    /// <summary>
    /// Start replaces this with the last name stored in PlayerPrefs, or with empty text on first
    /// run.
    /// </summary>
    private string mCurFileName = "LevelData";

    [Header("Dropdowns")]
    public Dropdown GameModeDropdown;
    public Dropdown WinningConditionsDropdown;
    public Dropdown LosingConditionsDropdown;

    [Header("Winning Runes Data")]
    public InputField[] WinningRunesNum;
    public Toggle[] TogglesDifficulty;

    public Text CurrentDataFileText;
    public Text CurrentLevel;
    public InputField LevelDataFileName;
    public InputField CampaignName;
    public GameObject SquareGridPanel;
    public LevelDataSpawner LevelDataSpawnerObj;


    [Header("Generic Variables")]
    public InputField LoseValueTextMoves;
    public InputField LoseValueTextTime;
    public InputField ModifiersPercentText;
    public InputField ModifiersMaxCountText;

    [Header("Background and borders")]
    public Dropdown LevelBGDropdown;
    public Dropdown BorderDropdown;

    /// <summary>
    /// Keyed by rune ID and static, so UpdateRuneSpawnInfo and GetRuneSpawnInfo reach them without
    /// an instance; each push replaces both, and GetAllowedRunesData reads them for every selected
    /// rune.
    /// </summary>
    public static Dictionary<int, float> mAllowedRunePercent = new Dictionary<int, float>();
    public static Dictionary<int, int> mAllowedRuneMaxCount = new Dictionary<int, int>();

    private TextAsset mLevelDataTextAsset;

    void Awake()
    {
        _mInstance = this;
    }

    void Start()
    {
        // Restores the name saved by UpdateCurFileName, but only fills the field; nothing is
        // loaded until the load button is pressed.
        mCurFileName = PlayerPrefs.GetString("LevelEditorLastFileName", "");
        LevelDataFileName.text = mCurFileName;

        // The last played track and the menu, map and victory tracks each go to AudioManager.Fade
        // with the same 0.5 and true arguments.
        PlayStatsIc lPlrPlayStats = GameManagerIc.GetPlayStats();
        if (lPlrPlayStats != null)
        {
            AudioManager.Fade(lPlrPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr, 0.5f, true);
        }
        AudioManager.Fade("menu", 0.5f, true);
        AudioManager.Fade("map", 0.5f, true);
        AudioManager.Fade("VictoryMusic", 0.5f, true);
    }

    void Update()
    {
        // Refreshed every frame, so any handler that changes mCurLevelNumber is shown without
        // further calls.
        if (mCurLevelNumber >= 0)
        {
            CurrentLevel.text = "Level " + mCurLevelNumber;
        }
        else
        {
            CurrentLevel.text = "No Data";
        }
    }

    public void OnClickButtonPlay()
    {
        // Saves first so the play test reads the file as edited; an empty file name or empty set
        // only shows a dialog, and the play test still starts.
        OnClickSaveLevelButton();

        //Start a new profile, called EditorPlayTest for the level being tested
        if (!PlrProfileManager.ExistsProfile("EditorPlayTest"))
        {
            PlrProfileManager.AddPlrProfile("EditorPlayTest");
        }
        PlrProfileManager.SetCurrentProfile("EditorPlayTest");
        PlrProfileManager.SavePlrProfiles();

        PlayerPrefs.SetString("EditorPlayFile", mCurFileName);
        PlayerPrefs.SetInt("EditorPlayLevel", mCurLevelNumber);
        // Enum settings are written as their underlying int values.
        PlayerPrefs.SetInt("EditorPlayGameMode", (int)mCurLevelData.mGamePlayMode);
        PlayerPrefs.SetInt("EditorPlayDifficulty", mCurDifficulty);
        PlayerPrefs.SetInt("EditorWinningCond", (int)mCurLevelData.mWinningCond);
        PlayerPrefs.SetInt("EditorLosingCond", (int)mCurLevelData.mLoseCond);

        SceneManager.LoadScene("Logo");
    }

    private void UpdateCurFileName(string pStr)
    {
        // Keeps the name in step in three places: this field, the handler's static copy, and
        // PlayerPrefs, which Start reads back.
        mCurFileName = pStr;
        GameEditorLevelDataHandler.mCurFileName = pStr;
        PlayerPrefs.SetString("LevelEditorLastFileName", mCurFileName);
    }

    public void OnClickCreateNewData()
    {
        DialogSpawner.SpawnDialogInfo("Old level data cleared. Created New Data!", "Cool");
        UpdateCurFileName("");

        CurrentDataFileText.text = "NO FILENAME";
        LevelDataFileName.text = mCurFileName;

        CampaignName.text = "";

        // Stays -1 until AddNewLevel adds the first level to the now empty set and sets it to 0.
        mCurLevelNumber = -1;

        // The loaded set is emptied, so a save after New holds only the levels added since.
        while (GameEditorLevelDataHandler.GetNumLevels() > 0)
        {
            GameEditorLevelDataHandler.RemoveAt(0);
        }
        GameEditorLevelDataHandler.UpdateLevelsetName("");

        // mCurDifficulty is set before the toggle, so if the toggle change reaches
        // OnDifficultyToggleSelect it matches mCurDifficulty and returns without storing anything.
        mCurDifficulty = 0;
        TogglesDifficulty[mCurDifficulty].isOn = true;

        mCurLevelData = new LevelData();
        PushLevelDataToEditorUI(mCurLevelData);
    }

    public void OnClickLoadLevelButton()
    {
        // A non-empty return string means the load failed; the file name and the editor stay as
        // they were.
        var lErrorString = GameEditorLevelDataHandler.LoadLevelData(LevelDataFileName.text);
        if (!string.IsNullOrEmpty(lErrorString))
        {
            DialogSpawner.SpawnDialogInfo(lErrorString, "Dammit");
            return;
        }
        var curLevelDataSet = GameEditorLevelDataHandler.GetLevelDataList();
        // The name is recorded only after a successful load.
        UpdateCurFileName(LevelDataFileName.text);
        lErrorString = string.Format("{0}: OnClickLoadLevelButton(): Opened File: {1}", GetType().FullName, mCurFileName);
        CurrentDataFileText.text = mCurFileName;
        CampaignName.text = curLevelDataSet.mLevelSetName;

        // Same order as in OnClickCreateNewData, so the toggle change stores nothing.
        mCurDifficulty = 0;
        TogglesDifficulty[mCurDifficulty].isOn = true;

        // Opens on level 0 at difficulty 0 from mLevels0; an empty set leaves no level selected
        // and a blank level on screen.
        if (curLevelDataSet.mLevels0.Count > 0)
        {
            mCurLevelNumber = 0;
            mCurLevelData = curLevelDataSet.mLevels0[mCurLevelNumber];
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            mCurLevelNumber = -1;
            mCurLevelData = new LevelData();
            PushLevelDataToEditorUI(mCurLevelData);
        }
    }

    public void OnClickSaveLevelButton()
    {
        // The field's text becomes the current name even when it is empty and the save is refused.
        UpdateCurFileName(LevelDataFileName.text);
        if (string.IsNullOrEmpty(mCurFileName))
        {
            DialogSpawner.SpawnDialogInfo("Filename is empty!", "Dammit");
            return;
        }

        // Nothing is written when the set holds no levels, so a new file needs AddNewLevel first.
        if (GameEditorLevelDataHandler.GetNumLevels() > 0)
        {
            FetchDataFromEditorUI();

            // The on-screen level is stored under its level and difficulty before the file is
            // written, so unsaved edits are included.
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);
            // An empty campaign field keeps the set's existing name.
            if (!string.IsNullOrEmpty(CampaignName.text))
            {
                GameEditorLevelDataHandler.UpdateLevelsetName(CampaignName.text);
            }

            GameEditorLevelDataHandler.SaveLevelData();
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("No data to save!", "Rats");
        }
    }

    public void AddNewLevel()
    {
        var aNumLevels = GameEditorLevelDataHandler.GetNumLevels();
        // The new blank level goes at index aNumLevels, the end: with 3 levels it becomes level 3.
        if (aNumLevels >= 0)
        {
            LevelData newLevelData = new LevelData();
            // The toggle goes first: its change stores the shown level under the difficulty it
            // was edited in and shows that level's difficulty 0.
            TogglesDifficulty[0].isOn = true;
            mCurDifficulty = 0;

            GameEditorLevelDataHandler.AddUpdateLevelData(aNumLevels, mCurDifficulty, newLevelData);

            // The new level is shown and made current only when the set was empty; otherwise the
            // editor stays on the level it was showing.
            if (aNumLevels == 0)
            {
                PushLevelDataToEditorUI(newLevelData);
                mCurLevelNumber = 0;
            }
        }
        else
        {
            DialogSpawner.SpawnDialogInfo(string.Format("Error: aNumLevels = {0}", aNumLevels), "Oh no!");
        }
    }

    public void RemoveLevel()
    {
        string lErrStr = "No data to remove!";
        if (GameEditorLevelDataHandler.GetNumLevels() > 0)
        {
            if (mCurLevelNumber < GameEditorLevelDataHandler.GetNumLevels())
            {
                // The shown level is removed without fetching the UI, so its unsaved edits are
                // dropped.
                GameEditorLevelDataHandler.RemoveAt(mCurLevelNumber);
                int lCount = GameEditorLevelDataHandler.GetNumLevels();
                //fixes if we removed the last index
                if (mCurLevelNumber > lCount - 1)
                {
                    // With 3 levels and level 2 shown, the removal leaves 2 levels, so the index
                    // drops to 1; removing the only level leaves -1.
                    mCurLevelNumber = lCount - 1;
                }

                // Same order as in OnClickCreateNewData, so the toggle change stores nothing.
                mCurDifficulty = 0;
                TogglesDifficulty[mCurDifficulty].isOn = true;

                //Load and display the next level
                if (mCurLevelNumber >= 0)
                {
                    mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
                    PushLevelDataToEditorUI(mCurLevelData);
                }
                else
                {
                    // The set is now empty: level 0 is shown as a blank level that the handler
                    // does not hold.
                    mCurLevelNumber = 0;
                    mCurLevelData = new LevelData();
                    PushLevelDataToEditorUI(mCurLevelData);
                }

            }
            else
            {
                lErrStr = string.Format("RemoveLevel(): Error: mCurLevelNumber {0} is greater than  GameEditorLevelDataHandler.GetNumLevels() {1}!", mCurLevelNumber, GameEditorLevelDataHandler.GetNumLevels());
                DialogSpawner.SpawnDialogInfo(lErrStr, "Oh no!");
            }
        }
        else
        {
            DialogSpawner.SpawnDialogInfo(lErrStr, "Whoopsey!");
        }
    }

    public void GoToNextLevel()
    {
        // Moves forward only when a later level exists; the difficulty stays the same across the
        // move.
        if (mCurLevelNumber < GameEditorLevelDataHandler.GetNumLevels() - 1)
        {
            //Fetch the current data and override level data
            FetchDataFromEditorUI();
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

            mCurLevelNumber++;
            //Load and display the next level
            mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("This is the last level!", "Oh!");
        }

    }

    public void LoadNextLevel(int pJump)
    {
        var lMaxLevelCount = GameEditorLevelDataHandler.GetNumLevels();
        // Runs when the current level is not the last one; a backward jump also runs from the
        // last one when a level lies before it.
        if (mCurLevelNumber < lMaxLevelCount - 1 || (pJump < 0 && mCurLevelNumber > 0))
        {
            int lTargetLevelNumber = mCurLevelNumber + pJump;
            // Wraps past either end, as often as the jump is longer than the set. With 5 levels:
            // from 3, +2 gives 5, which wraps to 0. From 1, -3 gives -2, which wraps to 5-2 = 3.
            if (lTargetLevelNumber > lMaxLevelCount - 1)
            {
                lTargetLevelNumber = (mCurLevelNumber + pJump) % lMaxLevelCount;
            }
            else if (lTargetLevelNumber < 0)
            {
                // C# % keeps the dividend's sign, hence two modulos. With 5 levels, -2 % 5 = -2,
                // plus 5 gives 3, and 3 % 5 = 3; a total of -5 gives 0 + 5 = 5, which the outer %
                // turns into 0.
                lTargetLevelNumber = (lMaxLevelCount + (mCurLevelNumber + pJump) % lMaxLevelCount) % lMaxLevelCount;
            }

            // Fetch the current data and override level data
            FetchDataFromEditorUI();
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

            mCurLevelNumber = lTargetLevelNumber;
            //Load and display the next level
            mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("This is the last level!", "Oh!");
        }
    }

    public void GoToLastLevel()
    {
        var lLevelCount = GameEditorLevelDataHandler.GetNumLevels();
        // This check also passes on the last level, where the method stores and reloads the same
        // level.
        if (mCurLevelNumber < lLevelCount)
        {
            //Fetch the current data and override level data
            FetchDataFromEditorUI();
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

            mCurLevelNumber = lLevelCount - 1;
            //Load and display the next level
            mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("This is the last level!", "Oh!");
        }
    }

    public void GoToPreviousLevel()
    {
        // Level 0 and the no-level value -1 both stop here.
        if (mCurLevelNumber > 0)
        {
            //Fetch the current data and override level data
            FetchDataFromEditorUI();
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

            mCurLevelNumber--;
            //Load and display the next level
            mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("This is the first level.", "Oh!");
        }

    }

    public void GoToFirstLevel()
    {
        // Like GoToPreviousLevel, this stops at level 0 or -1; otherwise it stores the current
        // level and jumps to index 0.
        if (mCurLevelNumber > 0)
        {
            //Fetch the current data and override level data
            FetchDataFromEditorUI();
            GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

            mCurLevelNumber = 0;
            //Load and display the next level
            mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("This is the first level.", "Oh!");
        }
    }

    public void CopyTheCurrentLevel()
    {
        if (mCurLevelData != null)
        {
            // Copies the in-memory level, not the UI, so edits not yet fetched from the controls
            // are not part of the copy.
            mLevelToBeCopied = mCurLevelData.Clone();
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("No data to copy.", "Oh!");
        }
    }

    public void PasteTheCurrentLevel()
    {
        if (mLevelToBeCopied != null)
        {
            // Only the working level and the UI change; the handler keeps the old data at this
            // position until the next navigation, difficulty change or save stores the UI.
            mCurLevelData = mLevelToBeCopied.Clone();
            PushLevelDataToEditorUI(mCurLevelData);
        }
        else
        {
            DialogSpawner.SpawnDialogInfo("No data to paste.", "Oh!");
        }
    }

    public void ClearTheLevel()
    {
        mCurLevelData = null;
        // As with paste, the stored level is replaced only when the blank UI is next fetched and
        // stored.
        mCurLevelData = new LevelData();
        PushLevelDataToEditorUI(mCurLevelData);
    }

    /// <summary>
    /// Fills mCurLevelData in place from every editor control; each call in this class is followed
    /// by AddUpdateLevelData.
    /// </summary>
    void FetchDataFromEditorUI()
    {
        //Dropdown data
        GetDropdownsData();

        //Allowed runes data
        GetAllowedRunesData();

        LevelDataSpawner.GetSquareGridData(mCurLevelData);
        //winning runes values
        GetWinningRunesData();

        // Convert.ToSingle and Convert.ToInt32 throw FormatException on empty or non-numeric text,
        // which stops the fetch with the earlier fields already written. Index 0 takes the moves
        // field and index 1 the time field, the same pairing the push uses.
        mCurLevelData.mLoseVals[0] = Convert.ToSingle(LoseValueTextMoves.text);
        mCurLevelData.mLoseVals[1] = Convert.ToSingle(LoseValueTextTime.text);

        mCurLevelData.mPercentChanceOfSpawningModifedRunes = Convert.ToSingle(ModifiersPercentText.text);
        mCurLevelData.mMaxModifiedRunesInPlay = Convert.ToInt32(ModifiersMaxCountText.text);

        // The option's text, not its index, is stored as the border set name.
        mCurLevelData.mBorderImgSet = BorderDropdown.options[BorderDropdown.value].text;
    }

    void GetWinningRunesData()
    {
        // One count field per rune ID, laid out as the rune buttons are; an empty field means the
        // rune is not needed to win. A score level keeps its target score under rune 0.
        List<int> lRuneIxList = new List<int>();
        List<int> lRuneNumList = new List<int>();
        // With field 2 holding 10 and field 5 holding 4, the arrays become {2, 5} and {10, 4},
        // equal in length and order.
        for (int i = 0; i < WinningRunesNum.Length; i++)
        {
            if (!string.IsNullOrEmpty(WinningRunesNum[i].text))
            {
                lRuneIxList.Add(i);
                lRuneNumList.Add(Convert.ToInt32(WinningRunesNum[i].text));
            }
        }
        mCurLevelData.mWinningRunes = lRuneIxList.ToArray();
        mCurLevelData.mWinningRuneNumber = lRuneNumList.ToArray();
    }

    void GetAllowedRunesData()
    {
        // ------------------------------------------------ Allowed runes ------------------------------------------------
        List<int> aRuneIxList = new List<int>();
        List<float> aRunePercentList = new List<float>();
        List<int> aRuneMaxCountList = new List<int>();
        var aRuneSelectedIx = GameEditorUIHandler.GetRunesSelectedIx();
        // The dictionary indexers throw KeyNotFoundException for a selected rune with no spawn
        // entry, so every selected ID needs one from UpdateRuneSpawnInfo or the last push.
        foreach (var aId in aRuneSelectedIx)
        {
            aRuneIxList.Add(aId);
            aRunePercentList.Add(mAllowedRunePercent[aId]);
            aRuneMaxCountList.Add(mAllowedRuneMaxCount[aId]);
        }
        // Three parallel arrays of equal length, in the order GetRunesSelectedIx returned.
        mCurLevelData.mAllowedNormalRunes = new int[aRuneIxList.Count];
        mCurLevelData.mAllowedNormalRunePercentages = new float[aRunePercentList.Count];
        mCurLevelData.mAllowedNormalMaxCount = new int[aRuneMaxCountList.Count];
        for (var i = 0; i < aRuneIxList.Count; i++)
        {
            mCurLevelData.mAllowedNormalRunes[i] = aRuneIxList[i];
        }
        for (var i = 0; i < aRunePercentList.Count; i++)
        {
            mCurLevelData.mAllowedNormalRunePercentages[i] = aRunePercentList[i];
        }
        for (var i = 0; i < aRuneMaxCountList.Count; i++)
        {
            mCurLevelData.mAllowedNormalMaxCount[i] = aRuneMaxCountList[i];
        }
        // ------------------------------------------------ Allowed runes ------------------------------------------------

        mCurLevelData.mAllowedSpecialRunes = new int[1];

        // ------------------------------------------------ Rune modifiers ------------------------------------------------
        {
            //get rune modifiers
            int[] lSelectedIx = GameEditorUIHandler.GetRuneModifiersSelected();
            uint[] lModifierIDList = new uint[lSelectedIx.Length];
            for (int i = 0; i < lSelectedIx.Length; i++)
            {
                // Each selected modifier index is stored as its own bit flag, one per array
                // element: index 3 becomes 2^3 = 8.
                uint lMod = (uint)Mathf.Pow(2, lSelectedIx[i]);
                lModifierIDList[i] = lMod;
            }
            mCurLevelData.mAllowedRuneModifiers = lModifierIDList;
        }
        // ------------------------------------------------ Rune modifiers ------------------------------------------------
    }

    void GetDropdownsData()
    {
        // Cases follow the dropdown option order; a value with no case leaves the level's previous
        // setting.
        switch (GameModeDropdown.value)
        {
            case 0:
                mCurLevelData.mGamePlayMode = GameTypes.MATCH3;
                break;
            case 1:
                mCurLevelData.mGamePlayMode = GameTypes.HOG;
                break;
            case 2:
                mCurLevelData.mGamePlayMode = GameTypes.JIGSAW;
                break;
            case 3:
                mCurLevelData.mGamePlayMode = GameTypes.SLIDER;
                break;
            case 4:
                mCurLevelData.mGamePlayMode = GameTypes.MEMORY;
                break;
        }

        switch (WinningConditionsDropdown.value)
        {
            case 0:
                mCurLevelData.mWinningCond = GameWinningCondition.CLEAR_ALL_TILES;
                break;
            case 1:
                mCurLevelData.mWinningCond = GameWinningCondition.MATCH_RUNES;
                break;
            case 2:
                mCurLevelData.mWinningCond = GameWinningCondition.REACH_SCORE;
                break;
            case 3:
                mCurLevelData.mWinningCond = GameWinningCondition.MAKE_RUNE_FALL;
                break;
            case 4:
                mCurLevelData.mWinningCond = GameWinningCondition.NONE;
                break;
        }

        switch (LosingConditionsDropdown.value)
        {
            // PushLevelDataToEditorUI casts the enum straight to the index, so this mapping
            // round-trips only while MOVES, TIMED and NONE have the values 0, 1 and 2.
            case 0:
                mCurLevelData.mLoseCond = GameLoseCondition.MOVES;
                break;
            case 1:
                mCurLevelData.mLoseCond = GameLoseCondition.TIMED;
                break;
            case 2:
                mCurLevelData.mLoseCond = GameLoseCondition.NONE;
                break;
        }
    }

    public void PushLevelDataToEditorUI(LevelData pLevelData)
    {
        //push winning runes
        PushLevelDataToWinningRunes(pLevelData);

        //push Allowed runes
        GameEditorUIHandler.ResetButtonRunes();
        GameEditorUIHandler.ResetButtonRuneModifiers();
        // Fresh dictionaries drop the previous level's spawn data, so the Add calls in
        // PushLevelDataToRunes do not collide with old keys.
        mAllowedRunePercent = new Dictionary<int, float>();
        mAllowedRuneMaxCount = new Dictionary<int, int>();
        GameEditorUIHandler.SetRuneSpawnData(-1f, -1, 0);
        PushLevelDataToRunes(pLevelData);

        //push game mode type
        int aGameModeIndex = 0;
        // MATCH3 and any mode not listed fall through to index 0, which GetDropdownsData maps back
        // to MATCH3.
        if (pLevelData.mGamePlayMode == GameTypes.HOG)
            aGameModeIndex = 1;

        else if (pLevelData.mGamePlayMode == GameTypes.JIGSAW)
            aGameModeIndex = 2;

        else if (pLevelData.mGamePlayMode == GameTypes.SLIDER)
            aGameModeIndex = 3;

        else if (pLevelData.mGamePlayMode == GameTypes.MEMORY)
            aGameModeIndex = 4;


        GameModeDropdown.value = aGameModeIndex;

        //push win condition
        switch (pLevelData.mWinningCond)
        {
            case GameWinningCondition.CLEAR_ALL_TILES:
                // Mirrors the winning cases in GetDropdownsData; a value outside them leaves the
                // dropdown where it was.
                WinningConditionsDropdown.value = 0;
                break;
            case GameWinningCondition.MATCH_RUNES:
                WinningConditionsDropdown.value = 1;
                break;
            case GameWinningCondition.REACH_SCORE:
                WinningConditionsDropdown.value = 2;
                break;
            case GameWinningCondition.MAKE_RUNE_FALL:
                WinningConditionsDropdown.value = 3;
                break;
            case GameWinningCondition.NONE:
                WinningConditionsDropdown.value = 4;
                break;
        }

        //push lose condition
        LosingConditionsDropdown.value = (int)pLevelData.mLoseCond;

        //push the values for lose conditions
        LoseValueTextMoves.text = pLevelData.mLoseVals[0].ToString();
        LoseValueTextTime.text = pLevelData.mLoseVals[1].ToString();

        ModifiersPercentText.text = pLevelData.mPercentChanceOfSpawningModifedRunes.ToString();
        ModifiersMaxCountText.text = pLevelData.mMaxModifiedRunesInPlay.ToString();

        //set background
        LevelDataSpawner.SetBackground(pLevelData);

        //reset sq grid
        LevelDataSpawner.ResetOnLevelLoad();
        //load sq grid
        LevelDataSpawner.LoadSquareGrid(pLevelData); 
    }

    void PushLevelDataToWinningRunes(LevelData pLevelData)
    {
        for (int i = 0; i < WinningRunesNum.Length; i++)
        {
            // Every field is cleared first, so runes missing from this level read back as empty,
            // meaning not needed.
            WinningRunesNum[i].text = "";
        }
        // mWinningRunes and mWinningRuneNumber are parallel: the count goes into the rune's own field.
        if (pLevelData.mWinningRunes != null)
        {
            for (int i = 0; i < pLevelData.mWinningRunes.Length; i++)
            {
                // Each rune ID must be below WinningRunesNum.Length, and mWinningRuneNumber must
                // be at least as long as mWinningRunes, or the indexing throws.
                WinningRunesNum[pLevelData.mWinningRunes[i]].text = pLevelData.mWinningRuneNumber[i].ToString();
            }
        }
    }

    void PushLevelDataToRunes(LevelData pLevelData)
    {
        if (pLevelData == null)
        {
            GenLog.LogError("PushLevelDataToRunes(): pLevelData is null! {0}", UnityEngine.StackTraceUtility.ExtractStackTrace());
        }

        // Records each allowed rune's percent and max count under its ID and marks its button
        // selected.
        if (pLevelData.mAllowedNormalRunes != null && pLevelData.mAllowedNormalRunes.Length != 0)
        {
            int lCount = pLevelData.mAllowedNormalRunes.Length;
            for (int i = 0; i < lCount; i++)
            {
                //rune IDs
                int lRuneID = pLevelData.mAllowedNormalRunes[i];

                //Spawn chance
                if (pLevelData.mAllowedNormalRunePercentages != null && pLevelData.mAllowedNormalRunePercentages.Length != 0)
                {
                    // Dictionary.Add throws on a duplicate key, so each rune ID may appear only
                    // once in mAllowedNormalRunes; the percent and max count are read at the same
                    // index i.
                    mAllowedRunePercent.Add(lRuneID, pLevelData.mAllowedNormalRunePercentages[i]);
                    mAllowedRuneMaxCount.Add(lRuneID, pLevelData.mAllowedNormalMaxCount[i]);
                }
                else
                {
                    // A level with no percentages gets -1 for both values, the same value
                    // GetRuneSpawnInfo returns for an unknown rune.
                    mAllowedRunePercent.Add(lRuneID, -1);
                    mAllowedRuneMaxCount.Add(lRuneID, -1);
                }
                //button select color
                GameEditorUIHandler.SetRuneSelected(true, lRuneID);
            }
        }

        //Rune modifiers
        if (pLevelData.mAllowedRuneModifiers != null && pLevelData.mAllowedRuneModifiers.Length > 0)
        {
            int lModifierCount = pLevelData.mAllowedRuneModifiers.Length;
            for (int i = 0; i < lModifierCount; i++)
            {
                // Reverses the flag encoding of GetAllowedRunesData: a stored 8 gives log2 8 = 3,
                // the button index.
                float lModID = Mathf.Log(pLevelData.mAllowedRuneModifiers[i], 2);
                GameEditorUIHandler.SetRuneModifierBtnSelected(true, (int)lModID);
            }
        }
    }

    // when difficulty gets changed
    public void OnDifficultyToggleSelect(bool pEnabled)
    {
        // get which toggle is on
        int aToggleSelected = -1;
        // pEnabled is not used; the first toggle that is on decides the difficulty.
        for(int i=0;i<TogglesDifficulty.Length;i++)
        {
            if (TogglesDifficulty[i].isOn)
            {
                aToggleSelected = i;
                break;
            }
        }
        // Returns when no toggle is on or the choice is unchanged, so repeated or switch-off
        // events for the same change do nothing.
        if (aToggleSelected == -1 || aToggleSelected == mCurDifficulty)
            return;

        FetchDataFromEditorUI();
        // Edits are stored under the old difficulty before mCurDifficulty changes; then the same
        // level is shown at the new difficulty.
        GameEditorLevelDataHandler.AddUpdateLevelData(mCurLevelNumber, mCurDifficulty, mCurLevelData);

        mCurDifficulty = aToggleSelected;
        //Load and display the next level
        mCurLevelData = GameEditorLevelDataHandler.GetLevelData(mCurLevelNumber, mCurDifficulty);
        PushLevelDataToEditorUI(mCurLevelData);
    }

    public static void UpdateRuneSpawnInfo(bool pAdd, int pRuneId, float pPercent, int pMax)
    {
        // Does nothing until an instance has run Awake.
        if (_mInstance == null)
        {
            return;
        }

        // When pAdd is false, the rune's entries are removed, and missing keys are fine; when it
        // is true, both values are inserted or overwritten.
        if (!pAdd)
        {
            //if remove the entire value
            if (mAllowedRunePercent.ContainsKey(pRuneId))
            {
                mAllowedRunePercent.Remove(pRuneId);
            }
            if (mAllowedRuneMaxCount.ContainsKey(pRuneId))
            {
                mAllowedRuneMaxCount.Remove(pRuneId);
            }
        }
        else
        {
            if (!mAllowedRunePercent.ContainsKey(pRuneId))
            {
                mAllowedRunePercent.Add(pRuneId, pPercent);
            }
            else
            {
                mAllowedRunePercent[pRuneId] = pPercent;
            }

            //if max count value is already set
            if (!mAllowedRuneMaxCount.ContainsKey(pRuneId))
            {
                mAllowedRuneMaxCount.Add(pRuneId, pMax);
            }
            else
            {
                mAllowedRuneMaxCount[pRuneId] = pMax;
            }
        }
    }

    public static void GetRuneSpawnInfo(int pRuneID, out float pPercent, out int pMax)
    {
        pPercent = -1;//default to be safe
        pMax = -1;//default to be safe

        if (_mInstance == null)
        {
            return;
        }

        float lPercent = -1;
        //if spawn percent is already set
        if (mAllowedRunePercent.TryGetValue(pRuneID, out lPercent))
        {
            pPercent = lPercent;
        }

        //if max count value is already set
        int lMax = -1;
        // Each value is looked up on its own, so a rune can have a percent yet a max count of -1;
        // before Awake both stay -1.
        if (mAllowedRuneMaxCount.TryGetValue(pRuneID, out lMax))
        {
            pMax = lMax;
        }
    }
}
