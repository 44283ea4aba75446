using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game world on a fresh data folder, with the game's scenes registered.</summary>
static class World
{
	public static StringWriter Output;

	public static string New(string pDataDir = null)
	{
		pDataDir ??= Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(pDataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", pDataDir);
		Headless.Out = Output = new StringWriter();
		Headless.Reset();
		Scenes.Register();
		return pDataDir;
	}

	public delegate void SaveEdit(ref PlayerSaveDataIc pSave);

	/// <summary>A booted game with player Ann, whose save (intro seen, ending mode chosen) pEdit changes.</summary>
	public static void NewPlayer(SaveEdit pEdit = null)
	{
		New();
		BootAnn();
		RunUntil(() => GameManagerIc.GetGameState() >= GameManagerIc.GameState.Logo, 5f);
		GameManagerIc.LoadSaveGame();
		PlayerSaveDataIc lSave = SaveGameManager.GetSaveData();
		lSave.mShowStartCutScene = false;
		lSave.mPlayerHasChosenLossCond = true;
		pEdit?.Invoke(ref lSave);
		SaveGameManager.SetSaveData(lSave);
		SaveGameManager.Save();
	}

	/// <summary>Starts the boot (the persistent managers) and makes Ann the current player.</summary>
	public static void BootAnn()
	{
		Headless.LoadScene("Logo");
		Headless.Step(2);
		PlrProfileManager.AddPlrProfile("Ann");
		PlrProfileManager.SetCurrentProfile("Ann");
	}

	/// <summary>Starts the game again on the same data folder, up to the menu taking clicks.</summary>
	public static void Restart()
	{
		New(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
		Headless.LoadScene(0);
		Assert.True(RunUntil(() => Ready("MainMenu/PlayButton"), 20f));
	}

	/// <summary>Opens the tower and presses its Play button once it takes clicks.</summary>
	public static void PlayFromTower()
	{
		Scenes.OpenAfterBoot("Tower");
		RunUntil(() => Ready("TowerMenu/PlayButton"), 20f);
		HeadlessConsole.Execute("click TowerMenu/PlayButton");
	}

	public static bool InScene(string pName) => SceneManager.GetActiveScene().name == pName;

	/// <summary>Whether the button is there and takes clicks.</summary>
	public static bool Ready(string pButton) => Headless.Find(pButton)?.GetComponent<Button>().interactable == true;

	/// <summary>The text an object shows (a Text or a TextMeshPro text); null when it is not there.</summary>
	public static string TextOf(string pPath) => Headless.Find(pPath)?.GetComponent<Graphic>() switch
	{
		Text lText => lText.text,
		TMP_Text lTmp => lTmp.text,
		_ => null
	};

	/// <summary>The screen as the show command prints it.</summary>
	public static string Show()
	{
		Output.GetStringBuilder().Clear();
		HeadlessConsole.Execute("show");
		return Output.ToString();
	}

	/// <summary>Runs the console commands one after the other, as the player types them.</summary>
	public static void Do(params string[] pCommands)
	{
		foreach (string lCommand in pCommands)
			HeadlessConsole.Execute(lCommand);
	}

	/// <summary>The player presses the mouse at pAt and lets go there or, dragged, at pTo.</summary>
	public static void Press(Vector3 pAt, Vector3? pTo = null)
	{
		HeadlessConsole.Execute(FormattableString.Invariant($"down {pAt.x} {pAt.y}"));
		if (pTo is Vector3 lTo)
			HeadlessConsole.Execute(FormattableString.Invariant($"move {lTo.x} {lTo.y}"));
		Vector3 lUp = pTo ?? pAt;
		HeadlessConsole.Execute(FormattableString.Invariant($"up {lUp.x} {lUp.y}"));
	}

	/// <summary>Runs frames until the condition holds, at most pSeconds of game time.</summary>
	public static bool RunUntil(Func<bool> pDone, float pSeconds)
	{
		float lEnd = Time.unscaledTime + pSeconds;
		while (Time.unscaledTime < lEnd && !pDone())
			Headless.Step();
		return pDone();
	}
}
