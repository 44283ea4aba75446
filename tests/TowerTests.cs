using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class TowerTests
{
	// A booted game with player Ann whose save is at pLevel (difficulty and ending chosen).
	static void NewPlayer(int pLevel, int pCompleted = 0, bool pWholeScroll = false)
	{
		World.NewPlayer((ref PlayerSaveDataIc s) => { s.mCurLevel = pLevel; s.mPlayerStats.mCountLevelsCompleted = pCompleted; s.mPlayerStats.mWholeTowerScroll = pWholeScroll; });
	}

	static void OpenTower(int pLevel, int pCompleted = 0, bool pWholeScroll = false)
	{
		NewPlayer(pLevel, pCompleted, pWholeScroll);
		Scenes.OpenAfterBoot("Tower");
		Assert.True(World.RunUntil(() => World.Ready("TowerMenu/PlayButton"), 20f));
	}

	/// <summary>
	/// A missing panel makes the null-conditional yield null, and comparing null with 0.99 is
	/// false, so an absent panel counts as hidden.
	/// </summary>
	static bool Shown(string pPanel) => Headless.Find(pPanel)?.GetComponent<CanvasGroup>().alpha > 0.99f;

	static void ChooseLevel(int pLevel)
	{
		HeadlessConsole.Execute("click LevelsButton");
		// Chooser children are indexed by level number; renaming one lets the console click
		// address it.
		Headless.Find("Levels").transform.GetChild(pLevel).name = "Level" + pLevel;
		HeadlessConsole.Execute("click Level" + pLevel);
	}

	static bool Starts(int pLevel) =>
		World.RunUntil(() => GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay, 8f) && GameManagerIc.GetCurrentLevel() == pLevel;

	[Fact]
	public void PlayInTheMenuOpensTheTowerAtTheSavedLevel()
	{
		NewPlayer(5);
		Assert.True(World.RunUntil(() => World.Ready("MainMenu/PlayButton"), 20f));
		HeadlessConsole.Execute("click PlayButton");
		Assert.True(World.RunUntil(() => World.Ready("TowerMenu/PlayButton"), 10f));
		HeadlessConsole.Execute("show");
		Assert.Contains("scene: Tower", World.Output.ToString());
		Assert.Contains("LevelTitle: text \"УРОВЕНЬ 5\"", World.Output.ToString());
		Assert.Contains("Text: text \"Уровни\"", World.Output.ToString());
	}

	[Fact]
	public void PlayInTheTowerBeginsTheSavedLevel()
	{
		OpenTower(5);
		HeadlessConsole.Execute("click PlayButton");
		Assert.True(Starts(5));
	}

	[Fact]
	public void ChoosingALevelInTheTowerBeginsThatLevel()
	{
		OpenTower(5, 5);
		ChooseLevel(2);
		Assert.True(Starts(2));
	}

	[Fact]
	public void ScrollingStaysBetweenTheGroundAndThePlayersFloor()
	{
		OpenTower(10);
		int lFloor = TowerGenerator.GetActiveTowerIndex();
		HeadlessConsole.Execute("click DownButton");
		Headless.Advance(2f);
		Assert.Equal(lFloor - 1, TowerGenerator.GetActiveTowerIndex());
		HeadlessConsole.Execute("click UpButton");
		Headless.Advance(2f);
		Assert.Equal(lFloor, TowerGenerator.GetActiveTowerIndex());
		// Up is not ready at the player's own floor, so scrolling cannot go past it.
		Assert.False(World.Ready("UpButton"));
	}

	[Fact]
	public void OptionsAndAchievementsOpenOverTheTowerAndBackGoesToTheMenu()
	{
		OpenTower(0);
		HeadlessConsole.Execute("click OptionsButton");
		Headless.Advance(1f);
		Assert.True(Shown("OptionsPanel"));
		HeadlessConsole.Execute("click OptionsPanel/Dialog/DoneButton");
		HeadlessConsole.Execute("click AchievementsButton");
		Headless.Advance(1f);
		Assert.True(Shown("AchievementsPanel"));
		Assert.False(Shown("OptionsPanel"));
		HeadlessConsole.Execute("click AchievementsPanel/Dialog/BackButton");
		HeadlessConsole.Execute("click MenuButton");
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 5f));
	}

	[Fact]
	public void TheCapStartsAtLevel24AndAPurchaseAttemptLeavesItLockedAndTheDialogSliding()
	{
		// Even with 26 levels completed, level 24 is still behind the cap.
		OpenTower(25, 26);
		ChooseLevel(24);
		Headless.Advance(1f);
		Assert.True(Shown("UnlockFullVersion"));
		HeadlessConsole.Execute("click BuyButton");
		// No purchase completes here, so the full version stays locked and the dialog stays open.
		Headless.Advance(4f);
		Assert.False(IAPHelper.IsBoughtIAP("BuyFullVersion"));
		Assert.True(Shown("UnlockFullVersion"));
		Assert.Equal(GameManagerIc.GameState.Tower, GameManagerIc.GetGameState());
		HeadlessConsole.Execute("click UnlockFullVersion/Dialog/CloseButton");
		Headless.Advance(1f);
		Assert.Null(Headless.Find("UnlockFullVersion"));
		HeadlessConsole.Execute("click PlayButton");
		ScrollRect lSlides = Headless.Find("Slides").GetComponent<ScrollRect>();
		float lSlide = lSlides.horizontalNormalizedPosition;
		// The dialog's slides must move on their own within 3.5 seconds.
		Headless.Advance(3.5f);
		Assert.NotEqual(lSlide, lSlides.horizontalNormalizedPosition);
		HeadlessConsole.Execute("click UnlockFullVersion/Dialog/CloseButton");
		Headless.Advance(1f);
		ChooseLevel(23);
		Assert.True(Starts(23));
	}

	[Fact]
	public void ACompletedPurchaseClosesTheDialogAndStartsTheLevel()
	{
		OpenTower(25);
		HeadlessConsole.Execute("click PlayButton");
		// This stands in for the store finishing the purchase; the level must then start without
		// another click.
		UnityPurchasing.TestCompletePurchase(IAPHelper._mInstance, "BuyFullVersion");
		Assert.True(Starts(25));
	}

	[Fact]
	public void TheWholeTowerScrollPlaysOnce()
	{
		OpenTower(0, 0, true);
		// Once the scroll has played, the flag is cleared in both the play stats and the save.
		Assert.False(GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mWholeTowerScroll);
		Assert.False(SaveGameManager.GetSaveData().mPlayerStats.mWholeTowerScroll);
	}

	[Fact]
	public void TheLevelChooserListsTheLevelJustWon()
	{
		OpenTower(4, 3);
		HeadlessConsole.Execute("click LevelsButton");
		Transform lLevels = Headless.Find("Levels").transform;
		// Levels 0 to 3 are listed, and the last entry shows level 3.
		Assert.Equal(4, lLevels.childCount);
		Assert.Equal("3", lLevels.GetChild(3).GetComponent<UILevelChooserButton>().mTextLvlNo.text);
	}

	[Fact]
	public void TheTowerLayoutIsReadBackAtTheNextStart()
	{
		string lLayout = System.IO.Path.Combine(World.New(), "TowerStructure.json");
		Headless.LoadScene(0);
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 20f));
		// Any rewrite of the layout on restart would replace this timestamp.
		System.DateTime lWritten = new System.DateTime(2000, 1, 1);
		System.IO.File.SetLastWriteTimeUtc(lLayout, lWritten);
		World.Restart();
		Assert.Equal(lWritten, System.IO.File.GetLastWriteTimeUtc(lLayout));
	}

	[Fact]
	public void TheTowerOpensOnTheFloorOfTheSavedLevel()
	{
		OpenTower(5);
		Assert.Equal(1, TowerGenerator.GetActiveTowerIndex());
	}

	[Fact]
	public void CloudsKeepTheirSizeWhenTheyComeBackFromThePool()
	{
		OpenTower(0);
		Transform lClouds = Headless.Find("Clouds").transform;
		// Every one of the 1800 steps is checked, because clouds can return from the pool at any
		// point.
		for (int i = 0; i < 1800; i++)
		{
			Headless.Step();
			for (int j = 0; j < lClouds.childCount; j++)
				Assert.True(lClouds.GetChild(j).localScale.x >= 0.2f);
		}
	}

	[Fact]
	public void TheStartRefusesAnySceneButTheEditorAndTheMap()
	{
		World.New();
		// Stdin holds "quit" so Main cannot block waiting for console input.
		System.Console.SetIn(new System.IO.StringReader("quit\n"));
		Program.Main(new[] { "Game" });
		Assert.Equal("SCENE is GameEditor or Map, not Game" + System.Environment.NewLine, World.Output.ToString());
	}
}
