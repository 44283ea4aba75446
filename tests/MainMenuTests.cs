/*
 * Drives the main menu, profile and tower dialogs through World.Do and checks what World.Show
 * prints, along with the profile and settings managers. Several tests save profiles and call
 * World.Restart, so the checked state must survive a new boot. Others send two clicks in one step,
 * while a dialog is still fading, to check that a fading panel neither answers twice nor closes a
 * panel opened again.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
	[Fact]
	public void OptionsChosenInThePanelAreSavedAndShownAgainAfterARestart()
	{
		World.NewPlayer();
		// The profiles are written before the restart, so the booted game finds the new player
		// instead of asking for a name.
		PlrProfileManager.SavePlrProfiles();
		World.Restart();
		World.Do("click OptionsButton", "wait 1", "click ExpertToggle", "click TimeToggle", "click HighToggle", "type MusicSlider 0.3", "click OptionsPanel/Dialog/DoneButton");

		// After a second restart the panel must show each choice again. The settings data then
		// holds 1 for difficulty, ending mode and graphics quality.
		World.Restart();
		World.Do("click OptionsButton", "wait 1");
		string lScreen = World.Show();
		foreach (string lShown in new[] { "ExpertToggle: [toggle on]", "TimeToggle: [toggle on]", "HighToggle: [toggle on]", "MusicSlider: [slider 0.3]" })
			Assert.Contains(lShown, lScreen);
		World.Do("click OptionsPanel/Dialog/DoneButton");
		PlrGameSettingsManager.PlayerGameSettingsData lSettings = PlrGameSettingsManager.GetPlrSettingsData();
		Assert.Equal((1, 1, 1), (lSettings.mDifficultyLevel, lSettings.mEndingMode, lSettings.mGraphicsQuality));
	}

	[Fact]
	public void ProfilesAreNamedAddedChosenAndRemovedButNeverTheLast()
	{
		World.New();
		Headless.LoadScene(0);
		// With no profile saved, the boot stops at an OK-only dialog, and the name typed after it
		// becomes the current profile.
		Assert.True(World.RunUntil(() => World.Ready("OkOnly/OkButton"), 20f));
		World.Do("click OkButton", "type NameInput Alice", "click OkButton", "wait 1");
		Assert.Equal("Alice", PlrProfileManager.GetCurrentProfile());

		// A profile added from the profile panel becomes the current one.
		World.Do("click ProfileButton", "wait 1", "click AddButton", "wait 1", "type NameInput Bob", "click OkCancel/OkButton", "wait 1");
		Assert.Equal(new[] { "Alice", "Bob" }, PlrProfileManager.GetPlayers());
		Assert.Equal("Bob", PlrProfileManager.GetCurrentProfile());
		World.Do("click PlayerName(Clone)#1", "click RemoveButton", "wait 1");
		// RemoveButton only asks for confirmation, so the count stays at two until YesButton is
		// clicked.
		Assert.Equal(2, PlrProfileManager.GetPlayers().Length);
		World.Do("click YesButton", "wait 1");
		Assert.Equal(new[] { "Bob" }, PlrProfileManager.GetPlayers());
		Assert.Equal("Добро пожаловать, Bob!", World.TextOf("WelcomeText"));

		// Removing the one remaining profile is refused, and an info dialog names that player.
		World.Do("click DialogInfo(Clone)/Dialog/OkButton", "wait 1", "click RemoveButton", "wait 1", "click YesButton", "wait 1");
		Assert.Equal(new[] { "Bob" }, PlrProfileManager.GetPlayers());
		Assert.Equal("Bob — единственный игрок, его нельзя удалить.", World.TextOf("DialogInfo(Clone)/Dialog/Instruction"));
	}

	[Fact]
	public void APressWhileTheConfirmationFadesOutIsNoSecondAnswer()
	{
		World.NewPlayer();
		PlrProfileManager.AddPlrProfile("Bob");
		PlrProfileManager.AddPlrProfile("Cy");
		PlrProfileManager.SavePlrProfiles();
		World.Restart();
		// Yes and No are clicked in the same step. Yes removes one of the three profiles and No,
		// pressed during the fade, changes nothing, leaving two.
		World.Do("click ProfileButton", "wait 1", "click RemoveButton", "wait 1", "click YesButton", "click NoButton", "wait 1");
		Assert.Equal(2, PlrProfileManager.GetPlayers().Length);
		World.Do("click DialogInfo(Clone)/Dialog/OkButton", "wait 1", "click RemoveButton", "wait 1", "click YesButton", "wait 1");
		Assert.Single(PlrProfileManager.GetPlayers());
	}

	[Fact]
	public void APanelOpenedAgainWhileItFadesOutStaysOpen()
	{
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mCurLevel = 0);
		Scenes.OpenAfterBoot("Tower");
		Assert.True(World.RunUntil(() => World.Ready("TowerMenu/PlayButton"), 20f));
		// Close and reopen happen in one step, so LevelsButton is clicked while the dialog is
		// still fading out.
		World.Do("click LevelsButton", "wait 1", "click CloseButton", "click LevelsButton", "wait 1");
		Assert.NotNull(Headless.Find("LevelChooseDialog"));

		World.Do("click CloseButton", "wait 1", "click TowerMenu/PlayButton");
		Assert.True(World.RunUntil(() => World.Ready("PauseButton"), 20f));
		// Resume and Pause again in one step, and after 1.5 the pause menu must still be up.
		World.Do("click PauseButton", "wait 1.5", "click ResumeButton", "click PauseButton", "wait 1.5");
		Assert.True(World.Ready("ResumeButton"));
	}

	[Fact]
	public void WithNoLogoNamedTheBootStillReachesTheMenu()
	{
		World.New();
		UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (pOld, pNew) =>
			Object.FindObjectOfType<LogoManager>()?.mLogoImageName.Clear();
		Headless.LoadScene(0);
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 20f));
	}

	[Fact]
	public void TheGalleryShowsTheTrophiesOfTheCurrentPlayer()
	{
		// The first and fourth trophies are earned, the other two are not.
		World.NewPlayer((ref PlayerSaveDataIc s) => s.mPlayerStats.mTrophies = new List<bool> { true, false, false, true });
		PlrProfileManager.AddPlrProfile("Bob");
		PlrProfileManager.SavePlrProfiles();
		World.Restart();
		World.Do("click AchievementsButton", "wait 1");
		string lScreen = World.Show();
		Assert.Contains("TheJourneyBegins: image ach_TheJourneyBegins | [button]", lScreen);
		Assert.Contains("BlastFinger: [button, disabled]", lScreen);
		Assert.Contains("SevenInOne: image ach_SevenInOne | [button]", lScreen);

		// PlayerName(Clone)#2 picks the second profile, which has no trophies, so the first
		// achievement turns disabled.
		World.Do("click AchievementsPanel/Dialog/BackButton", "wait 1", "click ProfileButton", "wait 1", "click PlayerName(Clone)#2", "click ProfilePanel/Dialog/DoneButton", "wait 1", "click AchievementsButton", "wait 1");
		Assert.Contains("TheJourneyBegins: [button, disabled]", World.Show());
	}
}
