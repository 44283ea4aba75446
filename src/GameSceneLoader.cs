using UnityEngine;
using System.Collections;

//This class switches scenes when a level begins or the current game ends,
//playing the start or end cut scene when the save data asks for it
public class GameSceneLoader : MonoBehaviour 
{
	/// <summary>
	/// Scene loader that holds events until a delay passes and then routes the start or end of a
	/// game to the right scene.
	/// </summary>
	private static GameSceneLoader _mInstance = null;

	//Local variables
	public string[]		HOGSceneNames;

	// Use this for initialization
	void Awake() 
	{
		if (_mInstance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		_mInstance = this;
		DontDestroyOnLoad(this);
	}

	private void OnDestroy()
	{
		RemoveEventHandlers();
	}

	// Use this for initialization
	void Start () 
	{
		AddEventHandlers();
	}

	private void AddEventHandlers()
	{	
		GameEventManagerIc.AddHandler("BeginGame", GameManagerEventHandler);
		GameEventManagerIc.AddHandler("EndCurrentGame", GameManagerEventHandler);
	}

	private void RemoveEventHandlers()
	{
        GameEventManagerIc.RemoveHandler("BeginGame", GameManagerEventHandler);
		GameEventManagerIc.RemoveHandler("EndCurrentGame", GameManagerEventHandler);
	}

	private void GameManagerEventHandler(GameEventIc pEvent)
	{
		//This event is coming from select level list
		if (pEvent.mEventType == "BeginGame")
		{
			//Get the player stats
			PlayStatsIc lPlayStats = GameManagerIc.GetPlayStats();

			//Check if we need to play the cut scene
			string lSceneToLoad = "Cutscene";
			// Editor play always skips the start cutscene.
			if (lPlayStats.mPlrSaveData.mShowStartCutScene == false || PlayerPrefs.HasKey("EditorPlayFile") == true)
			{
				LevelData lLvlData = LevelDataMananger.GetLevelData(GameManagerIc.GetLevelFilePath(), GameManagerIc.GetCurDifficulty(), GameManagerIc.GetCurrentLevel());

                GameManagerIc.SetGameType(lLvlData.mGamePlayMode);

				lSceneToLoad = "Game";
				if (lLvlData.mGamePlayMode == GameTypes.HOG)
				{
					// HOG levels store their scene index in the first lose value, not a limit.
					int lIndex = (int)lLvlData.mLoseVals[0];
					lSceneToLoad = HOGSceneNames[lIndex];
				}
				else if (lLvlData.mGamePlayMode == GameTypes.FIND_DIFFERENCES || lLvlData.mGamePlayMode == GameTypes.JIGSAW || lLvlData.mGamePlayMode == GameTypes.SLIDER || lLvlData.mGamePlayMode == GameTypes.MEMORY)
				{
					lSceneToLoad = "MiniGames";
				}
			}
			else
			{
				//We have already played the cut scene
				//Reset the show cut scene var
				lPlayStats.mPlrSaveData.mShowStartCutScene = false;
				SaveGameManager.SetSaveData(lPlayStats.mPlrSaveData);
				SaveGameManager.Save();
			}

			//Now initiate the scene load
			StartCoroutine(EnqueueSceneSwitchWithDelay((float)pEvent.mEventData, lSceneToLoad));
		}
		else if (pEvent.mEventType == "EndCurrentGame")
		{
			PlayStatsIc lPlayStats = GameManagerIc.GetPlayStats();
			string lFinalScene = "Tower";
			if (lPlayStats.mPlrSaveData.mShowEndCutScene == true)
			{
				lFinalScene = "EndScene";

				//We're done and ready to switch
				//Reset the show cut scene var
				lPlayStats.mPlrSaveData.mShowEndCutScene = false;
				SaveGameManager.SetSaveData(lPlayStats.mPlrSaveData);
				SaveGameManager.Save();
			}
			// Loads the end scene once, then returns to the tower on later calls.
			StartCoroutine(EnqueueSceneSwitchWithDelay((float)pEvent.mEventData, lFinalScene));
		}
	}

	private IEnumerator EnqueueSceneSwitchWithDelay(float pDelay, string pSceneToLoad)
	{
		yield return new WaitForSeconds(pDelay);
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", new object[] { pSceneToLoad });
	}
}
