/*
 * Plays hidden-object levels from the tower with a save prepared at a given level, and waits for
 * HOGPlayHandler to report Playing. ToFind reads the names of the objects HOGHandler currently
 * uses. Tests click those names, or wrong ones, through HeadlessConsole and check the win dialog
 * and the hint. WinAndLeave then carries the game back to the tower and returns the save, whose
 * per-level stats the tests inspect.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HiddenObjectTests
{
	// Player Ann, whose save is at pLevel (a HOG level), presses Play on the tower.
	static void PlayLevel(int pLevel)
	{
		// Only the current level is changed in the new save, and everything else keeps its
		// defaults.
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mCurLevel = pLevel);
		World.PlayFromTower();
		Assert.True(World.RunUntil(() => HOGPlayHandler.GetPlayState() == HOGPlayHandler.State.Playing, 10f));
	}

	// The objects still to find.
	static List<string> ToFind() => Object.FindObjectOfType<HOGHandler>().GetObjsInUse().Select(o => o.name).ToList();

	// Continue on the win dialog leads back to the tower; returns the save read back from its file.
	static PlayerSaveDataIc WinAndLeave()
	{
		Assert.True(World.RunUntil(() => Headless.Find("WinDialog") != null, 10f));
		HeadlessConsole.Execute("click ContinueButton");
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 20f));
		// The whole accumulated output is searched, so an exception logged at any earlier point of
		// the test also fails here.
		Assert.DoesNotContain("[exception]", World.Output.ToString());
		return SaveGameManager.GetSaveData();
	}

	[Fact]
	public void FindingEveryListedObjectWinsAndSavesTheStats()
	{
		PlayLevel(3);
		Assert.Equal("HiddenObject1", SceneManager.GetActiveScene().name);
		List<string> lToFind = ToFind();
		HeadlessConsole.Execute("show");
		foreach (string lName in lToFind)
			Assert.Contains("HOGText(Clone): text \"" + LocalizationManager.GetTranslation("HOG_" + lName) + "\"", World.Output.ToString());
		foreach (string lName in lToFind)
			HeadlessConsole.Execute("click " + lName);
		// Finding all four objects without a hint scores 40000 and lights the third star.
		Assert.True(World.RunUntil(() => World.TextOf("WinDialog/Window/Score") == "40000", 15f));
		Assert.Equal(1f, Headless.Find("WinDialog/Window/Star3").GetComponent<CanvasGroup>().alpha);
		Assert.Contains("[sound] sfx_LevelComplete (Sfx)", World.Output.ToString());

		PlayerSaveDataIc lSave = WinAndLeave();
		PlayerStatsPerLevel lLevel = lSave.mPlayerStats.mLevelStats[3];
		Assert.Equal(3, lLevel.mStars);
		Assert.Equal(40000, lLevel.mScore);
		// Four clicks, one on each object, count as four moves, and the save moves on to level 4.
		Assert.Equal(4, lLevel.mMoves);
		Assert.Equal(4, lSave.mCurLevel);
		Assert.Equal(1, lSave.mPlayerStats.mCountHOGCompletedWithoutHint);
	}

	[Fact]
	public void TheLevelPicksTheSceneByItsFirstLoseValueAndTheObjectSetByItsSecond()
	{
		PlayLevel(12);
		Assert.Equal("HiddenObject2", SceneManager.GetActiveScene().name);
		List<string> lToFind = ToFind();
		Assert.Equal(4, lToFind.Count);
		// Level 12 uses the second scene. Its list holds four objects, and the first three come in
		// a fixed order.
		Assert.Equal(new[] { "Lantern", "Bell", "Crown" }, lToFind.Take(3));
	}

	[Fact]
	public void WrongClicksFindNothingAndTheHintWaitsForItsChargeThenShowsAnObjectToFind()
	{
		PlayLevel(3);
		List<string> lToFind = ToFind();
		// First throws if all three names are listed, so at least one of them must be absent from
		// this level's list.
		HeadlessConsole.Execute("click " + new[] { "Skull", "Scroll", "Goblet" }.First(n => !lToFind.Contains(n)));
		World.Press(new Vector3(8f, -4f, 0f));
		Headless.Advance(3f);
		Assert.Equal(4, HOGListHandler.GetNumObjectsLeftToFind());
		// Neither the wrong object nor the press on an empty spot finds anything, yet each counts
		// as a move: 4 objects left, 2 moves.
		Assert.Equal(2, GameManagerIc.GetPlayStats().mMoves);

		HeadlessConsole.Execute("click HintButton");
		Assert.True(World.RunUntil(() => World.TextOf("InfoTop/Text") == LocalizationManager.GetTranslation("UI_PleaseWaitHint"), 1f));
		// The hint needs up to 125 to charge, and its sprite changes to hog_hint_ready when it can
		// be used.
		Assert.True(World.RunUntil(() => Headless.Find("HintButton").GetComponent<Image>().sprite.name == "hog_hint_ready", 125f));
		HeadlessConsole.Execute("click HintButton");
		GameObject lHint = Headless.Find("HintParticles");
		Assert.True(World.RunUntil(() => lHint.GetComponent<ParticleSystem>().isPlaying, 1f));
		Assert.Contains(lToFind, n => Headless.Find(n).transform.position == lHint.transform.position);

		foreach (string lName in lToFind)
			HeadlessConsole.Execute("click " + lName);
		// One use of the hint is enough to keep the hint-free counter at 0.
		Assert.Equal(0, WinAndLeave().mPlayerStats.mCountHOGCompletedWithoutHint);
	}

	[Fact]
	public void SkippingWinsWithTheStarsOfTheShareFound()
	{
		PlayLevel(3);
		HeadlessConsole.Execute("click " + ToFind()[0]);
		Assert.True(World.RunUntil(() => HOGListHandler.GetNumObjectsLeftToFind() == 3, 5f));
		HeadlessConsole.Execute("click SkipButton");
		PlayerSaveDataIc lSave = WinAndLeave();
		// After one of four objects is found, skipping still wins: 0 stars, a score of 10000, and
		// the level advances to 4.
		Assert.Equal(0, lSave.mPlayerStats.mLevelStats[3].mStars);
		Assert.Equal(10000, lSave.mPlayerStats.mLevelStats[3].mScore);
		Assert.Equal(4, lSave.mCurLevel);
	}

	[Fact]
	public void TheFirstHiddenObjectLevelExplainsTheListThenTheScene()
	{
		PlayLevel(3);
		Assert.True(World.RunUntil(() => World.TextOf("TutorialPanel/Title") == LocalizationManager.GetTranslation("TUT_HOGList"), 3f));
		HeadlessConsole.Execute("click TutorialPanel/CloseButton");
		Assert.True(World.RunUntil(() => World.TextOf("TutorialPanel/Title") == LocalizationManager.GetTranslation("TUT_HOGObject"), 5f));
		// Closing the list tutorial sets the first hidden-object help flag in the save.
		Assert.True(SaveGameManager.GetSaveData().mHOGHelpCheck[0]);
	}
}
