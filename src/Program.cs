using UnityEngine;

/// <summary>
/// The start, as Unity's player does it: the scenes in build order, the first one loaded, then
/// frames driven by the commands read from standard input. With a scene name, that scene opens
/// instead of the main menu once the boot scene's persistent objects are in place.
/// </summary>
public static class Program
{
	public static void Main(string[] pArgs)
	{
		Scenes.Register();
		Headless.LoadScene(0);
		if (pArgs.Length > 0)
			Scenes.OpenAfterBoot(pArgs[0]);
		HeadlessConsole.Run(System.Console.In);
	}
}
