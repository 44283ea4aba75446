using UnityEngine;

/// <summary>
/// Shows a mini game's help balloon the first time that game is played on a save, unless help is
/// skipped. TutorialScript passes the game name ("Memory", "Jigsaw", "Slider") from
/// ShowMiniGameHelpIfRequired; the balloon shows the terms TUT_[name] and TUT_[name]Info. It
/// closes after mShowTime seconds, on a click after the first second, or when help gets skipped.
/// </summary>
public class MiniGameHelp : MonoBehaviour
{
	public TutorialInGamePanel mHelpPanel;
	public float mShowTime = 6f;

	private bool mShowing;
	private float mTimer;

	public void ShowHelp(string pGameName)
	{
		// The save data is a struct, so the flags are set on the play stats' own copy.
		PlayStatsIc lStats = GameManagerIc.GetPlayStats();
		if (lStats.mPlrSaveData.mHelpIsSkipped) return;

		if (pGameName == "Memory")
		{
			if (lStats.mPlrSaveData.mMemoryHelpCheck) return;
			lStats.mPlrSaveData.mMemoryHelpCheck = true;
		}
		else if (pGameName == "Jigsaw")
		{
			if (lStats.mPlrSaveData.mJigsawHelpCheck) return;
			lStats.mPlrSaveData.mJigsawHelpCheck = true;
		}
		else if (pGameName == "Slider")
		{
			if (lStats.mPlrSaveData.mSliderHelpCheck) return;
			lStats.mPlrSaveData.mSliderHelpCheck = true;
		}
		SaveGameManager.SetSaveData(lStats.mPlrSaveData);
		SaveGameManager.Save();

		mHelpPanel.Setup("TUT_" + pGameName, "TUT_" + pGameName + "Info");
		mHelpPanel.Fade(true, 0.3f, 0f);
		mShowing = true;
		mTimer = mShowTime;
	}

	private void Update()
	{
		if (!mShowing) return;
		mTimer -= Time.deltaTime;
		bool lClicked = mTimer < mShowTime - 1f && Input.GetMouseButtonDown(0);
		if (mTimer <= 0f || lClicked || GameManagerIc.GetPlayStats().mPlrSaveData.mHelpIsSkipped)
		{
			mShowing = false;
			mHelpPanel.Fade(false, 0.1f, 0f);
		}
	}
}
