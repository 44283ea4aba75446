/*
 * Builds the story scenes from code: the intro cutscene, the finale, the credits and the village.
 * Each scene starts with a camera and a canvas, most add a fader panel set to start black, and
 * each ends by handing the objects it built to one driving component through its fields. Shown
 * text is given as localization terms (CUT_, END_, CRED_, STORY_). The voice-over names match
 * entries of the Music clip list in BootScenes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The intro cutscene: CutsceneHandler plays CutsceneDataMain's group 0 line by line (the
	/// walker answers its actions), then begins the first level.
	/// </summary>
	static void BuildCutscene()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		GameObject lText = FadeText("CutsceneText", lCanvas).gameObject;
		SpriteRenderer lWalker = Add<SpriteRenderer>("Walker");
		// The walker starts fully transparent, off to the left at (-800, -350).
		lWalker.color = new Color(1f, 1f, 1f, 0f);
		lWalker.transform.localPosition = new Vector3(-800f, -350f, 0f);
		ManWalking lWalk = lWalker.gameObject.AddComponent<ManWalking>();
		lWalk.WalkingSprites = new Sprite[] { Art("walker_0"), Art("walker_1"), Art("walker_2") };
		// The path has three points, 400 apart in x and 20 higher in y each time: (-400, -330),
		// (0, -310), (400, -290).
		lWalk.WalkPath = new Vector3[] { new Vector3(-400f, -330f, 0f), new Vector3(0f, -310f, 0f), new Vector3(400f, -290f, 0f) };
		GameObject lFader = Panel("FadeToBlack", lCanvas);
		lFader.AddComponent<PanelFadeToBlack>().StartWithBlack = true;
		// There is one group with three lines; only the first line carries actions, and the third
		// has no voice-over.
		Add<CutsceneDataMain>("CutsceneData").Cutscenes = new CutsceneDataMain.CutsceneDataGroup[] {
			new CutsceneDataMain.CutsceneDataGroup { mCutsceneDatas = new CutsceneDataMain.CutsceneData[] {
				new CutsceneDataMain.CutsceneData { mTextID = "CUT_Intro_1", mVoiceover = "vo_intro_1",
					mActions = new CutsceneDataMain.Action[] { WalkerAction("before_fadein"), WalkerAction("before_startwalk") } },
				new CutsceneDataMain.CutsceneData { mTextID = "CUT_Intro_2", mVoiceover = "vo_intro_2" },
				new CutsceneDataMain.CutsceneData { mTextID = "CUT_Intro_3" } } } };
		CutsceneHandler lHandler = Add<CutsceneHandler>("CutsceneHandler");
		lHandler.mTextMesh = lText;
		lHandler.mWalker = lWalker.gameObject;
		lHandler.mFader = lFader;
		// The input handler sits on the same object as CutsceneHandler.
		lHandler.gameObject.AddComponent<CutsceneInputHandler>();
	}

	static CutsceneDataMain.Action WalkerAction(string pAction)
	{
		// Every action built here carries "walker" as its data, and only the action name differs.
		return new CutsceneDataMain.Action { mAction = pAction, mActionData = "walker" };
	}

	static FadeTmProText FadeText(string pName, GameObject pParent)
	{
		// The text component and its FadeTmProText share one object, and callers get back the
		// fader component.
		return Add<TextMeshProUGUI>(pName, pParent).gameObject.AddComponent<FadeTmProText>();
	}

	/// <summary>
	/// The finale: EndSceneHandler shows three headings, then two choice buttons (ChoiceTaken(i)),
	/// the outcome with its voice-over, and moves on to Credits.
	/// </summary>
	static void BuildEndScene()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		EndSceneHandler lEnd = Add<EndSceneHandler>("EndSceneHandler", lCanvas);
		lEnd.mGodGlow = Add<Image>("GodGlow", lCanvas);
		lEnd.mGodGlow.sprite = Art("god_glow");
		// The glow starts white at alpha 0, so it cannot be seen until its alpha is raised.
		lEnd.mGodGlow.color = new Color(1f, 1f, 1f, 0f);
		lEnd.mHeadingText = FadeText("HeadingText", lCanvas);
		GameObject lChoices = Panel("Choices", lCanvas, false);
		// The choices panel starts at alpha 0, and EndSceneHandler receives its CanvasGroup.
		lChoices.GetComponent<CanvasGroup>().alpha = 0f;
		lEnd.mChoiceButtons = lChoices.GetComponent<CanvasGroup>();
		lEnd.mChoicesText = new FadeTmProText[2];
		for (int i = 0; i < 2; i++)
		{
			// A C# for loop shares one i across all iterations, so without this copy both lambdas
			// would see the value left after the loop, 2. With the copy, ChoiceButton1 calls
			// ChoiceTaken(0) and ChoiceButton2 calls ChoiceTaken(1).
			int lIx = i;
			// Each choice text is a child of its button, and mChoicesText[i] belongs to button i +
			// 1.
			lEnd.mChoicesText[i] = FadeText("Text", Btn("ChoiceButton" + (i + 1), lChoices, null, () => lEnd.ChoiceTaken(lIx)).gameObject);
		}
		GameObject lDialog = Panel("FinalDialog", lCanvas, false);
		lDialog.GetComponent<CanvasGroup>().alpha = 0f;
		lEnd.mFinalDialogBox = lDialog.GetComponent<CanvasGroup>();
		lEnd.mOutcomeText = FadeText("OutcomeText", lDialog);
		lEnd.mAnywhereContinue = FadeText("ContinueText", lDialog);
		lEnd.mWinPsys = Add<ParticleSystem>("WinParticles", lCanvas);
		GameObject lFader = Panel("FadeToBlack", lCanvas);
		lEnd.mMainFader = lFader.AddComponent<PanelFadeToBlack>();
		lEnd.mMainFader.StartWithBlack = true;
		lEnd.mHeadingTextLoc = new string[] { "END_Heading_1", "END_Heading_2", "END_Heading_3" };
		lEnd.mChoicesTextLoc = new string[] { "END_Choice_1", "END_Choice_2" };
		lEnd.mOutcomeTextLoc = new string[] { "END_Outcome_1", "END_Outcome_2" };
		// The outcome text terms and the voice-over names are in the same order, so outcome i sits
		// beside vo_outcome_(i + 1).
		lEnd.mOutcomeStrs = new string[] { "vo_outcome_1", "vo_outcome_2" };
		lEnd.mAnywhereContTextLoc = "END_Continue";
	}

	/// <summary>
	/// The credits: Credits scrolls CreditsPanel (its height and Speed give the time) and returns
	/// to the main menu, or to the tower after the whole game.
	/// </summary>
	static void BuildCredits()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		CanvasScaler lScaler = lCanvas.AddComponent<CanvasScaler>();
		// The canvas is scaled against a 1920 by 1080 reference.
		lScaler.referenceResolution = new Vector2(1920f, 1080f);
		GameObject lRoll = Obj("CreditsPanel", lCanvas);
		lRoll.AddComponent<RectTransform>().sizeDelta = new Vector2(1200f, 1200f);
		foreach (string lTerm in new string[] { "CRED_Title", "CRED_Design", "CRED_Code", "CRED_Art", "CRED_Music", "CRED_Thanks" })
			Label(lTerm, lRoll, lTerm);
		GameObject lFader = Panel("FadeToBlack", lCanvas);
		lFader.AddComponent<PanelFadeToBlack>().StartWithBlack = true;
		Credits lCredits = Add<Credits>("Credits");
		lCredits.FadeToBlackPanel = lFader;
		lCredits.CreditsPanel = lRoll;
		lCredits.CanvasSclr = lScaler;
		lCredits.Speed = 100f;
	}

	/// <summary>
	/// The village (MapMenu's button 1): Cutscenes plays the story dialog of the level reached
	/// (DialogTextDisplay types it into the VillageStoryPanel), then opens the level info dialog. Its
	/// buildings (VillageButton) are TowerRepairManager's, which loads TowerRepairInfo.
	/// </summary>
	static void BuildVillage()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		Image lBack = Add<Image>("Village", lCanvas);
		lBack.sprite = Art("village");
		TowerRepairManager lRepair = Add<TowerRepairManager>("TowerRepairManager");
		// There are three buildings, Building1 to Building3, with the sprites building_1 to
		// building_3, each a child of the background image.
		lRepair.mVillageBuildings = new GameObject[3];
		for (int i = 0; i < lRepair.mVillageBuildings.Length; i++)
		{
			Image lBuilding = Add<Image>("Building" + (i + 1), lBack.gameObject);
			lBuilding.sprite = Art("building_" + (i + 1));
			lBuilding.gameObject.AddComponent<VillageButton>();
			lRepair.mVillageBuildings[i] = lBuilding.gameObject;
		}
		GameObject lPanel = Panel("StoryPanel", lCanvas, false);
		lPanel.AddComponent<VillageStoryPanel>();
		GameObject lDialog = Panel("Dialog", lPanel);
		GameObject lPortrait = Panel("Portrait", lDialog);
		GameObject lImage = Add<Image>("SpeakerImage", lPortrait).gameObject;
		GameObject lName = Label("SpeakerName", lDialog).gameObject;
		GameObject lLine = Label("SpeakerText", lDialog).gameObject;
		GameObject lHint = Label("ContinueHint", lDialog, "STORY_Continue").gameObject;
		GameObject lNarration = Label("NarrationText", lDialog).gameObject;
		GameObject lStory = Obj("Story", lCanvas);
		DialogTextDisplay lDisplay = lStory.AddComponent<DialogTextDisplay>();
		lDisplay.TransparentSprite = Art("transparent");
		// DialogTextDisplay and Cutscenes get parallel tables over the same objects. They differ
		// at index 4, which is null here and the continue hint for Cutscenes, and at index 6,
		// which is the portrait here and the story panel there.
		lDisplay.mUIObjects = new GameObject[] { lDialog, lImage, lName, lLine, null, lNarration, lPortrait };
		lDisplay.TextPosSmall = new Vector3(120f, 0f, 0f);
		Cutscenes lCutscenes = lStory.AddComponent<Cutscenes>();
		lCutscenes.mUIObjects = new GameObject[] { lDialog, lImage, lName, lLine, lHint, lNarration, lPanel };
		// The body of the level info panel is not needed here, so it is discarded.
		lCutscenes.LevelInfoDialog = LevelInfoObj("LevelInfoDialog", lCanvas, "Heading", out _);
		Sprite lElder = Art("portrait_elder");
		// There are two stories, started at levels 0 and 9. The last line of each carries
		// startgameonend, and only the first story's opening line shakes the screen.
		lCutscenes.mCutsceneData = new CutsceneDataAk[] {
			new CutsceneDataAk { mTriggerLevel = 0, mDialogs = new DlgDataAk[] {
				new DlgDataAk { mSpeechText = "STORY_1_1", mAction = "shakescreen" },
				new DlgDataAk { mSpeakerName = "STORY_Elder", mSpeakerImg = lElder, mSpeechText = "STORY_1_2" },
				new DlgDataAk { mSpeakerName = "STORY_Elder", mSpeakerImg = lElder, mSpeechText = "STORY_1_3", mAction = "startgameonend" } } },
			new CutsceneDataAk { mTriggerLevel = 9, mDialogs = new DlgDataAk[] {
				new DlgDataAk { mSpeechText = "STORY_2_1" },
				new DlgDataAk { mSpeakerName = "STORY_Elder", mSpeakerImg = lElder, mSpeechText = "STORY_2_2", mAction = "startgameonend" } } } };
		lStory.AddComponent<ScreenShakerUI>().mUIObjs = new GameObject[] { lBack.gameObject, lDialog };
	}
}
