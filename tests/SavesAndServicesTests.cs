/*
 * Runs the game headless to check two things: events queued behind a throwing handler still reach
 * their handlers, and a save missing most fields still records the ending choice made through the
 * menus.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SavesAndServicesTests
{
	[Fact]
	public void AHandlerThatThrowsHoldsBackNoOtherEvent()
	{
		World.New();
		World.BootAnn();
		int lCount = 0;
		GameEventManagerIc.AddHandler("Throws", e => throw new System.InvalidOperationException("test"));
		GameEventManagerIc.AddHandler("Counts", e => lCount++);
		GameEventManagerIc.EnqueueEvent("Throws");
		GameEventManagerIc.EnqueueEvent("Counts");
		Headless.Step(1);
		GameEventManagerIc.EnqueueEvent("Counts");
		Headless.Step(2);
		// Two, because "Counts" must fire in both steps even though "Throws" fails first.
		Assert.Equal(2, lCount);
	}

	[Fact]
	public void AnOlderSaveWithoutSomeListsKeepsTheLossConditionChoice()
	{
		World.New();
		World.BootAnn();
		PlrProfileManager.SavePlrProfiles();
		// Overwrites Ann's save with just a name and a level, leaving the other fields absent.
		File.WriteAllText(PlrProfileManager.GetPlrProfile("Ann").mSaveFileName, "{\"mPlayerName\": \"Ann\", \"mCurLevel\": 0}");
		World.Restart();
		HeadlessConsole.Execute("click PlayButton");
		Headless.Advance(1f);
		HeadlessConsole.Execute("click DifficultySelect/OkButton");
		Headless.Advance(1f);
		HeadlessConsole.Execute("click EndModeSelect/OkButton");
		Headless.Step(2);
		Assert.True(SaveGameManager.GetSaveData().mPlayerHasChosenLossCond);
	}
}
