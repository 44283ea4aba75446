/*
 * Checks the boot path from a fresh world: the first scene reaches the main menu with its music
 * playing. A profile saved in one world is read back by a second world built on the same data
 * folder, and an empty PlayerPrefs.json is treated as a first start, where a typed name leads to
 * the welcome text.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootFromTheFirstSceneReachesTheMainMenu()
	{
		World.New();
		Headless.LoadScene(0);
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 20f));
		Headless.Step(5);
		Assert.Equal(GameManagerIc.GameState.MainMenu, GameManagerIc.GetGameState());
		Assert.True(AudioManager.IsPlaying("menu"));
		Assert.Contains("[sound] menu (Music)", World.Output.ToString());
	}

	[Fact]
	public void ProfileIsSavedAndReadBackByAFreshManager()
	{
		string lData = World.New();
		World.BootAnn();
		PlrProfileManager.SavePlrProfiles();

		// The folder returned by the first World.New is handed to the second, so only what
		// SavePlrProfiles wrote there can make Ann the player again.
		World.New(lData);
		Headless.LoadScene("Logo");
		Headless.Step(2);
		Assert.Equal(new[] { "Ann" }, PlrProfileManager.GetPlayers());
		Assert.Equal("Ann", PlrProfileManager.GetCurrentProfile());
	}

	[Fact]
	public void AnEmptyProfileFileStartsAsAFirstStart()
	{
		string lData = World.New();
		File.WriteAllText(Path.Combine(lData, "PlayerPrefs.json"), "");
		Headless.LoadScene(0);
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 20f));
		Headless.Advance(1f);
		HeadlessConsole.Execute("type NameInput Ann");
		HeadlessConsole.Execute("click OkButton");
		Headless.Step(2);
		Assert.Equal("Добро пожаловать, Ann!", World.TextOf("WelcomeText"));
	}
}
