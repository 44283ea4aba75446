using System;
using System.IO;
using UnityEngine;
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
		Headless.LoadScene("Logo");
		Headless.Step(2);
		PlrProfileManager.AddPlrProfile("Ann");
		PlrProfileManager.SetCurrentProfile("Ann");
		RunUntil(() => GameManagerIc.GetGameState() >= GameManagerIc.GameState.Logo, 5f);
		GameManagerIc.LoadSaveGame();
		PlayerSaveDataIc lSave = SaveGameManager.GetSaveData();
		lSave.mShowStartCutScene = false;
		lSave.mPlayerHasChosenLossCond = true;
		pEdit?.Invoke(ref lSave);
		SaveGameManager.SetSaveData(lSave);
		SaveGameManager.Save();
	}

	/// <summary>Opens the tower and presses its Play button once it takes clicks.</summary>
	public static void PlayFromTower()
	{
		Scenes.OpenAfterBoot("Tower");
		RunUntil(() => Headless.Find("TowerMenu/PlayButton")?.GetComponent<UnityEngine.UI.Button>().interactable == true, 20f);
		HeadlessConsole.Execute("click TowerMenu/PlayButton");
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
