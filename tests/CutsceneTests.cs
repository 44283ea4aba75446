/*
 * Drives the cutscene, finale, credits and village story scenes through console commands,
 * World.Press and enqueued game events. Each test advances game time with RunUntil limits. Shown
 * text is compared with LocalizationManager translations, so the checks do not depend on a
 * language. Saved progress is read back from the JSON file in the data folder.
 */
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

public class CutsceneTests
{
	/// <summary>
	/// Returns the text of the first JSON file in the folder that contains mCutsceneIx. First
	/// throws if there is none, so a missing save fails the test there.
	/// </summary>
	static string SaveFile(string pData) =>
		File.ReadAllText(Directory.GetFiles(pData, "*.json").First(f => File.ReadAllText(f).Contains("mCutsceneIx")));

	// boots to the main menu and names the first player
	static string BootWithPlayer()
	{
		string lData = World.New();
		Headless.LoadScene(0);
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 20f));
		Headless.Advance(1f);
		HeadlessConsole.Execute("type NameInput Ann");
		HeadlessConsole.Execute("click OkButton");
		// The data folder is returned so that callers can read the save through SaveFile.
		return lData;
	}

	[Fact]
	public void NewSaveSeesTheIntroThenTheFirstLevelBegins()
	{
		string lData = BootWithPlayer();
		HeadlessConsole.Execute("click PlayButton");
		Headless.Advance(1f);
		// Both dialogs have a button named OkButton, so the Parent/Child path picks the one under
		// each dialog.
		HeadlessConsole.Execute("click DifficultySelect/OkButton");
		Headless.Advance(1f);
		HeadlessConsole.Execute("click EndModeSelect/OkButton");
		Assert.True(World.RunUntil(() => World.InScene("Cutscene"), 5f));
		// The intro is already marked as seen in the save by the time the Cutscene scene is
		// reached.
		Assert.Matches("\"mShowStartCutScene\":\\s*false", SaveFile(lData));

		Assert.True(World.RunUntil(() => World.TextOf("Canvas/CutsceneText") == LocalizationManager.GetTranslation("CUT_Intro_1"), 3f));
		Assert.Contains("[sound] vo_intro_1 (Music)", World.Output.ToString());
		Assert.True(World.RunUntil(() => GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay, 15f));
		// The intro ends on its third line, which still shows once game play starts.
		Assert.Equal(LocalizationManager.GetTranslation("CUT_Intro_3"), World.TextOf("Canvas/CutsceneText"));
	}

	[Fact]
	public void EscapeOrClickCutsTheLineShort()
	{
		World.New();
		Headless.LoadScene(0);
		Scenes.OpenAfterBoot("Cutscene");
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/CutsceneText") == LocalizationManager.GetTranslation("CUT_Intro_1"), 10f));
		HeadlessConsole.Execute("key Escape");
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/CutsceneText") == LocalizationManager.GetTranslation("CUT_Intro_2"), 0.5f));
		World.Press(Vector3.zero);
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/CutsceneText") == LocalizationManager.GetTranslation("CUT_Intro_3"), 0.5f));
	}

	[Fact]
	public void FinaleChoiceShowsItsOutcomeAndRollsTheCredits()
	{
		World.New();
		Headless.LoadScene(0);
		Scenes.OpenAfterBoot("EndScene");
		Assert.True(World.RunUntil(() => Headless.Find("Canvas/Choices/ChoiceButton2") != null, 25f));
		// The heading shown is the third one, while the buttons use their own numbering.
		Assert.Equal(LocalizationManager.GetTranslation("END_Heading_3"), World.TextOf("Canvas/HeadingText"));
		Assert.Equal(LocalizationManager.GetTranslation("END_Choice_2"), World.TextOf("Canvas/Choices/ChoiceButton2/Text"));

		HeadlessConsole.Execute("click ChoiceButton2");
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/FinalDialog/ContinueText") == LocalizationManager.GetTranslation("END_Continue"), 2f));
		Assert.Equal(LocalizationManager.GetTranslation("END_Outcome_2"), World.TextOf("Canvas/FinalDialog/OutcomeText"));
		Assert.Contains("[sound] vo_outcome_2 (Music)", World.Output.ToString());

		// Escape on the final dialog goes on to the credits.
		HeadlessConsole.Execute("key Escape");
		Assert.True(World.RunUntil(() => World.InScene("Credits"), 3f));
	}

	[Fact]
	public void CreditsReturnToTheMainMenuOrAfterTheWholeGameToTheTower()
	{
		World.New();
		Headless.LoadScene(0);
		Scenes.OpenAfterBoot("Credits");
		Assert.True(World.RunUntil(() => World.InScene("Credits"), 1f));
		float lStart = Time.time;
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 15f));
		// Left alone, the credits take at least 12 seconds of game time before they return to the
		// menu.
		Assert.True(Time.time - lStart >= 12f);
		Assert.Contains("[sound] credits (Music)", World.Output.ToString());

		HeadlessConsole.Execute("click CreditsButton");
		Assert.True(World.RunUntil(() => World.InScene("Credits"), 2f));
		HeadlessConsole.Execute("key Escape");
		Assert.True(World.RunUntil(() => World.InScene("MainMenu"), 1.5f));

		// With mWholeTowerScroll set, leaving the credits leads to the Tower. That is seen through
		// the "[scene] Tower" line in the output.
		GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mWholeTowerScroll = true;
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Credits");
		Assert.True(World.RunUntil(() => World.InScene("Credits"), 1f));
		HeadlessConsole.Execute("key Escape");
		Assert.True(World.RunUntil(() => World.Output.ToString().Contains("[scene] Tower"), 1.5f));
	}

	[Fact]
	public void VillageStoryIsTypedSavedAndEndsInTheLevelInfo()
	{
		string lData = BootWithPlayer();
		// The events are queued in order: load save slot 0, then switch to Village.
		GameEventManagerIc.EnqueueEvent("LoadGame", 0);
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Village");
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/StoryPanel/Dialog/NarrationText") == LocalizationManager.GetTranslation("STORY_1_1"), 4f));
		Assert.Contains("[sound] sfx_village_earthquake (Sfx)", World.Output.ToString());
		// Starting the first story stores index 1 in the save.
		Assert.Matches("\"mCutsceneIx\":\\s*1", SaveFile(lData));

		// The line holds a PLAYERNAME placeholder, which is filled with the typed name.
		string lLine2 = LocalizationManager.GetTranslation("STORY_1_2").Replace("<PLAYERNAME>", "Ann");
		World.Press(Vector3.zero);
		Headless.Advance(0.3f);
		Assert.Equal(LocalizationManager.GetTranslation("STORY_Elder"), World.TextOf("Canvas/StoryPanel/Dialog/SpeakerName"));
		Assert.Equal(new Vector2(120f, 0f), Headless.Find("Canvas/StoryPanel/Dialog/SpeakerText").GetComponent<RectTransform>().anchoredPosition);
		// StartsWith takes the shown text as the expected start, so the partly typed text must be
		// a prefix of the full line. The next assert makes sure it is not the whole line yet.
		Assert.StartsWith(World.TextOf("Canvas/StoryPanel/Dialog/SpeakerText"), lLine2);
		Assert.NotEqual(lLine2, World.TextOf("Canvas/StoryPanel/Dialog/SpeakerText"));
		World.Press(Vector3.zero);
		// A press during typing shows the whole line at once.
		Assert.Equal(lLine2, World.TextOf("Canvas/StoryPanel/Dialog/SpeakerText"));

		World.Press(Vector3.zero);
		Headless.Advance(3f);
		World.Press(Vector3.zero);
		// Two more presses, three seconds apart, close the story panel and open the level info for
		// level 1.
		Assert.True(World.RunUntil(() => Headless.Find("Canvas/StoryPanel") == null, 1f));
		Assert.Equal(string.Format(LocalizationManager.GetTranslation("LvlDlg_Heading"), 1), World.TextOf("Canvas/LevelInfoDialog/Dialog/Heading"));
	}

	[Fact]
	public void StoryPlaysOnceAtItsTriggerLevelOrWhenTheGameIsDone()
	{
		string lData = BootWithPlayer();
		GameEventManagerIc.EnqueueEvent("LoadGame", 0);
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Village");
		Assert.True(World.RunUntil(() => Headless.Find("Canvas/StoryPanel") != null, 3f));

		// A second visit to Village shows no story, because the first one has already played.
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Village");
		Headless.Advance(2f);
		Assert.Null(Headless.Find("Canvas/StoryPanel"));

		GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mShowGameEndingCutscene = true;
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Village");
		Assert.True(World.RunUntil(() => World.TextOf("Canvas/StoryPanel/Dialog/NarrationText") == LocalizationManager.GetTranslation("STORY_2_1"), 4f));
		Assert.Matches("\"mCutsceneIx\":\\s*2", SaveFile(lData));
		// The ending story stores index 2 and clears the flag, so it plays only once.
		Assert.False(GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mShowGameEndingCutscene);
	}
}
