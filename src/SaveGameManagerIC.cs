/// <summary>
/// SaveGame manager ic.
/// Handler for all things save related
/// Saving in general
/// Loading
/// SaveData od current game
/// </summary>


using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;


//Holds all variables that should be saved during playtime
[Serializable]
public struct PlayerSaveDataIc
{
	/// <summary>
	/// ***********************************
	/// MEMBER VARIABLES that need to be Serialized and thus Saved
	/// **********************************
	/// </summary>

	//Player Name
	public string mPlayerName;

	//Current Level
	public int mCurLevel;

	//Current Difficulty
	public int mCurDifficulty;

	//current Loss Condition
	public int mCurLossCondition;

	//Current Resource Amounts
	public List<int> mResources;

	//Cutscene Ix
	public int mCutsceneIx;

	//show cut scene
	public bool mShowStartCutScene;
	/// <summary>
	/// JsonUtility serializes only public fields of [Serializable] types, so renaming a field drops
	/// its saved value from older files.
	/// </summary>
	public bool mShowEndCutScene;

	//player has sipped help
	public bool mHelpIsSkipped;


	//Player has chosen Loss Condition before
	public bool mPlayerHasChosenLossCond;

	//list of runes that did not get Help Messages
	public List<bool> mRuneHelp;

	//List of steps that has already been done during the tutorial
	public List<bool> mTutorialSteps;

	//Rune Modifier Help Already Shown
	public UInt32 mRuneModifiersHelp;

	// First match made
	public bool mFirstMatchMade;

	//help checks
	public bool mMatchFailHelpCheck;
	public bool mTridentHelpCheck;
	public bool mShuffleHelpCheck;
	public bool mStartHelpFinished;
	public bool mMemoryHelpCheck;
	public bool mJigsawHelpCheck;
	public bool mSliderHelpCheck;
	/// <summary>
	/// Arrays and lists must be created in the constructor; a struct made with default has them
	/// null, and Clone then gives the constructor's lists.
	/// </summary>
	public bool[] mHOGHelpCheck;

	//Loss condition counts
	public int mWinningCondFlipSquaresCount;
	public int mWinningCondMatchRunesCount;
	public int mWinningCondDropRunesCount;

	//buildings progress in Lobby in Echando Town
	public List<int> mBuildingsRepairLevel;

	//Slider Puzzle Ix for Lobuspuzzleix for Lobby
	public int mSliderPuzzleIx;

	//Jigsaw puzzle ix for Lobby
	public int mJigsawPuzzleIx;

	#region Scroll
	public PlayerStatsToSave mPlayerStats;
	#endregion






	//Constructor
	//Takes in a player name to create a new save file
	public PlayerSaveDataIc( string pPlrName)
	{
		// The constructor sets every field; a new field needs setting here and copying in Clone.
		mPlayerName			= pPlrName;

		//Currwent Level
		mCurLevel			= -1;

		//default difficulty
		mCurDifficulty		= 0;

		//default loss condition - turns left
		mCurLossCondition	= 0;

		//Current resources
		mResources = new List<int>();

		//add all entries for all current resource types
		for( int ix = 0; ix < 12; ++ix )
		{
			mResources.Add( 0 );
		}

		mCutsceneIx = 0;
		mShowStartCutScene = true;
		mShowEndCutScene = false;
		mHelpIsSkipped = false;
		mPlayerHasChosenLossCond = false;

		//Dialog Help
		mRuneHelp = new List<bool>();
		mTutorialSteps = new List<bool> ();

		//Add elements to steps for tutorial
		for( int ix = 0; ix < 20; ++ix)
		{
			mTutorialSteps.Add (false);
		}

		//Member Variables
		mFirstMatchMade = false;
		mMatchFailHelpCheck = false;
		mTridentHelpCheck = false;
		mShuffleHelpCheck = false;
		mStartHelpFinished = false;
		mMemoryHelpCheck = false;
		mJigsawHelpCheck = false;
		mSliderHelpCheck = false;
		mHOGHelpCheck = new bool[ 3 ];

		//add entries for each rune type
		for( int ix = 0; ix < 47; ++ix )
		{
			mRuneHelp.Add( false );
		}
		mRuneModifiersHelp = 0;


		//Loss Condition counters
		mWinningCondFlipSquaresCount	= 0;
		mWinningCondMatchRunesCount		= 0;
		mWinningCondDropRunesCount		= 0;

		//initialize buildings levels
		mBuildingsRepairLevel = new List<int>();

		//Slider
		mSliderPuzzleIx = 0;

		//jigsaw
		mJigsawPuzzleIx = 0;


		#region Scroll

		mPlayerStats = new PlayerStatsToSave(0);


		#endregion
	}


	public PlayerSaveDataIc Clone()
	{
		// Starts from a fresh struct so its lists are new, then overwrites each field; the lists
		// are emptied and refilled so their lengths follow the source. A list missing from an
		// older file (null) keeps the fresh struct's entries.
		PlayerSaveDataIc clone = new PlayerSaveDataIc( mPlayerName);

		//Currwent Level
		clone.mCurLevel			= mCurLevel;

		//default difficulty
		clone.mCurDifficulty		= mCurDifficulty;

		//default loss condition - turns left
		clone.mCurLossCondition	= mCurLossCondition;

		//Current resources
		if( mResources != null )
		{
			clone.mResources.Clear();

			//add all entries for all current resource types
			clone.mResources.AddRange( mResources );
		}

		clone.mShowStartCutScene	= mShowStartCutScene;
		clone.mShowEndCutScene		= mShowEndCutScene;
		clone.mCutsceneIx			= mCutsceneIx;
		clone.mHelpIsSkipped		= mHelpIsSkipped;
		clone.mPlayerHasChosenLossCond = mPlayerHasChosenLossCond;

		//Dialog Help
		if( mRuneHelp != null )
		{
			clone.mRuneHelp.Clear();
			clone.mRuneHelp.AddRange( mRuneHelp );
		}

		//tutorial Help
		if( mTutorialSteps != null )
		{
			clone.mTutorialSteps.Clear();
			clone.mTutorialSteps.AddRange ( mTutorialSteps);
		}

		//Member Variables
		clone.mRuneModifiersHelp		= mRuneModifiersHelp;
		clone.mFirstMatchMade			= mFirstMatchMade;
		clone.mMatchFailHelpCheck		= mMatchFailHelpCheck;
		clone.mTridentHelpCheck			= mTridentHelpCheck;
		clone.mShuffleHelpCheck			= mShuffleHelpCheck;
		clone.mStartHelpFinished		= mStartHelpFinished;
		clone.mMemoryHelpCheck			= mMemoryHelpCheck;
		clone.mJigsawHelpCheck			= mJigsawHelpCheck;
		clone.mSliderHelpCheck			= mSliderHelpCheck;
		clone.mHOGHelpCheck				= (bool[])mHOGHelpCheck?.Clone();

		//Loss Condition counters
		clone.mWinningCondFlipSquaresCount	= mWinningCondFlipSquaresCount;
		clone.mWinningCondMatchRunesCount		= mWinningCondMatchRunesCount;
		clone.mWinningCondDropRunesCount		= mWinningCondDropRunesCount;

		//Lobby No Lvl clear variables memo
		if( mBuildingsRepairLevel != null )
		{
			clone.mBuildingsRepairLevel.Clear();
			clone.mBuildingsRepairLevel.AddRange( mBuildingsRepairLevel );
		}
		clone.mSliderPuzzleIx		= mSliderPuzzleIx;
		clone.mJigsawPuzzleIx		= mJigsawPuzzleIx;

		#region Scroll
		// Uses the stats type's own Clone.
		clone.mPlayerStats = mPlayerStats.Clone();
		#endregion


		return clone;
	}
} 

/// <summary>
/// This is just a wrapper class to provide a in one Place for all Save/Load related Functions
/// It is also the Way to enable/disable A save feature. You can Turn saving off for all save/load games by disabling the SaveGameManager in the Unity Scene
/// </summary>
public class SaveGameManager : MonoBehaviour {


	/// <summary>
	/// Every public static call goes through this; calls made before Awake run throw
	/// NullReferenceException.
	/// </summary>
	private static SaveGameManager _mInstance;

	/// <summary>
	/// The m play chr save data.
	/// Object is stored across Scenes and Get filled with data fr save file
	/// </summary>
	private PlayerSaveDataIc mPlrSaveData = new PlayerSaveDataIc("");

	/// <summary>
	/// Determine wether this game has beek loaded before
	/// </summary>
	private bool mSaveLoaded;

	/// <summary>
	/// made for Ass Scripts. Makes a New Save
	/// </summary>
	private bool mNewSave = false;

	//Stores Save FIle
	private string mSaveFilePathFull = "";




	void Awake()
	{
		// singleton
		if( _mInstance != null ) 
		{
			Destroy( gameObject );
			return;
		}

		_mInstance = this;

		DontDestroyOnLoad( this );
	}




	/// <summary>
	/// Loads A save file at the specified path.
	/// </summary>
	/// <param name="pFilePath">P file path.</param>
	private void _LoadSave( string pFilePath)
	{
		try
		{
			//Store Path in Class
			mSaveFilePathFull = pFilePath;

			// load the file here
			using (StreamReader sr = new StreamReader( mSaveFilePathFull  ))
			{
				// pull the json file out to memory
				string json = sr.ReadToEnd();

				// A field missing from the JSON keeps its type default, so lists from an older
				// file can be null or shorter than the constructor makes them.
				mPlrSaveData = JsonUtility.FromJson<PlayerSaveDataIc>( json );

				//Successfully load file
				mSaveLoaded = true;
			}
		}
		catch( Exception err )
		{
			//stop on error ( it means there is no file present in app)
			mSaveLoaded = false;
			// A missing file is expected on first launch; mSaveLoaded stays false and
			// _CreateSaveData later marks the save as new.
			GenLog.LogError( "{0}._LoadSave(): {1}: Stacktrace:\n{2}", GetType().FullName, err.Message, err.StackTrace );
			GenLog.LogError( "{0}._Save(): Application.persistentDataPath {1}", GetType().FullName, Application.persistentDataPath );
		}
	}

	/// <summary>
	/// Saves to the passed on Filepath.
	/// </summary>
	/// <param name="pFilePath">P file path.</param>
	private void _Save( string pFilePath )
	{
		try
		{
			// open file
			using (StreamWriter sw = new StreamWriter( pFilePath, false ))
			{
				// we'll just toss in a little whitespace (prettyPrint = true) to make it human-readable
				string json = JsonUtility.ToJson(  mPlrSaveData, true );

				// The second argument false truncates the file, so each save replaces the whole
				// previous content.
				sw.WriteLine( json);
			}
		}
		catch( Exception err )
		{
			// error - just complain and move on
			GenLog.LogError( "{0}._Save(): {1}: Stacktrace:\n{2}", GetType().FullName, err.Message, err.StackTrace );
			GenLog.LogError( "{0}._Save(): Application.persistentDataPath {1}", GetType().FullName, Application.persistentDataPath );
		}
	}



	/// <summary>
	/// Gets the data object from the curent application
	/// </summary>
	/// <returns>The save data.</returns>
	private PlayerSaveDataIc _GetSaveData()
	{
		// The struct is returned as a copy, but its lists and arrays are shared, so changes to
		// them reach the stored data without SetSaveData.
		return mPlrSaveData;
	}

	/// <summary>
	/// Sets a new SaveData Object to the Save Game data Object
	/// This is used when the player is loaded and leve and things are loaded
	/// The passed on data will override the existing data at a hopefully current time between user loaded areas
	/// </summary>
	/// <param name="pSaveData">P save data.</param>
	private void _SetSaveData( PlayerSaveDataIc pSaveData )
	{
		try
		{
			// Cloning stops the caller's lists from being shared with the stored data.
			mPlrSaveData = pSaveData.Clone();
		}
		catch( Exception err )
		{
			GenLog.LogError( "{0}._SetSaveData(): pSaveData.Clone() Error: {1}: Stacktrace:\n{2}", GetType().FullName, err.Message, err.StackTrace );
		}
	}

	/// <summary>
	/// Creates the save data Object
	/// </summary>
	/// <param name="pPlrName">P plr name.</param>
	/// <param name="pSaveFileName">P save file name.</param>
	private void _CreateSaveData(string pPlrName, string pSaveFileName)
	{
		mPlrSaveData = new PlayerSaveDataIc(pPlrName );

		mSaveFilePathFull = pSaveFileName;

		//This is a new save
		if( !mSaveLoaded )
		{
			// Marks the save as new only when no file loaded first; IsSaveNew reports this.
			mNewSave = true;
		}
		mSaveLoaded = true;

	}

	/// <summary>
	/// Determines whether this instance is save loaded.
	/// </summary>
	/// <returns><c>true</c> if this instance is save loaded; otherwise, <c>false</c>.</returns>
	private bool _IsSaveLoaded()
	{
		return mSaveLoaded;
	}





	/// <summary>
	/// PUBLIC STATIC VOIDS Wunrappers
	/// Only these methods are used in the main game logic
	/// </summary>
	public static void LoadSave( string pFilePath )
	{
		_mInstance._LoadSave( pFilePath );
	}

	public static void Save()
	{
		// Writes to the path from LoadSave or CreateSaveData; before either it is empty and the
		// write fails into the log.
		_mInstance._Save(_mInstance.mSaveFilePathFull );
	}

	public static void CreateSaveData(string pPlayerName, string pSaveFileName)
	{
		_mInstance._CreateSaveData( pPlayerName, pSaveFileName );
	}

	public static PlayerSaveDataIc GetSaveData()
	{
		return _mInstance._GetSaveData();
	}

	public static bool IsSaveLoaded()
	{
		return _mInstance._IsSaveLoaded();
	}

	public static bool IsSaveNew()
	{
		return _mInstance.mNewSave;
	}



	public static void SetSaveData(PlayerSaveDataIc pSaveData) 
	{
		_mInstance._SetSaveData (pSaveData);
	}
}
