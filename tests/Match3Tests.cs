using UnityEngine;
using Xunit;

public class Match3Tests
{
	const int A = 11, B = 14, C = 17;
	// The runes of the small board (rows 5-7, columns 7-11), with no line: dragging (6,8) up onto (5,8)
	// lines up A A A on row 5; swapping (7,10) and (7,11) lines up nothing.
	static readonly int[,] Pattern = { { A, B, A, B, C }, { B, A, C, A, B }, { C, C, B, C, A } };

	static Square[,] Grid => BoardManager.GetBoardGrid();
	static PlayStatsIc Stats => GameManagerIc.GetPlayStats();

	// Level 0 (clear all tiles) cut down to the small board, spawners on its top row, no modifiers,
	// the squares pCovered covered and pMoves moves.
	static void SmallLevel(int pMoves, params (int, int)[] pCovered)
	{
		LevelData lLevel = LevelDataMananger.GetLevelData("ToG1", 0, 0);
		for (int i = 0; i < 266; i++)
		{
			bool lIn = i / 19 >= 5 && i / 19 <= 7 && i % 19 >= 7 && i % 19 <= 11;
			lLevel.mSquareData[i] = new SquareProps { mSquareType = lIn ? SquareType.CLEARED : SquareType.BLOCKED, mProperties = lIn && i / 19 == 5 ? 2u : 0u };
		}
		foreach ((int lY, int lX) in pCovered)
			lLevel.mSquareData[lY * 19 + lX].mSquareType = SquareType.COVERED;
		lLevel.mAllowedRuneModifiers = new uint[0];
		lLevel.mLoseVals[0] = pMoves;
	}

	static bool BoardPlays() => World.InScene("Game") && BoardManager.GetBoardState() == BoardManager.State.Playing;

	// Once the runes have dropped in, those of the small board get the ids and sprites of pRows.
	static void Lay(int[,] pRows)
	{
		Assert.True(World.RunUntil(BoardPlays, 10f));
		for (int r = 0; r < 3; r++)
			for (int c = 0; c < 5; c++)
			{
				Rune lRune = Grid[5 + r, 7 + c].mRune;
				lRune.mRuneData.mRuneID = pRows[r, c];
				lRune.SetSprites(RuneSpawner.GetRuneSpriteArray(pRows[r, c]), null, null);
			}
	}

	// Player Ann (ending mode moves) opens level 0 as the small level.
	static void Play(int pMoves, params (int, int)[] pCovered)
	{
		World.NewPlayer();
		SmallLevel(pMoves, pCovered);
		GameManagerIc.SetLoseCondition(GameLoseCondition.MOVES);
		Scenes.OpenAfterBoot("Game");
		Lay(Pattern);
	}

	// The player drags the rune of one square onto another.
	static void Drag(int pY, int pX, int pToY, int pToX)
	{
		World.Press(Grid[pY, pX].transform.position, Grid[pToY, pToX].transform.position);
		Headless.Advance(1f);
	}

	[Fact]
	public void PlayBeginsOnceEveryRuneHasDroppedOntoItsSquare()
	{
		World.NewPlayer();
		SmallLevel(25, (7, 7));
		Scenes.OpenAfterBoot("Game");
		Assert.True(World.RunUntil(BoardPlays, 10f));
		for (int r = 5; r <= 7; r++)
			Assert.True(Grid[r, 7].mRune.transform.position == Grid[r, 7].transform.position);
	}

	[Fact]
	public void SpawnPercentagesThatRoundUpPastAHundredStillFillTheBoard()
	{
		World.NewPlayer();
		SmallLevel(25, (7, 7));
		// 50.5 % and 49.5 % of the first two runes take 51 and 50 of the hundred slots
		float[] lPercents = LevelDataMananger.GetLevelData("ToG1", 0, 0).mAllowedNormalRunePercentages;
		(lPercents[0], lPercents[1]) = (50.5f, 49.5f);
		Scenes.OpenAfterBoot("Game");
		Assert.True(World.RunUntil(BoardPlays, 10f));
		Assert.DoesNotContain("[exception]", World.Output.ToString());
	}

	[Fact]
	public void ThePowerButtonsFadeInFullyWhenTheMousePassesOverThemAsTheyAppear()
	{
		World.NewPlayer();
		Scenes.OpenAfterBoot("Game");
		Assert.True(World.RunUntil(() => World.InScene("Game"), 10f));
		// the mouse rests on the trident; as the board starts it moves over the shuffle and away
		HeadlessConsole.Execute("move 800 150");
		Assert.True(World.RunUntil(BoardPlays, 10f));
		HeadlessConsole.Execute("move 800 -150");
		HeadlessConsole.Execute("move 0 0");
		Headless.Advance(1f);
		Assert.Equal(1f, Headless.Find("SpritePowerTridentBase").GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(1f, Headless.Find("SpritePowerShuffleBase").GetComponent<SpriteRenderer>().color.a);
	}

	[Fact]
	public void ASwapThatLinesUpNothingIsUndoneAndCostsNoRune()
	{
		Play(25, (7, 7));
		Rune lLeft = Grid[7, 10].mRune, lRight = Grid[7, 11].mRune;
		Drag(7, 10, 7, 11);
		Assert.Same(lLeft, Grid[7, 10].mRune);
		Assert.Same(lRight, Grid[7, 11].mRune);
		Assert.True(lLeft.transform.position == Grid[7, 10].transform.position);
		Assert.Equal(0, Stats.mMoves);
		Assert.Empty(Stats.mRunesMatchedCount);
		Assert.Contains("LoseValue: text \"25\"", World.Show());
	}

	[Fact]
	public void ASwapThatLinesUpThreeRemovesThemScoresAndFlipsTheCoveredSquares()
	{
		Play(25, (5, 7), (5, 8), (5, 9), (7, 11));
		Assert.Contains("Count: text \"4\"", World.Show());
		Drag(6, 8, 5, 8);
		Assert.Equal(1, Stats.mMoves);
		Assert.True(Stats.mRunesMatchedCount[A] >= 3);
		Assert.True(Stats.mScore >= 300);
		Assert.Contains("LoseValue: text \"24\"", World.Show());
		Assert.Equal(SquareType.CLEARED, Grid[5, 7].mType);
		Assert.Equal(SquareType.CLEARED, Grid[5, 9].mType);
		Assert.Equal(SquareType.COVERED, Grid[7, 11].mType);
		Assert.Equal(3, Stats.mOneStarActionsDone);
		Assert.Contains("Count: text \"1\"", World.Show());
		Assert.True(World.RunUntil(() => World.TextOf("HUD/Score") == Stats.mScore.ToString(), 3f));
	}

	[Fact]
	public void RunningOutOfMovesLosesTheLevelAndGoesBackToTheTower()
	{
		Play(1, (7, 7));
		Drag(6, 8, 5, 8);
		Assert.True(World.RunUntil(() => Headless.Find("LoseDialog") != null, 8f));
		Assert.Contains("Text: text \"Ходы закончились!\"", World.Show());
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 10f));
		Assert.Equal(1, SaveGameManager.GetSaveData().mPlayerStats.mLevelStats[0].mLosses);
		Assert.Equal(0, SaveGameManager.GetSaveData().mCurLevel);
	}

	[Fact]
	public void FromTheStartTheFirstLevelIsWonAndTheTowerComesBackOneLevelUp()
	{
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mCurLevel = 0);
		PlrProfileManager.SavePlrProfiles();
		World.Restart();
		SmallLevel(25, (5, 7), (5, 8), (5, 9));
		HeadlessConsole.Execute("click PlayButton");
		Assert.True(World.RunUntil(() => World.Ready("TowerMenu/PlayButton"), 10f));
		HeadlessConsole.Execute("click TowerMenu/PlayButton");
		Lay(Pattern);
		Drag(6, 8, 5, 8);
		Assert.True(World.RunUntil(() => World.Ready("WinDialog/Window/ContinueButton"), 15f));
		Headless.Advance(1f);
		Assert.Contains("Title: text \"Уровень пройден!\"", World.Show());
		HeadlessConsole.Execute("click ContinueButton");
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 10f));
		Assert.Equal(1, SaveGameManager.GetSaveData().mCurLevel);
	}

	[Fact]
	public void QuittingALevelFromThePauseMenuKeepsTheLevel()
	{
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mCurLevel = 0);
		SmallLevel(25, (5, 7), (5, 11), (6, 7), (6, 11), (7, 7), (7, 11));
		World.PlayFromTower();
		Lay(Pattern);
		HeadlessConsole.Execute("click PauseButton");
		Assert.True(World.RunUntil(() => World.Ready("QuitButton"), 3f));
		HeadlessConsole.Execute("click QuitButton");
		Assert.True(World.RunUntil(() => World.InScene("Tower"), 10f));
		Headless.Advance(1f);
		Assert.Equal(0, GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel);
		Assert.Equal(0, SaveGameManager.GetSaveData().mCurLevel);
	}

	[Fact]
	public void AWinKeepsTheShortestPlayTimeAsTheBest()
	{
		Play(25, (7, 7));
		foreach (float lTime in new[] { 50f, 30f, 40f })
		{
			Stats.mPlayTimer = lTime;
			PlayStatsManagerIc.CopyStatsToSaveGameOnWin();
		}
		Assert.Equal(30f, Stats.mPlrSaveData.mPlayerStats.mLevelStats[0].mBestPlayTime);
	}

	[Fact]
	public void ALineOfFourMakesASpecialRuneFromTheShippedLevelData()
	{
		Play(25, (7, 7));
		// dragging (6,9) up onto (5,9) lines up A A A A on row 5
		Lay(new int[,] { { A, A, B, A, C }, { B, C, A, B, A }, { C, B, C, A, B } });
		Drag(6, 9, 5, 9);
		Assert.Equal(4, Stats.mSwipeMatchCount);
		Assert.Contains("sprite rune_3", World.Show());
	}

	[Fact]
	public void RowAndColumnRunesSweepOnPastTheWallOnTheirOtherSide()
	{
		Play(25, (5, 11), (7, 9), (7, 7));
		// (7,7) keeps the level going. Of the line A A A on row 5, (5,7) sweeps its row (a wall at once
		// on its left) and (5,9) its column (a wall at once above).
		Grid[5, 7].mRune.mRuneData.mFlags = (uint)Rune.FlagBits.Vertical;
		Grid[5, 9].mRune.mRuneData.mFlags = (uint)Rune.FlagBits.Horizontal;
		Drag(6, 8, 5, 8);
		Headless.Advance(2f);
		Assert.Equal(SquareType.CLEARED, Grid[5, 11].mType);
		Assert.Equal(SquareType.CLEARED, Grid[7, 9].mType);
	}

	[Fact]
	public void ASwapThatLinesUpBothSidesCostsOneMove()
	{
		Play(25, (7, 7));
		// dragging (6,9) up onto (5,9) lines up A A A on row 5 and B B B on row 6
		Lay(new int[,] { { A, A, B, C, B }, { B, B, A, C, A }, { C, C, B, A, C } });
		Drag(6, 9, 5, 9);
		Assert.True(Stats.mRunesMatchedCount[A] >= 3 && Stats.mRunesMatchedCount[B] >= 3);
		Assert.Equal(1, Stats.mMoves);
		Assert.Contains("LoseValue: text \"24\"", World.Show());
	}

	[Fact]
	public void TheEndFireworksCountTheMovesLeft()
	{
		Play(6, (5, 7), (5, 8), (5, 9));
		Drag(6, 8, 5, 8);
		Assert.True(World.RunUntil(() => World.TextOf("LoseLabel") == "ФЕЙЕРВЕРКИ", 5f));
		Assert.Equal("4", World.TextOf("LoseValue"));
	}

	[Fact]
	public void TheFirstLevelHelpShowsTheMakeAMatchPromptAndEndsWithTheFirstMatch()
	{
		World.NewPlayer();
		GameManagerIc.SetLoseCondition(GameLoseCondition.MOVES);
		Scenes.OpenAfterBoot("Game");
		Assert.True(World.RunUntil(() => World.TextOf("MakeMatchPanels/Title") == "Соберите ряд", 10f));
		// the player drags the rune under the hint arrow the way it points (down: toward row 0)
		Transform lArrow = Headless.Find("HintArrow").transform;
		(int lDy, int lDx) = lArrow.GetComponent<SpriteRenderer>().sprite.name switch
		{ "hint_left" => (0, -1), "hint_right" => (0, 1), "hint_down" => (-1, 0), _ => (1, 0) };
		Square lFrom = System.Linq.Enumerable.First(Object.FindObjectsOfType<Square>(), q => q.transform.position == lArrow.position);
		string[] lAt = lFrom.name.Split('_');
		Drag(int.Parse(lAt[1]), int.Parse(lAt[2]), int.Parse(lAt[1]) + lDy, int.Parse(lAt[2]) + lDx);
		Assert.True(World.RunUntil(() => SaveGameManager.GetSaveData().mStartHelpFinished, 20f));
		// a rune help, when a rune on the board needs one, comes first
		Assert.True(World.RunUntil(() => World.TextOf("WinningCondHelpPanel/Title") == "Очистите все плитки", 30f));
		Assert.DoesNotContain("Соберите ряд", World.Show());
	}
}
