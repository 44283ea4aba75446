using UnityEngine;

/// <summary>
/// The start, as Unity's player does it: the scenes in build order, the first one loaded, then
/// frames driven by the commands read from standard input. With a scene name, that scene opens
/// instead of the main menu once the boot scene's persistent objects are in place: only the scenes
/// that nothing in the game opens, so the game's own path (and its checks) leads to all others.
/// </summary>
public static class Program
{
	public static void Main(string[] pArgs)
	{
		if (pArgs.Length > 0 && pArgs[0] != "GameEditor" && pArgs[0] != "Map")
		{
			Headless.Out.WriteLine("SCENE is GameEditor or Map, not " + pArgs[0]);
			return;
		}
		Scenes.Register();
		Headless.LoadScene(0);
		if (pArgs.Length > 0)
			Scenes.OpenAfterBoot(pArgs[0]);
		HeadlessConsole.Run(System.Console.In);
	}
}
