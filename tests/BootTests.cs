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

		World.New(lData);
		Headless.LoadScene("Logo");
		Headless.Step(2);
		Assert.Equal(new[] { "Ann" }, PlrProfileManager.GetPlayers());
		Assert.Equal("Ann", PlrProfileManager.GetCurrentProfile());
	}
}
