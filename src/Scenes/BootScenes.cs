/*
 * Builds the splash and boot scenes from code, and fills the boot scene's managers with data set
 * in code rather than in the scene. BuildLogo adds the managers one after another, runs
 * AddAchievements and AddAudio along the way, and builds the logo canvas last. The achievement
 * tables come from the AchievementIDs enum, so each member yields its id, its text keys and its
 * icon name. The audio groups take their clips from the two name tables, in table order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The order of this array is the order of the Music group's clip slots. A name with no
	/// resource leaves null in its slot, since Resources.Load returns null when nothing is found.
	/// </summary>
	static readonly string[] MusicClips = { "GodRoom", "Loading", "VictoryMusic", "conversation", "credits", "cutscene", "hog", "jigsaw", "map", "menu", "village", "vo_intro_1", "vo_intro_2", "vo_outcome_1", "vo_outcome_2" };
	/// <summary>
	/// The Sfx group follows the same rule: one slot per name, in this order.
	/// </summary>
	static readonly string[] SfxClips = { "sfx_LevelComplete", "sfx_ObjectPickup", "sfx_achievement_appears", "sfx_activate_trident", "sfx_board_slidein", "sfx_board_slideout", "sfx_cannot_do", "sfx_combine_anystone", "sfx_dialog_appears_whoosh", "sfx_dialog_disappears_whoosh", "sfx_door_opens", "sfx_fill_bar", "sfx_footsteps_ground", "sfx_game_over", "sfx_help_balloon_popup", "sfx_jigsaw_click", "sfx_jigsaw_drop", "sfx_jigsaw_grab", "sfx_jigsaw_placesuccess", "sfx_level_start", "sfx_level_stats_fadein", "sfx_level_stats_fadeout", "sfx_magic_01", "sfx_magic_dust", "sfx_magical_hit", "sfx_menu_bar_slides_in", "sfx_score_scroll", "sfx_slider_move_failed", "sfx_star_appears", "sfx_village_earthquake", "sfx_whoosh_small", "ui_button_click_big", "ui_button_click_small", "ui_check_box_click", "ui_dialog_advance", "ui_sfx_vol_test", "voice_game_over", "voice_level_complete" };

	/// <summary>The splash scene: fades its image in and out, then loads the next scene, Logo.</summary>
	static void BuildSplash()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		Image lImage = Add<Image>("SplashImage", lCanvas);
		lImage.sprite = Art("splash");
		// Splash is added after the image so that its splashTexture can point at it.
		Add<Splash>("Splash").splashTexture = lImage;
	}

	/// <summary>
	/// The boot scene: the persistent managers, then the logos; LogoManager moves on to the main
	/// menu.
	/// </summary>
	static void BuildLogo()
	{
		Add<Camera>("Main Camera");
		Add<GameEventManagerIc>("GameEventManager");
		Add<GameManagerIc>("GameManager");
		Add<GameSceneLoader>("GameSceneLoader").HOGSceneNames = new string[] { "HiddenObject1", "HiddenObject2" };
		Add<LevelDataMananger>("LevelDataManager");
		Add<ResourceManagerIc>("ResourceManager");
		Add<SaveGameManager>("SaveGameManager");
		Add<PlrProfileManager>("PlrProfileManager");
		Add<PlrGameSettingsManager>("PlrGameSettingsManager");
		AddAchievements();
		AddAudio();
		MouseCursorManager lCursors = Add<MouseCursorManager>("MouseCursorManager");
		// There is one texture per MouseCursorId value from 0 to 4, named "cursor_" plus the enum
		// name. A value with no name in the enum would give its digits instead.
		lCursors.MouseTextures = new Texture2D[5];
		// All five hotspots stay at their default of (0, 0).
		lCursors.Hotspots = new Vector2[5];
		for (int i = 0; i < 5; i++)
			lCursors.MouseTextures[i] = Resources.Load<Texture2D>("cursor_" + (MouseCursorManager.MouseCursorId)i);
		PlaySfxMusicHelper lSfxMusic = Add<PlaySfxMusicHelper>("PlaySfxMusicHelper");
		// Both PlayInfo tables start empty rather than null.
		lSfxMusic.mSfxVec = new PlaySfxMusicHelper.PlayInfo[0];
		lSfxMusic.mMusicVec = new PlaySfxMusicHelper.PlayInfo[0];
		Add<LocalizationSettings>("LocalizationSettings");
		Add<SteamworksHelper>("SteamworksHelper");
		IAPHelper lIAP = Add<IAPHelper>("IAPHelper");
		// There is a single non-consumable purchase id and no consumable ones.
		lIAP.mNonConsumableIPs = new IAPInfo[] { new IAPInfo { mID = "BuyFullVersion" } };
		lIAP.mConsumableIPs = new IAPInfo[0];
		GenLog lLog = Add<GenLog>("GenLog");
		lLog.DisplayLevel = GenLog.LogType.Info;
		lLog.SaveLogToPersistentData = true;
		AddTowerObjects();
		TutorialScript lTutorial = Add<TutorialScript>("TutorialScript");
		lTutorial.CircleIndicator = Art("tut_circle");
		lTutorial.LeftArrow = Art("tut_arrow_left");
		lTutorial.UpArrow = Art("tut_arrow_up");
		lTutorial.RightArrow = Art("tut_arrow_right");
		lTutorial.DownArrow = Art("tut_arrow_down");

		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		LogoManager lLogos = Add<LogoManager>("LogoManager");
		lLogos.mLogoImageName.Add("logo.png");
		lLogos.mLogoDisplay = Add<SpriteRenderer>("LogoDisplay");
		lLogos.FaderPanel = Panel("FaderPanel", lCanvas);
		lLogos.FaderPanel.AddComponent<PanelFadeToBlack>().StartWithBlack = true;
	}

	static void AddAchievements()
	{
		PlrAchievementsManager lAch = Add<PlrAchievementsManager>("PlrAchievementsManager");
		// The member AchievementCount serves as the count, so the loop covers every value below
		// it. For a member named X, the tables get "X", "ACH_X", "ACH_X_Desc" and the sprite
		// "ach_X".
		int lCount = (int)PlrAchievementsManager.AchievementIDs.AchievementCount;
		lAch.mAchievementIDs = new string[lCount];
		lAch.mAchievementNames = new string[lCount];
		lAch.mAchievementDescs = new string[lCount];
		lAch.mAchieveImg = new Sprite[lCount];
		for (int i = 0; i < lCount; i++)
		{
			string lName = ((PlrAchievementsManager.AchievementIDs)i).ToString();
			lAch.mAchievementIDs[i] = lName;
			lAch.mAchievementNames[i] = "ACH_" + lName;
			lAch.mAchievementDescs[i] = "ACH_" + lName + "_Desc";
			lAch.mAchieveImg[i] = Art("ach_" + lName);
		}
		// the pop-up shown when one unlocks: [0] sliding body, [1] icon, [3] name
		GameObject lPopup = Headless.Prefab("PanelInGameAchievement");
		lPopup.AddComponent<RectTransform>();
		lPopup.AddComponent<CanvasGroup>();
		PanelInGameAchievement lPanel = lPopup.AddComponent<PanelInGameAchievement>();
		GameObject lBody = Panel("Body", lPopup);
		// The array holds four entries so that the name lands at index 3, while index 2 stays
		// null.
		lPanel.mUIObjects = new GameObject[] { lBody, Add<Image>("Icon", lBody).gameObject, null, Add<Text>("Name", lBody).gameObject };
		lAch.PrefabInGameAchievementDisplay = lPopup;
	}

	/// <summary>The audio: mixer groups "Music" and "Sfx" with a blank clip for every name the game plays.</summary>
	static void AddAudio()
	{
		// One mixer is shared by both groups.
		AudioMixer lMixer = new AudioMixer { name = "Mixer" };
		AudioManager lAudio = Add<AudioManager>("AudioManager");
		lAudio.mMixerData = new AudioMixerDataIc[] { MixerGroup(lMixer, "Music", MusicClips), MixerGroup(lMixer, "Sfx", SfxClips) };
	}

	static AudioMixerDataIc MixerGroup(AudioMixer pMixer, string pName, string[] pClips)
	{
		AudioMixerDataIc lGroup = new AudioMixerDataIc();
		lGroup.mName = pName;
		lGroup.mMixerGroup = new AudioMixerGroup { name = pName, audioMixer = pMixer };
		// The exposed volume name is the group name plus "Volume", for example "MusicVolume" and
		// "SfxVolume".
		lGroup.mExposedVolVariableName = pName + "Volume";
		lGroup.mAudioClips = new AudioClip[pClips.Length];
		for (int i = 0; i < pClips.Length; i++)
			lGroup.mAudioClips[i] = Resources.Load<AudioClip>(pClips[i]);
		return lGroup;
	}
}
