/*
 * Plays the mini-game levels of the tower: memory cards, a jigsaw and a slider. Each player is
 * prepared with a save at a chosen level, difficulty and ending mode. Play waits for the MiniGames
 * scene and then for the level-start sound that marks a board ready for input. Tests act through
 * HeadlessConsole clicks and drags, or World.Press, then check the win or lose dialog, the sounds
 * and logs in the output, and the save. The last test starts from the PlayerPrefs keys an editor
 * test play leaves, and ends back in the editor.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MiniGamesTests
{
	// Player Ann at pLevel with the ending mode pLoss presses Play on the Tower; true once the board takes input.
	static bool Play(int pLevel, GameLoseCondition pLoss = GameLoseCondition.NONE, int pDifficulty = 0, float[] pLimits = null)
	{
		// Level, difficulty and ending mode all go into the same new save, and the ending mode is
		// stored as its int value.
		World.NewPlayer((ref PlayerSaveDataIc s) => { s.mCurLevel = pLevel; s.mCurDifficulty = pDifficulty; s.mCurLossCondition = (int)pLoss; });
		if (pLimits != null)
			LevelDataMananger.GetLevelData("ToG1", pDifficulty, pLevel).mLoseVals = pLimits;
		World.PlayFromTower();
		// && stops at the first wait that fails, so the board is only awaited once the scene has
		// loaded.
		return World.RunUntil(() => World.InScene("MiniGames"), 5f) && World.RunUntil(BoardReady, 6f);
	}

	// every board sends the level-start sound once it takes input
	static bool BoardReady() => World.Output.ToString().Contains("[sound] sfx_level_start (Sfx)");

	static PlayerSaveDataIc Saved() => SaveGameManager.GetSaveData();

	static bool WinDialogUp() => World.RunUntil(() => Headless.Find("WinDialog/Window/ContinueButton") != null, 15f);

	static FlipCards[] Cards() => Object.FindObjectsOfType<FlipCards>();

	// clicks two cards by their place on the board (Card(Clone)#N), the second once the first has turned
	static void TurnPair(FlipCards pA, FlipCards pB)
	{
		// The sibling index starts at 0 while the #N names used here start at 1, hence the + 1.
		HeadlessConsole.Execute("click Card(Clone)#" + (pA.transform.GetSiblingIndex() + 1));
		Headless.Advance(0.3f);
		HeadlessConsole.Execute("click Card(Clone)#" + (pB.transform.GetSiblingIndex() + 1));
		// The second card gets 0.8 so the pair can be checked before the next click.
		Headless.Advance(0.8f);
	}

	[Fact]
	public void MemoryIsWonByTurningOverEveryPair()
	{
		Assert.True(Play(8));
		// 24 cards make 12 pairs. Grouping by mCardIndex puts the two matching cards together, and
		// ToList fixes the groups before any card turns.
		Assert.Equal(24, Cards().Length);
		Assert.Contains("LoseLabel: text \"БЕЗ ОГРАНИЧЕНИЙ\"", World.Show());
		foreach (IGrouping<int, FlipCards> lPair in Cards().GroupBy(c => c.mCardIndex).ToList())
			TurnPair(lPair.First(), lPair.Last());
		Assert.Contains("[sound] sfx_combine_anystone (Sfx)", World.Output.ToString());
		Assert.True(WinDialogUp());
		Assert.Equal(9, Saved().mCurLevel);
		// Turning every pair wins level 8, moves the save to level 9 and stores 130000.
		Assert.Equal(130000, Saved().mPlayerStats.mLevelStats[8].mScore);
		Assert.True(Saved().mMemoryHelpCheck);

		Assert.True(World.RunUntil(() => World.TextOf("WinDialog/Window/Score") == "130000", 8f));
		Assert.Equal("130000", World.TextOf("HUD/Score"));
		HeadlessConsole.Execute("click ContinueButton");
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 30f));
	}

	[Fact]
	public void JigsawIsWonByDraggingEveryPieceHome()
	{
		Assert.True(Play(5));
		Transform lPieces = Headless.Find("Puzzle0/Pieces").transform;
		Assert.Equal(16, lPieces.childCount);
		// the last pieces lie on top, so each one pressed is the one dragged
		for (int i = 15; i >= 0; i--)
		{
			// Piece i sits in column i % 4 and row i / 4 of a 4 × 4 grid with 128-unit cells,
			// centred on Pieces. For i = 15 the home is (1.5 × 128, -1.5 × 128) = (192, -192), and
			// for i = 0 it is (-192, 192).
			Vector3 lHome = lPieces.TransformPoint(new Vector3((i % 4 - 1.5f) * 128f, (1.5f - i / 4) * 128f, 0f));
			HeadlessConsole.Execute($"down Piece_{i / 4}_{i % 4}");
			HeadlessConsole.Execute($"move {lHome.x} {lHome.y}");
			HeadlessConsole.Execute($"up {lHome.x} {lHome.y}");
		}
		Assert.Contains("[sound] sfx_jigsaw_placesuccess (Sfx)", World.Output.ToString());
		Assert.True(WinDialogUp());
		Assert.Equal(6, Saved().mCurLevel);
		Assert.Equal(1, Saved().mJigsawPuzzleIx);
		// Each of the 16 drops counts as one move, and the jigsaw index in the save moves to 1.
		Assert.Equal(16, Saved().mPlayerStats.mLevelStats[5].mMoves);
	}

	[Fact]
	public void SliderIsWonByMovingTheBlockerAsideAndTheMainBlockOut()
	{
		// the slider level opens the mini-game scene, not the match-3 one
		Assert.True(Play(7));
		// the blocker covers rows 2-3 of column 4; one cell up frees row 3
		HeadlessConsole.Execute("down 58 33.5");
		// The blocker is dragged 120 units up in three moves before release, which counts as one
		// move.
		foreach (float y in new[] { 83.5f, 133.5f, 153.5f })
			HeadlessConsole.Execute($"move 58 {y}");
		HeadlessConsole.Execute("up 58 153.5");
		Headless.Advance(0.2f);
		Assert.Equal(1, GameManagerIc.GetPlayStats().mMoves);
		// x runs from -353.5 in steps of 50 and stops below 400, so the last point is -353.5 + 15
		// × 50 = 396.5, where the release happens. Only the first point is a press.
		for (float x = -353.5f; x < 400f; x += 50f)
			HeadlessConsole.Execute(x == -353.5f ? $"down {x} -25" : $"move {x} -25");
		HeadlessConsole.Execute("up 396.5 -25");
		Assert.True(WinDialogUp());
		Assert.Contains("[log] Slider Puzzle Complete!", World.Output.ToString());
		Assert.Equal(8, Saved().mCurLevel);
		Assert.Equal(1, Saved().mSliderPuzzleIx);
	}

	[Fact]
	public void RunningOutOfMovesLosesSavesTheLossAndReturnsToTheTower()
	{
		// The limits {2, 0} give this level two moves, shown in LoseValue.
		Assert.True(Play(8, GameLoseCondition.MOVES, 0, new float[] { 2, 0 }));
		Assert.Contains("LoseValue: text \"2\"", World.Show());
		FlipCards[] lCards = Cards();
		for (int i = 0; i < 2; i++)
			TurnPair(lCards[2 * i], lCards.First(c => c.mCardIndex != lCards[2 * i].mCardIndex && !c.mIsFlipped));
		Assert.Contains("[sound] sfx_game_over (Sfx)", World.Output.ToString());
		Assert.True(World.RunUntil(() => Headless.Find("LoseDialog") != null, 8f));
		Headless.Advance(1f);
		Assert.Contains("Text: text \"Ходы закончились!\"", World.Show());
		// The loss is counted for level 8 and the save stays on that level.
		Assert.Equal(1, Saved().mPlayerStats.mLevelStats[8].mLosses);
		Assert.Equal(8, Saved().mCurLevel);
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 10f));
	}

	[Fact]
	public void PauseStopsTheClockAndTheCards()
	{
		Assert.True(Play(8));
		HeadlessConsole.Execute("click PauseButton");
		float lTime = GameManagerIc.GetPlayStats().mPlayTimer;
		Headless.Advance(1f);
		Assert.Contains("ResumeButton: [button]", World.Show());
		// While paused, a press on a card must neither turn it nor advance the play timer.
		World.Press(Cards()[0].transform.position);
		Headless.Advance(0.5f);
		Assert.False(Cards()[0].mIsFlipped);
		Assert.Equal(lTime, GameManagerIc.GetPlayStats().mPlayTimer);
		HeadlessConsole.Execute("click ResumeButton");
		World.Press(Cards()[0].transform.position);
		Headless.Advance(0.5f);
		Assert.True(Cards()[0].mIsFlipped);
		Assert.True(GameManagerIc.GetPlayStats().mPlayTimer > lTime);
	}

	[Fact]
	public void APauseWhileTheWinDialogIsDueStillShowsIt()
	{
		Assert.True(Play(8));
		HeadlessConsole.Execute("click PauseButton");
		HeadlessConsole.Execute("click SkipButton");
		// the board has left: the round waits a moment, then shows the win dialog
		Assert.True(World.RunUntil(() => MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.WinDisplay, 5f));
		Assert.True(World.RunUntil(() => MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.Waiting, 5f));
		HeadlessConsole.Execute("click PauseButton");
		HeadlessConsole.Execute("click ResumeButton");
		Assert.True(WinDialogUp());
	}

	[Fact]
	public void SkipInThePauseMenuWinsAndAnEditorTestReturnsToTheEditor()
	{
		World.New();
		// These keys make the boot start level 5 of ToG1 as an editor test play instead of the
		// player's own level.
		PlayerPrefs.SetString("EditorPlayFile", "ToG1");
		PlayerPrefs.SetInt("EditorPlayLevel", 5);
		PlayerPrefs.SetInt("EditorLosingCond", (int)GameLoseCondition.NONE);
		World.BootAnn();
		Assert.True(World.RunUntil(() => World.InScene("MiniGames"), 20f));
		Assert.True(World.RunUntil(BoardReady, 6f));
		HeadlessConsole.Execute("click PauseButton");
		Headless.Advance(1f);
		HeadlessConsole.Execute("click SkipButton");
		Assert.True(WinDialogUp());
		Assert.Equal(1, GameManagerIc.GetPlayStats().mPlrSaveData.mJigsawPuzzleIx);
		HeadlessConsole.Execute("click ContinueButton");
		// Two Continue clicks lead back to the editor, and the return removes the EditorPlayFile
		// key.
		HeadlessConsole.Execute("click ContinueButton");
		Assert.True(World.RunUntil(() => World.InScene("GameEditor"), 15f));
		Assert.False(PlayerPrefs.HasKey("EditorPlayFile"));
	}
}
