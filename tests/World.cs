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

	/// <summary>Runs frames until the condition holds, at most pSeconds of game time.</summary>
	public static bool RunUntil(Func<bool> pDone, float pSeconds)
	{
		float lEnd = Time.unscaledTime + pSeconds;
		while (Time.unscaledTime < lEnd && !pDone())
			Headless.Step();
		return pDone();
	}
}
