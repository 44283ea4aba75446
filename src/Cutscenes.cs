/*
 * Runs a click-through dialog sequence picked by the saved cutscene index. Start plays it when the
 * current level matches that entry's trigger level or the ending flag is set. Each mouse release
 * in Update either completes the line DialogTextDisplay is typing or shows the next entry. Each
 * entry's action string can shake the screen or mark the scene to end with the level info dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cutscenes :
	MonoBehaviour
{
	public Sprite TransparentSprite;
	public GameObject[] mUIObjects;
	public CutsceneDataAk[] mCutsceneData;
	public GameObject LevelInfoDialog;

	private int mCurrentLevel;
	private int mDialogIndex;
	private object[] mUIObjComponents;
	private string mAction;
	private bool mSceneEnd;
	private bool mCutsceneRunning;

	void Start()
	{
		if( mUIObjects != null ){
			mUIObjComponents = new object[mUIObjects.Length];

			int lI = 0;
			foreach( GameObject lUIObject in mUIObjects ){
				if( lUIObject.GetComponent<Text>() != null ){
					mUIObjComponents[lI] = lUIObject.GetComponent<Text>();
				}else if( lUIObject.GetComponent<Image>() != null ){
					mUIObjComponents[lI] = lUIObject.GetComponent<Image>();
				}
				lI++;
			}
		}

		PlayStatsIc lPlayerStats = GameManagerIc.GetPlayStats();
		int lCurrentLevel = GameManagerIc.GetCurrentLevel();
		// Once the saved index is past the last cutscene, no cutscene plays.
		if( lPlayerStats.mPlrSaveData.mCutsceneIx < mCutsceneData.Length ){
			CutsceneDataAk lCutsceneData = mCutsceneData[lPlayerStats.mPlrSaveData.mCutsceneIx];
			if( lCurrentLevel == lCutsceneData.mTriggerLevel || lPlayerStats.mPlrSaveData.mPlayerStats.mShowGameEndingCutscene == true ){
				mUIObjects[6].SetActive(true); // dialog panel
				VillageStoryPanel.FadeDialog(true, 0.3f, 0.1f);
				InitiateCutScene(lPlayerStats.mPlrSaveData.mCutsceneIx);
				// The saved index moves past this cutscene and is saved before any entry is
				// clicked through.
				lPlayerStats.mPlrSaveData.mCutsceneIx++;
				lPlayerStats.mPlrSaveData.mPlayerStats.mShowGameEndingCutscene = false;
				SaveGameManager.SetSaveData(lPlayerStats.mPlrSaveData);
				SaveGameManager.Save();
			}
		}
	}

	void Update()
	{
		// A release while text is still typing only completes that line; a later release advances.
		if( mCutsceneRunning && Input.GetMouseButtonUp(0) ){
			if( DialogTextDisplay.GetDialogueEnd() == true ){
				if( mSceneEnd == true ){
					EndCutScene();
				}else{
					RunCutScene(mDialogIndex);
				}
			}else{
				DialogTextDisplay.SetDialogueEnd(true);
			}
		}
	}

	public void InitiateCutScene(int pCurrentLevel)
	{
		mCurrentLevel = pCurrentLevel;

		RunCutScene(0);
		mCutsceneRunning = true;
		AudioManager.PlayMusic("conversation",false);
		AudioManager.Fade("conversation",0.5f,false,0.0f);
	}

	public void RunCutScene(int pDialogueIndex)
	{
		// Entry 0 has no previous line to fade out.
		if( pDialogueIndex > 0 ){
			DialogTextDisplay.FadeText(false, 0.1f, 0.0f);
		}

		if( mCurrentLevel < mCutsceneData.Length && pDialogueIndex < mCutsceneData[mCurrentLevel].mDialogs.Length ){
			AudioManager.PlaySfx("ui_dialog_advance");
			DlgDataAk lData = mCutsceneData[mCurrentLevel].mDialogs[pDialogueIndex];
			DialogTextDisplay.DisplayText(lData, 0.4f, 0.12f);
			// mAction keeps the action of the last shown entry, which EndCutScene checks.
			mAction = lData.mAction;
			ExecuteAction();
			mDialogIndex++;
		}else{
			EndCutScene();
		}
	}

	private void ExecuteAction()
	{
		if( mAction == "startgameonend" ){
			mSceneEnd = true;
		}else if( mAction == "shakescreen" ){
			AudioManager.PlaySfx("sfx_village_earthquake");
			GetComponent<ScreenShakerUI>().StartShake();
		}
	}

	private void EndCutScene()
	{
		// Only a cutscene whose last shown action was "startgameonend" hands over to the level
		// info dialog; any other one just stops and fades the music.
		if( mAction == "startgameonend" ){
			VillageStoryPanel.FadeDialog(false, 0.2f, 0.0f);
			LevelInfoDialog.SetActive(true);
		}

		mCutsceneRunning = false;
		AudioManager.Fade("conversation",2f,true,0.0f);
	}

	public bool CutsceneRunning()
	{
		return mCutsceneRunning;
	}
}
