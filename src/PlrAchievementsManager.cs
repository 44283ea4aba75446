/*
 * Tracks which achievements the player has earned in the saved play stats and shows an on-screen
 * panel for each new one. One instance survives scene loads and is reached through the static
 * methods. Start builds the localized list of achievement entries from the Inspector arrays and
 * subscribes to the "UpdateAchievement" game event. Each such event triggers a scan that compares
 * counters in the save data against fixed thresholds and grants each achievement whose trophy flag
 * is still false. Granting sets the flag, records the achievement on the current level's stats,
 * spawns the display panel and enqueues "UpdateAchievementCompletion" with the achievement's ID
 * string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class PlrAchievementsManager : MonoBehaviour
{
    // --------------------------------------------------------
    public class PlayerAchievementsData
    {
        /// <summary>
        /// The constructor only gives defaults to the description and the numeric ID. The ID string
        /// and the name stay null until InitAchievements fills them.
        /// </summary>
        public PlayerAchievementsData()
        {
            mDescriptionText = "";
            mAchievementID = 0;
        }
        public string mDescriptionText;
        public int    mAchievementID;
        public string mAchievementIDStr;
        public string mAchievementName;
    }
    // --------------------------------------------------------
    public enum AchievementIDs  // Same as the PlayGames AchievementID
    {
        /// <summary>
        /// The values run from 0 to 13 in declaration order. They index the trophy list and every
        /// Inspector array, so inserting or reordering entries shifts the saved trophy flags and
        /// all the array lookups.
        /// </summary>
        TheJourneyBegins,       // GPGS_ACHIEVEMENT_THE_JOURNEY_BEGINS,
        BlastFinger,            // GPGS_ACHIEVEMENT_BLAST_FINGER,
        LearningTheRopes,       // GPGS_ACHIEVEMENT_LEARNING_THE_ROPES,
        SevenInOne,             // GPGS_ACHIEVEMENT_7_IN_1,
        WellBegun,              // GPGS_ACHIEVEMENT_WELL_BEGUN,
        Scoricidal,             // GPGS_ACHIEVEMENT_SCORICIDAL,
        TenMarksTheSpot,        // GPGS_ACHIEVEMENT_TEN_MARKS_THE_SPOT,
        HalfWayMark,            // GPGS_ACHIEVEMENT_HALF_WAY_MARK,
        MasterBlaster,          // GPGS_ACHIEVEMENT_MASTER_BLASTER,
        TheSecondComing,        // GPGS_ACHIEVEMENT_THE_SECOND_COMING,
        HiddenMaster,           // GPGS_ACHIEVEMENT_HIDDEN_MASTER,
        MrMatcher,              // GPGS_ACHIEVEMENT_MR_MATCHER,
        MasterMatcher,          // GPGS_ACHIEVEMENT_MASTER_MATCHER,
        GrandmasterMatcher,     // GPGS_ACHIEVEMENT_GRANDMASTER_MATCHER,

        /// <summary>
        /// AchievementCount is 14, one past the last real entry. It sizes the trophy list and
        /// bounds the scan loop, so it must stay last.
        /// </summary>
        AchievementCount,       // Total number of achievements
    }
    // --------------------------------------------------------
    private static PlrAchievementsManager _mInstance = null;

    // Fields set in the Unity Inspector pane
    // ..Should also match the order of entries in the PlayGames achievements via AchievementIDs  
    public string[]  mAchievementIDs;
    /// <summary>
    /// Names and descriptions are localization keys passed to LocalizationManager.GetTranslation.
    /// Both arrays need an entry for every index that mAchievementIDs covers.
    /// </summary>
    public string[]  mAchievementNames;     
    public string[]  mAchievementDescs;     

    public GameObject PrefabInGameAchievementDisplay;
    /// <summary>
    /// SpawnAchievementPanel indexes this array by the enum value, so it needs one sprite per
    /// achievement in enum order.
    /// </summary>
    public Sprite[]   mAchieveImg;

    // Private data
    private int    mTotalAchievementCount;  // Count of achievement entries
    /// <summary>
    /// Filled once in Start and handed out by reference through GetPlrAchievements. Nothing in this
    /// class updates its entries when a trophy is earned.
    /// </summary>
    private List<PlayerAchievementsData> mPlrAchievements = new List<PlayerAchievementsData>();


    
    // UI controls in-game achievement
    private Canvas    mCanvas;  
    private GameObject mPanelAchvDisplay;
    /// <summary>
    /// Seconds left before the current panel reference is dropped. A value of zero or below means
    /// no countdown is running.
    /// </summary>
    private float      mAchvDisplayTimer;

    // =====================================================================
    //                          Unity Interface
    // =====================================================================
        void Awake()
    {
        // A second copy destroys its own GameObject and leaves _mInstance pointing at the first
        // one, which the static methods use.
        if (_mInstance != null) { Destroy(gameObject); return; }
        _mInstance = this;
        DontDestroyOnLoad(this);
    }
    // ------------------------------------------------------------
    void Start()
    {   
        // The count comes from the enum, not from the Inspector arrays. InitAchievements also
        // stops at the length of mAchievementIDs.
        mTotalAchievementCount = (int)AchievementIDs.AchievementCount;
        AddEventHandlers();
        // Handlers are added before the list is built. This order is fine because the scan they
        // trigger never reads mPlrAchievements.
        InitAchievements();
    }
    // ------------------------------------------------------------
    void OnDestroy()
    {
        RemoveEventHandlers();
    }
    // ------------------------------------------------------------
    void Update()
    {   if (mAchvDisplayTimer > 0)
        {
            // The countdown only runs while the timer is positive, so the reference below is
            // cleared once per spawned panel.
            mAchvDisplayTimer -= Time.deltaTime;
            if (mAchvDisplayTimer <= 0)
            {
                // Only the reference is cleared and the panel object itself is left alone. A later
                // spawn then skips the quick fade-out for a panel whose display time has already
                // run out.
                mPanelAchvDisplay = null;
            }
        }
    }
    // =====================================================================
    //                              Event Handling
    // =====================================================================
    private void AddEventHandlers()
    {   GameEventManagerIc.AddHandler("UpdateAchievement",    new GameEventHandler(AchvEventHandler));
    }
    // ------------------------------------------------------------
    private void RemoveEventHandlers()
    {   GameEventManagerIc.RemoveHandler("UpdateAchievement", new GameEventHandler(AchvEventHandler));
    }
    // --------------------------------------------
    private void AchvEventHandler(GameEventIc pEvent)
    {   
        // The event's payload is ignored. Any "UpdateAchievement" event rescans every achievement
        // against the current stats.
        _UpdateAchievement();
    }

    // =====================================================================
    //                              Public Interface
    // =====================================================================

    // ---------------------------------------------------------
    private void InitAchievements()
    {   // This initializes the player's achievements list. We'll check / update these with PlayGames if the player is signed
        // in and we are able to connect.
        for (int i = 0; i < mTotalAchievementCount && i < mAchievementIDs.Length; i++)
        {
            // The loop stops at the smaller of the enum count and mAchievementIDs.Length.
            // mAchievementDescs and mAchievementNames are read with the same index, so they must
            // be at least that long, or an IndexOutOfRangeException ends Start. For example, 14
            // enum entries and 10 IDs give 10 entries.
            PlayerAchievementsData aAchvData = new PlayerAchievementsData();

            // The text is translated once here, so it stays in whatever language was active when
            // Start ran.
            aAchvData.mDescriptionText = LocalizationManager.GetTranslation((mAchievementDescs[i]), true);
            // mAchievementID equals both the list index and the enum value.
            aAchvData.mAchievementID = i;
            aAchvData.mAchievementIDStr = mAchievementIDs[i];
            aAchvData.mAchievementName = LocalizationManager.GetTranslation((mAchievementNames[i]), true);
            mPlrAchievements.Add(aAchvData);
        }
    }
    // -----------------------------------------------------------------
    private List<PlayerAchievementsData> _GetPlayerAchievements()
    {   return mPlrAchievements;
    }
    // -----------------------------------------------------------------
    private void _UpdateAchievement(AchievementIDs pAchID, float pAchvData)
    {   // Update the achievement
        int achID = (int)pAchID;
        PlayStatsIc lGameStats = GameManagerIc.GetPlayStats();
        int levelNo = GameManagerIc.GetCurrentLevel();
        
        // Older save data has a shorter list; it is padded with false up to this index.
        while (lGameStats.mPlrSaveData.mPlayerStats.mTrophies.Count <= achID)
        {
            lGameStats.mPlrSaveData.mPlayerStats.mTrophies.Add(false);
        }
        // This flag is set first, and it is what stops the scan in _UpdateAchievement() from
        // granting the same achievement again.
        lGameStats.mPlrSaveData.mPlayerStats.mTrophies[achID] = true;        // Update the achievement flags
        // Pads mLevelStats so that index levelNo exists. For example, levelNo 3 with one stored
        // entry adds three default entries, giving a Count of 4.
        while (lGameStats.mPlrSaveData.mPlayerStats.mLevelStats.Count < (levelNo + 1))
        {   // Add default entries for this level
            lGameStats.mPlrSaveData.mPlayerStats.mLevelStats.Add(new PlayerStatsPerLevel(0));
        }

        PlayerStatsPerLevel lLevelStats = lGameStats.mPlrSaveData.mPlayerStats.mLevelStats[levelNo];
        // Each level has a single achievement slot. A second achievement earned on the same level
        // overwrites this one, while both trophy flags stay set.
        lLevelStats.mAchievementID = (int)pAchID;
        // The name is stored already translated, in the language that is active at this moment.
        lLevelStats.mAchievementStr = LocalizationManager.GetTranslation((mAchievementNames[achID]), true);
        // Update in the structure.
        lGameStats.mPlrSaveData.mPlayerStats.mLevelStats[levelNo] = lLevelStats;

        // Spawn the visual for the player               
        SpawnAchievementPanel(pAchID);

        //  ..Call into the PlayGames achievement manager event handler for achievement completion
        GameEventManagerIc.EnqueueEvent("UpdateAchievementCompletion", mAchievementIDs[achID]);
    }

    /// <summary>
    /// Checks every achievement against the shared play stats and grants each one whose condition
    /// now holds. Several can be granted in one call, and each gets its own panel and completion
    /// event.
    /// </summary>
    private void _UpdateAchievement()
    {   if (PlayerPrefs.HasKey("EditorPlayFile"))
        {   //  ..Don't update achievements when testing levels
            return;
        }

        int lTotalAchievements = (int)AchievementIDs.AchievementCount;

        PlayStatsIc lGameStats = GameManagerIc.GetPlayStats();

        // Pads the trophy list to one flag per achievement so the indexed reads below stay in
        // range. The single-achievement overload only pads up to its own index.
        while (lGameStats.mPlrSaveData.mPlayerStats.mTrophies.Count < lTotalAchievements)  // Add entries so that there are enough items in it
        {
            lGameStats.mPlrSaveData.mPlayerStats.mTrophies.Add(false);
        }

        for (int i = 0; i < lTotalAchievements; i++)
        {
            int            lTrophyIndex = i;
            // TheJourneyBegins is 0, so the enum value equals i. Every value below
            // AchievementCount has its own branch below.
            AchievementIDs lAchievement = (AchievementIDs)(i + (int)AchievementIDs.TheJourneyBegins);              

            if (lAchievement == AchievementIDs.TheJourneyBegins)
            {   
                // mLevelWon here, and mScore in the Scoricidal check, are read from lGameStats
                // itself. All the other conditions read the totals in mPlrSaveData.mPlayerStats.
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mLevelWon)
                {   // Just complete the first level to complete this achievement
                    _UpdateAchievement(AchievementIDs.TheJourneyBegins, 0);
                }
            }
            else if (lAchievement == AchievementIDs.BlastFinger)
            {   // Bomb blasted: 10
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountBombBlasted >= 10)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.BlastFinger, 0);
                }
            }
            else if (lAchievement == AchievementIDs.LearningTheRopes)
            {   // Matches count: 10
                // Auto and swipe matches count together. The same sum, with thresholds of 500,
                // 5000 and 25000, drives the three matcher achievements below.
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && (lGameStats.mPlrSaveData.mPlayerStats.mCountAutoMatches + lGameStats.mPlrSaveData.mPlayerStats.mCountSwipeMatches) >= 10)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.LearningTheRopes, 0);
                }
            }
            else if (lAchievement == AchievementIDs.SevenInOne)
            {   // One play count at least 7 runes cleared: 7 
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountMaxRunesInaSingleMatch >= 7)
                {   // Achievement completion
                     _UpdateAchievement(AchievementIDs.SevenInOne, 0);
                }
            }
            else if (lAchievement == AchievementIDs.WellBegun)
            {   // Account level count: 5
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted >= 5)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.WellBegun, 0);
                }
            }
            else if (lAchievement == AchievementIDs.Scoricidal)
            {   // One play score of at least 2000000: 2000000
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mScore >= 2000000)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.Scoricidal, 0);
                }
            }
            else if (lAchievement == AchievementIDs.TenMarksTheSpot)
            {   // Account level count: 9
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted >= 9)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.TenMarksTheSpot, 0);
                }
            }
            else if (lAchievement == AchievementIDs.HalfWayMark)
            {   // Account level count: Half of the level set's level count
                // Integer division rounds down, so a set of 25 levels needs 12 completions. A set
                // of 1 level gives a threshold of 0, which any non-negative count meets. Because
                // && stops at the flag check, the level-set lookup only runs while this trophy is
                // unearned.
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted >= LevelDataMananger.GetLevelSetNumLevels(GameManagerIc.GetLevelFilePath()) / 2)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.HalfWayMark, 0);
                }
            }
            else if (lAchievement == AchievementIDs.MasterBlaster)
            {   // Bomb blasted: 500
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountBombBlasted >= 500)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.MasterBlaster, 0);
                }
            }
            else if (lAchievement == AchievementIDs.TheSecondComing)
            {   // Game completed count: 2
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountGameCompleted >= 2)
                {
                    _UpdateAchievement(AchievementIDs.TheSecondComing, 0);
                }
            }
            else if (lAchievement == AchievementIDs.HiddenMaster)
            {   // HOGs completed without hint: 1
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && lGameStats.mPlrSaveData.mPlayerStats.mCountHOGCompletedWithoutHint >= 1)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.HiddenMaster, 0);
                }
            }
            else if (lAchievement == AchievementIDs.MrMatcher)
            {   // Matches count 500
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && (lGameStats.mPlrSaveData.mPlayerStats.mCountAutoMatches + lGameStats.mPlrSaveData.mPlayerStats.mCountSwipeMatches) >= 500)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.MrMatcher, 0);
                }
            }
            else if (lAchievement == AchievementIDs.MasterMatcher)
            {   // Matches count 5000
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && (lGameStats.mPlrSaveData.mPlayerStats.mCountAutoMatches + lGameStats.mPlrSaveData.mPlayerStats.mCountSwipeMatches) >= 5000)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.MasterMatcher, 0);
                }
            }
            else if (lAchievement == AchievementIDs.GrandmasterMatcher)
            {   // Matches count 25000
                if (lGameStats.mPlrSaveData.mPlayerStats.mTrophies[lTrophyIndex] == false && (lGameStats.mPlrSaveData.mPlayerStats.mCountAutoMatches + lGameStats.mPlrSaveData.mPlayerStats.mCountSwipeMatches) >= 25000)
                {   // Achievement completion
                    _UpdateAchievement(AchievementIDs.GrandmasterMatcher, 0);
                }
            }
        }
    }

    // =====================================================================
    //                          In-game achievement display
    // =====================================================================
    private void FindCanvas()
    {
        // Find the Canvas object in the scene     
        mCanvas = FindObjectOfType<Canvas>();
    }

    // ------------------------------------------------------------------------
    private void SpawnAchievementPanel(AchievementIDs pAchievementID)
    {
        var lAchievementID = (int)pAchievementID;
        // A panel still inside its 6.5 s countdown is faded out quickly so the new panel replaces
        // it. Any exception from that call, such as a missing PanelInGameAchievement component, is
        // swallowed.
        if (mPanelAchvDisplay != null)
        {
            try
            {
                mPanelAchvDisplay.GetComponent<PanelInGameAchievement>().Fade(false, 0.1f, 0, 0);
            }
            catch (Exception)
            {
            }
        }
        //  ..Next achievement
        FindCanvas();

        // The canvas is looked up again on each spawn because this manager outlives scene loads.
        // FindObjectOfType returns the first active Canvas Unity finds, so in a scene with several
        // canvases the panel can land on any of them.
        AudioManager.PlaySfx("sfx_achievement_appears", -1, 0.1f);
        // Put a panel in it
        mPanelAchvDisplay = Instantiate(PrefabInGameAchievementDisplay, new Vector3(0, 0, 0), Quaternion.identity, mCanvas.gameObject.transform);
        // Instantiate has already parented the panel under the canvas. This call sets the same
        // parent again and keeps the world position.
        mPanelAchvDisplay.transform.SetParent(mCanvas.gameObject.transform, true);

        var lThisPanelCtrl = mPanelAchvDisplay.GetComponent<PanelInGameAchievement>();
        // The sprite and the name are both picked by the enum value, so mAchieveImg and
        // mAchievementNames must follow enum order.
        lThisPanelCtrl.Setup(mAchieveImg[lAchievementID], LocalizationManager.GetTranslation((mAchievementNames[lAchievementID]), true), true);

        // The same 6.5 s value goes to Fade and to the countdown in Update, which clears
        // mPanelAchvDisplay when it runs out.
        mAchvDisplayTimer = 6.5f;

        lThisPanelCtrl.Fade(true, 0.5f, 0, mAchvDisplayTimer);
    }
    // =====================================================================
    //                          Static Methods
    // =====================================================================
    public static List<PlayerAchievementsData> GetPlrAchievements()
    {
        // Returns the live list, not a copy, so callers see and can change the manager's own
        // entries. It needs an instance that has run Awake, because _mInstance is null before
        // that.
        return _mInstance._GetPlayerAchievements();
    }
    // -------------------------------------------------------------------
    public static void UpdateAchievement(AchievementIDs pAchID, float aAchvData)
    {   _mInstance._UpdateAchievement(pAchID, aAchvData);
    }

}   // End of class
