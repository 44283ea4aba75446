/*
 * Runs the level editor and the world map through the headless console, the way a player would.
 * Each test resets the game with World.New or World.NewPlayer and opens a scene after boot. It
 * then sends click, type, move and wait commands through World.Do. Checks cover the screen text,
 * the JSON files the editor writes, the PlayerPrefs keys it leaves for a test play, and the level
 * data read back through LevelDataMananger.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorAndMapTests : IDisposable
{
	// The editor saves into Assets/Resources of the current folder: each test works in a fresh one.
	readonly string mOldDir = Directory.GetCurrentDirectory();
	/// <summary>
	/// The Guid in "N" format is 32 hex digits with no hyphens, so every test instance gets its own
	/// empty folder name.
	/// </summary>
	readonly string mProject = Path.Combine(Path.GetTempPath(), "game-project-" + Guid.NewGuid().ToString("N"));

	/// <summary>
	/// xUnit builds a new instance for every test, so this constructor and Dispose bracket each
	/// test with its own working folder.
	/// </summary>
	public EditorAndMapTests()
	{
		Directory.CreateDirectory(mProject);
		Directory.SetCurrentDirectory(mProject);
	}

	public void Dispose() => Directory.SetCurrentDirectory(mOldDir);

	/// <summary>
	/// Scene 0 is booted first and pScene is only requested after the boot, so the target scene
	/// starts from a booted game. The test fails if the scene is not reached within 5, and two more
	/// steps pass before any input is sent.
	/// </summary>
	static void Open(string pScene)
	{
		Headless.LoadScene(0);
		Scenes.OpenAfterBoot(pScene);
		Assert.True(World.RunUntil(() => World.InScene(pScene), 5f));
		Headless.Step(2);
	}

	static void OpenEditorWith(string pFile)
	{
		Open("GameEditor");
		// Nothing here checks that the load succeeded, because some callers expect it to fail.
		World.Do("type FileNameInput " + pFile, "click LoadButton");
	}

	[Fact]
	public void EditorSavesALevelThatLoadsBackWithTheChange()
	{
		// The value World.New returns is handed back to World.New at the reload, so the second
		// half starts from it while Mine.json stays on disk in the test folder.
		string lData = World.New();
		OpenEditorWith("ToG1");
		Assert.Equal("Level 0", World.TextOf("CurrentLevelText"));
		// Press, move and release on Sqr_0 paints that one square with the chosen palette entry.
		// The unlock count 3 goes to the same square, and saving under a new name writes
		// Mine.json.
		World.Do("click SquarePaletteButton", "click Square1", "down Sqr_0", "move Sqr_0", "up Sqr_0", "type UnlockCountInput 3",
			"type FileNameInput Mine", "click SaveButton");
		Assert.True(File.Exists("Assets/Resources/Mine.json"));
		// Saving writes only the name typed last, so the loaded set's file never appears in the
		// test folder.
		Assert.False(File.Exists("Assets/Resources/ToG1.json"));

		World.New(lData);
		OpenEditorWith("Mine");
		Assert.Equal("Mine", World.TextOf("CurrentFileText"));
		// Sqr_0 shows square_1 while its neighbour Sqr_1 keeps square_0, which shows that the drag
		// painted only the square it started on.
		Assert.Equal("square_1", Headless.Find("Sqr_0/Image").GetComponent<Image>().overrideSprite.name);
		Assert.Equal("square_0", Headless.Find("Sqr_1/Image").GetComponent<Image>().overrideSprite.name);
		World.Do("click Sqr_0");
		Assert.Equal("3", Headless.Find("UnlockCountInput").GetComponent<InputField>().text);
	}

	[Fact]
	public void TestPlaySetsTheEditorKeysAndBootsIntoTheLevel()
	{
		World.New();
		OpenEditorWith("ToG1");
		Assert.False(GameManagerIc.IsInstantiated());
		// NextLevelButton moves the editor from level 0 to level 1, which is why EditorPlayLevel
		// reads 1 below.
		World.Do("click NextLevelButton", "click PlayButton");
		Assert.Equal("ToG1", PlayerPrefs.GetString("EditorPlayFile"));
		Assert.Equal(1, PlayerPrefs.GetInt("EditorPlayLevel"));
		Assert.Equal((int)GameWinningCondition.MATCH_RUNES, PlayerPrefs.GetInt("EditorWinningCond"));
		// Play runs the whole boot again (the Logo scene shows in the output), so the game manager
		// can take up to 20 to reach GamePlay.
		Assert.True(World.RunUntil(() => GameManagerIc.IsInstantiated() && GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay, 20f));
		Assert.Contains("[scene] Logo", World.Output.ToString());
		Assert.Equal("EditorPlayTest", PlrProfileManager.GetCurrentProfile());
		Assert.Equal("ToG1", GameManagerIc.GetLevelFilePath());
		Assert.Equal(1, GameManagerIc.GetCurrentLevel());
	}

	[Fact]
	public void EditorRefusesAMissingFileAndAnEmptyName()
	{
		World.New();
		OpenEditorWith("NoSuchFile");
		Assert.Contains("Failed to open [NoSuchFile]", World.TextOf("Instruction"));
		Assert.Equal("No Data", World.TextOf("CurrentLevelText"));
		// OkButton closes the error message first, and "type FileNameInput" with no text leaves
		// the name empty for the save attempt.
		World.Do("click OkButton", "wait 1", "type FileNameInput", "click SaveButton");
		Assert.Equal("Filename is empty!", World.TextOf("Instruction"));
		// Directory.GetFiles throws when the folder does not exist, so this line also requires
		// Assets/Resources to exist, with nothing in it.
		Assert.Empty(Directory.GetFiles("Assets/Resources"));
	}

	[Fact]
	public void EditorRefusesAFileThatIsNotLevelData()
	{
		World.New();
		Directory.CreateDirectory("Assets/Resources");
		// The JSON opens an array and never closes it, so the file is found but cannot be parsed.
		// This gives the conversion error instead of the missing-file error.
		File.WriteAllText("Assets/Resources/Broken.json", "{\"mLevels0\": [");
		OpenEditorWith("Broken");
		Assert.Contains("Failed to convert data to level data [Broken]", World.TextOf("Instruction"));
		Assert.Equal("No Data", World.TextOf("CurrentLevelText"));
	}

	[Fact]
	public void AddingALevelKeepsTheHardEditsUnderHard()
	{
		World.New();
		OpenEditorWith("ToG1");
		World.Do("click HardToggle", "type MovesInput 99", "click AddLevelButton", "type FileNameInput Added", "click SaveButton");
		LevelDataMananger.LoadLevels("Added");
		// The second argument of GetLevelData is the difficulty and the third the level. Level 0
		// keeps 25 moves under difficulty 0, while the 99 typed with Hard on is stored under
		// difficulty 1.
		Assert.Equal(25f, LevelDataMananger.GetLevelData("Added", 0, 0).mLoseVals[0]);
		Assert.Equal(99f, LevelDataMananger.GetLevelData("Added", 1, 0).mLoseVals[0]);
	}

	[Fact]
	public void EditorShowsTheBackgroundOfEachLevel()
	{
		World.New();
		OpenEditorWith("ToG1");
		World.Do("click NextLevelButton");
		Assert.Contains("BackgroundDropdown: [dropdown \"bg_tower\"]", World.Show());
	}

	[Fact]
	public void JumpingFurtherThanTheSetWrapsAround()
	{
		World.New();
		Open("GameEditor");
		// New and Ok clear the set, and the two AddLevelButton clicks leave two levels. A jump of
		// five taken modulo two, for example 0 + 5 = 5 and 5 mod 2 = 1, gives Level 1.
		World.Do("click NewButton", "click OkButton", "wait 1", "click AddLevelButton", "click AddLevelButton", "click Forward5Button");
		Assert.Equal("Level 1", World.TextOf("CurrentLevelText"));
	}

	// Ann has completed 12 levels and seen the intro.
	static void OpenMapForAnn()
	{
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mPlayerStats.mCountLevelsCompleted = 12);
		Scenes.OpenAfterBoot("Map");
		Assert.True(World.RunUntil(() => World.InScene("Map"), 5f));
		Headless.Advance(2f);
	}

	// the level's button in the grid, named so the console can click it
	static Button LevelButton(int pLevel)
	{
		// Levels has one child per ten levels and three nested first children down to the row of
		// ten buttons. Level 13 is page 13 / 10 = 1, slot 13 % 10 = 3.
		Transform lButton = Headless.Find("Levels").transform.GetChild(pLevel / 10).GetChild(0).GetChild(0).GetChild(pLevel % 10);
		// The rename is what lets "click Level13" find the button, so tests call this before the
		// click even when they discard the result.
		lButton.name = "Level" + pLevel;
		return lButton.GetComponent<Button>();
	}

	[Fact]
	public void MapShowsTheLevelsAndStartsOne()
	{
		OpenMapForAnn();
		// With 12 levels completed, only the second world carries the visible flag.
		Assert.Equal(1f, Headless.Find("World2/ImageFlag").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0f, Headless.Find("World1/ImageFlag").GetComponent<CanvasGroup>().alpha);
		World.Do("click World2", "wait 1");
		Assert.StartsWith("Мир 2", World.TextOf("WorldText"));
		Assert.True(LevelButton(13).interactable);
		Assert.False(LevelButton(14).interactable);
		World.Do("click Level13", "wait 1");
		// The heading counts from one, so button 13 reads "14" and the save keeps 13 as mCurLevel.
		Assert.Equal("Уровень 14", World.TextOf("LevelHeading"));
		Assert.Equal("Соберите святую воду", World.TextOf("GoalHeading"));
		Assert.Equal("rune_6", Headless.Find("Goal1/Icon").GetComponent<Image>().sprite.name);
		Assert.Equal(13, SaveGameManager.GetSaveData().mCurLevel);
		World.Do("click StartButton");
		Assert.True(World.RunUntil(() => GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay, 5f));
		Assert.Equal(13, GameManagerIc.GetCurrentLevel());
		Assert.Equal(GameLoseCondition.NONE, GameManagerIc.GetLoseCondition());
	}

	[Fact]
	public void InfoPanelShowsOnlyTheGoalsOfTheChosenLevel()
	{
		OpenMapForAnn();
		World.Do("click World1", "wait 1");
		LevelButton(1);
		World.Do("click Level1", "wait 1");
		// Level 1 lists at least two goals and level 13 only one, so Goal2 must be gone after the
		// panel is reopened for the second level.
		Assert.True(Headless.Find("Goal2") != null);
		World.Do("click CloseInfoButton", "wait 1", "click World2", "wait 1");
		LevelButton(13);
		World.Do("click Level13", "wait 1");
		Assert.NotNull(Headless.Find("Goal1"));
		Assert.Null(Headless.Find("Goal2"));
	}

	[Fact]
	public void EditorSavesTheWinningRunesItShows()
	{
		World.New();
		OpenEditorWith("ToG1");
		World.Do("click NextLevelButton", "type WinningRune14 20", "type FileNameInput Kept", "click SaveButton");
		LevelDataMananger.LoadLevels("Kept");
		LevelData lLevel = LevelDataMananger.GetLevelData("Kept", 0, 1);
		Assert.Equal(GameWinningCondition.MATCH_RUNES, lLevel.mWinningCond);
		// Rune 11 keeps its count of 12, and only rune 14 takes the 20 typed into WinningRune14 on
		// level 1.
		Assert.Equal(new int[] { 11, 14 }, lLevel.mWinningRunes);
		Assert.Equal(new int[] { 12, 20 }, lLevel.mWinningRuneNumber);
	}

	[Fact]
	public void NewStartsAnEmptySet()
	{
		World.New();
		OpenEditorWith("ToG1");
		// New followed by Ok clears the set, and a single AddLevelButton click leaves exactly one
		// level with no set name.
		World.Do("click NewButton", "click OkButton", "wait 1", "click AddLevelButton", "type FileNameInput Fresh", "click SaveButton");
		LevelDataMananger.LoadLevels("Fresh");
		Assert.Equal(1, LevelDataMananger.GetLevelSetNumLevels("Fresh"));
		Assert.Equal("", LevelDataMananger.GetLevelSetName("Fresh"));
	}

	[Fact]
	public void MapOpensTheAchievements()
	{
		OpenMapForAnn();
		// The achievement buttons are not on screen until the panel is opened from the map.
		Assert.DoesNotContain("GrandmasterMatcher", World.Show());
		World.Do("click AchievementsButton", "wait 1");
		Assert.Contains("GrandmasterMatcher: [button, disabled]", World.Show());
	}
}
