/*
 * Persistent singleton that builds a vertical stack of TowerPart stories and scrolls it to the
 * level in play. Init calls Initialize, which reuses the layout saved as JSON in
 * persistentDataPath or rolls random sprite indices and saves them, then stacks the stories upward
 * from their sprite heights. mCurrentLevel indexes mAllTowerParts for the displayed story.
 * UpdateAndScrollTower, MoveUpTower, MoveDownTower and SetToCurrentPosition change it, tween or
 * set mTowerBase to minus that story's local y, and keep the background handler in step. Most
 * static methods use mInstance without a null check, so they rely on an instance existing, and
 * most also rely on Init having built the stack.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class TowerGenerator : MonoBehaviour
{
	private static TowerGenerator mInstance = null;

    // Locs
    public Transform mTowerBase;
    /// <summary>
    /// Prefab instantiated for each generated middle story; the first two stories and the last
    /// story are scene objects.
    /// </summary>
    public GameObject mTowerPartPrefabs;
    public TowerPart mFirstTowerPart;
    public TowerPart mSecondTowerPart;
    public TowerPart mLastTowerPart;

    // References
    public ParallaxBackground mBackgroundHandler;
    public GameObject mTowerCover;

    // Info
    // Speed Movement of Tower
    [Space( 30 )]
    public float mTowerMoveSpeed;

    // Parts
    [Space( 30 )]
    public Sprite[] mTowerPartBase;
    /// <summary>
    /// All five arrays are indexed by saved TowerStructure indices; doors and connectors use the
    /// base index, so they need at least as many entries as mTowerPartBase.
    /// </summary>
    public Sprite[] mTowerPartConnector;
    public Sprite[] mTowerPartWindows;
    public Sprite[] mTowerPartDoors;
    public Sprite[] mTowerPartTop;

    // Misc
    public ParticleSystem[] mParticlesCloud;
    /// <summary>
    /// Door-sequence particles, used by index 0 to 3.
    /// </summary>
    public ParticleSystem[] mParticlesDoorOpen;

    // Internal Variables
    TowerPart[] mAllTowerParts;
    /// <summary>
    /// Index into mAllTowerParts of the story on screen; it stays -1 until PlayBegins or a scroll
    /// sets it.
    /// </summary>
    int mCurrentLevel = -1;
    TowerOfGod mTowerOfGod;
    bool mInit = false;
    bool mMoveDown;
    bool mScrollDirection;

	/// <summary>
	/// Shared result array: [0] means the tower can move up, [1] means it can move down.
	/// </summary>
	bool[] mMovementBooleans;
	
	private void Awake()
	{
		// Ensure only one game manager is instantiated and prevent destruction between scenes
		if (mInstance != null)
		{
			// A duplicate destroys itself; the first instance survives scene loads.
			Destroy( gameObject );
			return;
		}
		
		mInstance = this;
		DontDestroyOnLoad( gameObject );
	}

	private void Start()
	{
		GameEventManagerIc.AddHandler( "PlayBegins", EventHandler );
	}

	private void OnDestroy()
	{
		GameEventManagerIc.RemoveHandler( "PlayBegins", EventHandler );
	}

	private void EventHandler( GameEventIc pEvent )
	{
		if ( pEvent.mEventType == "PlayBegins" )
		{
            TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( GameManagerIc.GetCurrentLevel() );
            // Sets the level without scrolling, so a later UpdateAndScrollTower with the same
            // index plays no animation.
            mCurrentLevel = towerScrollDataBase.mTowerLevelIx;
        }
    }

    /// <summary>
    /// Returns false and logs the stack trace on any exception, such as a missing file or bad JSON,
    /// leaving mTowerOfGod as it was.
    /// </summary>
    bool ReadFile()
    {
        try
        {
            using ( StreamReader reader = new StreamReader( Application.persistentDataPath + "/TowerStructure.json" ) )
            {
                string json = reader.ReadToEnd();
                mTowerOfGod = JsonUtility.FromJson<TowerOfGod>( json );
                return true;
            }
        }
        catch ( System.Exception ex )
        {
            GenLog.LogError( "Couldn't convert to Object, Stack Trace = {0}", ex.StackTrace );
            return false;
        }
    }
    void SaveFile()
    {
        string str = JsonUtility.ToJson( mTowerOfGod, true );
        try
        {
            using ( StreamWriter writer = new StreamWriter( Application.persistentDataPath + "/TowerStructure.json" ) )
            {
                writer.WriteLine( str );
            }
        }
        catch ( System.Exception ex )
        {
            GenLog.LogError( "Couldn't save file, Stack Trace = {0}", ex.StackTrace );
        }
    }

    void Initialize( int pStories )
    {
        bool infoSet = ReadFile();
        // The three fixed stories are not saved, so a saved layout is reused only if pStories
        // equals its count plus 3; 10 stories need 7 saved entries.
        if ( infoSet && pStories != mTowerOfGod.mAllTowers.Count + 3 )
        {
            infoSet = false;
        }

        if ( !infoSet )
        {
            // Discards any saved entries so the loop below rebuilds the list.
            mTowerOfGod.mAllTowers = new List<TowerStructure>();
        }

        int i = 0;

        // Set First Tower
        mFirstTowerPart.mLevelIx = i;
        ++i;
        mFirstTowerPart.SetDoorState();

        // The two fixed bottom stories take indices 0 and 1 and set their doors from saved
        // progress.
        mSecondTowerPart.mLevelIx = i;
        ++i;
        mSecondTowerPart.SetDoorState();

        // Set Connector
        Vector3 locConnector = new Vector3( 0.0f, mSecondTowerPart.mConnector.transform.position.y + mSecondTowerPart.mConnector.sprite.rect.size.y / 2.0f, 0.0f );

        List<TowerPart> allTowers = new List<TowerPart>();
        allTowers.Add( mFirstTowerPart );
        allTowers.Add( mSecondTowerPart );

        // With pStories 10, j runs from 2 to 8, making 7 stories that read saved entries 0 to 6
        // via j - 2, and the last story gets index 9.
        for ( int j = i; j < pStories - 1; ++j )
        {
            TowerStructure towerStructure = new TowerStructure( -1, -1, -1 );
            if ( !infoSet )
            {
                towerStructure.mTowerBaseIndex = Random.Range( 0, mTowerPartBase.Length );
                towerStructure.mTowerWindowIndex = Random.Range( 0, mTowerPartWindows.Length );
                towerStructure.mTowerTopIndex = Random.Range( 0, mTowerPartTop.Length );
                mTowerOfGod.mAllTowers.Add( towerStructure );
            }
            else
            {
                towerStructure = mTowerOfGod.mAllTowers[ j - 2 ];
            }

            GameObject part = Instantiate( mTowerPartPrefabs, mTowerBase, false );
            TowerPart newTowerPart = part.GetComponent<TowerPart>();
            float newTowerLength = newTowerPart.Init(
                j,
                mTowerPartBase[ towerStructure.mTowerBaseIndex ],
                mTowerPartWindows[ towerStructure.mTowerWindowIndex ],
                mTowerPartDoors[ towerStructure.mTowerBaseIndex ],
                mTowerPartTop[ towerStructure.mTowerTopIndex ],
                mTowerPartConnector[ towerStructure.mTowerBaseIndex ]
            );

            // Centres the story half its height above the running top, then raises the top; top
            // 100 and height 200 give centre 200 and top 300, and a 20 high connector then sits at
            // 310 with the top moving to 320.
            part.transform.position = new Vector3( 0.0f, locConnector.y + newTowerLength / 2.0f, 0.0f );
            locConnector = new Vector3( 0.0f, locConnector.y + newTowerLength, 0.0f );

            allTowers.Add( newTowerPart );

            newTowerPart.mConnector.transform.position = new Vector3( 0.0f, locConnector.y + newTowerPart.mConnector.sprite.rect.size.y / 2.0f, 0.0f );
            locConnector = new Vector3( 0.0f, locConnector.y + newTowerPart.mConnector.sprite.rect.size.y, 0.0f );

            // Keeps i on the last index used so the last story follows it.
            i = j;
        }

        // Set Last 
        ++i;
        mLastTowerPart.mLevelIx = i;
        
        // set the actual position based off the connector.
        locConnector = new Vector3( 0.0f, locConnector.y + mLastTowerPart.mTowerBase.sprite.rect.size.y /2.0f, 0.0f );
        mLastTowerPart.gameObject.transform.position = locConnector;

        // set the connector position.
        mLastTowerPart.mConnector.transform.position = new Vector3( 0.0f, locConnector.y + mLastTowerPart.mTowerBase.sprite.rect.size.y / 2.0f + mLastTowerPart.mConnector.sprite.rect.size.y / 2.0f, 0.0f );
        allTowers.Add( mLastTowerPart );

        mAllTowerParts = allTowers.ToArray();

        mBackgroundHandler.Init();

        // Only a newly generated layout is written back.
        if ( !infoSet )
        {
            SaveFile();
        }

        int curLevel = 0;
        if (curLevel != 0 && curLevel != GameManagerIc.GetTotalLevels() )
        {
            TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( curLevel );
            mCurrentLevel = towerScrollDataBase.mTowerLevelIx;
            mTowerBase.gameObject.transform.position = new Vector3(
                mTowerBase.position.x,
                -mAllTowerParts[ mCurrentLevel ].transform.localPosition.y,
                mTowerBase.position.z
            );

            mBackgroundHandler.SetToCurrent();
        }

        // Set last, so IsInitialized is true only after the whole stack is built.
        mInit = true;
    }

    public static bool IsInitialized()
    {
        return mInstance != null && mInstance.mInit;
    }

    /// <summary>
    /// Returns how long the caller should wait: 0.2 seconds normally, 8.2 when a door-opening
    /// scroll starts. Nothing happens if the saved tower index is negative or already shown.
    /// </summary>
    public static float UpdateAndScrollTower( bool pUpdateVisibility = true )
    {
        float delayModifier = 0.2f;

        if ( GameManagerIc.IsInstantiated() )
        {
            TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel );
            if ( towerScrollDataBase.mTowerLevelIx < 0 )
            {
                return delayModifier;
            }
            else if ( towerScrollDataBase.mTowerLevelIx != mInstance.mCurrentLevel )
            {
                // Stored before the range check, so an index past the last story is kept even
                // though no animation plays.
                mInstance.mCurrentLevel = towerScrollDataBase.mTowerLevelIx;
                
                if ( mInstance.mCurrentLevel >= GetNumberOfTowers() )
                {
                    return delayModifier;
                }

                mInstance.AnimateScrollTowerAndOpenDoor( pUpdateVisibility, delayModifier );

                return 8.0f + delayModifier;
            }
        }

        return delayModifier;
    }

    public static void Init()
    {
        if ( mInstance != null )
        {
	        // Story count comes from TowerScrollData; nothing happens without an instance.
	        int levelStories = TowerScrollData.GetTowerSize();
            mInstance.Initialize( levelStories );
        }
    }

    /// <summary>
    /// Keeps only the current story and its neighbours active; at level 5 of 10, stories 4 to 6
    /// stay on. mCurrentLevel must be a valid index.
    /// </summary>
    void UpdateVisibility()
    {
        for ( int i = 0; i < mCurrentLevel - 1; ++i )
        {
            mAllTowerParts[ i ].gameObject.SetActive( false );
        }

        for ( int i = mCurrentLevel + 2; i < mAllTowerParts.Length; ++i )
        {
            mAllTowerParts[ i ].gameObject.SetActive( false );
        }

        if ( mCurrentLevel > 0 )
        {
            mAllTowerParts[ mCurrentLevel - 1 ].gameObject.SetActive( true );
        }

        mAllTowerParts[ mCurrentLevel ].gameObject.SetActive( true );

        if ( mCurrentLevel + 1 < mAllTowerParts.Length )
        {
            mAllTowerParts[ mCurrentLevel + 1 ].gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Hides the neighbours that UpdateVisibility left on, leaving only the current story.
    /// </summary>
    void OptimizeRendering()
    {
        if ( mCurrentLevel > 0 )
        {
            mAllTowerParts[ mCurrentLevel - 1 ].gameObject.SetActive( false );
        }

        if ( mCurrentLevel + 1 < mAllTowerParts.Length )
        {
            mAllTowerParts[ mCurrentLevel + 1 ].gameObject.SetActive( false );
        }
    }

    void ToggleTowerParts( bool pShow )
    {
        if ( pShow )
        {
            for ( int i = 0; i < mAllTowerParts.Length; ++i )
            {
                mAllTowerParts[ i ].gameObject.SetActive( true );
            }
        }
        else
        {
            for ( int i = 0; i < mAllTowerParts.Length; ++i )
            {
                mAllTowerParts[ i ].gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Play(true) and Stop(true) also affect child particle systems.
    /// </summary>
    public void _ToggleClouds( bool pTurnOn )
    {
        if ( pTurnOn )
        {
            for ( int i = 0; i < mParticlesCloud.Length; ++i )
            {
                mParticlesCloud[ i ].Play( true );
            }   
        }
        else
        {
            for ( int i = 0; i < mParticlesCloud.Length; ++i )
            {
                mParticlesCloud[ i ].Stop( true );
            }
        }
    }

    void AnimateScrollTowerAndOpenDoor( bool pUpdateVisibility, float pDelay )
    {
        StartCoroutine( ReallyAnimateScrollTowerAndOpenDoor( pUpdateVisibility, pDelay ) );
    }

    /// <summary>
    /// Timeline from the start: particles 0 and 1 with the magic sound at 1 s, particle 2 at 2.5 s,
    /// the door sound and door states at 3.5 s, particle 3 and visibility at 3.6 s, footsteps at
    /// 4.6 s, the scroll at 6.6 s, and particle 1 stopping 4 s after that.
    /// </summary>
    IEnumerator ReallyAnimateScrollTowerAndOpenDoor( bool pUpdateVisibility, float pDelay )
    {
        yield return new WaitForSeconds( 1.0f );
        mParticlesDoorOpen[0].Play();
        mParticlesDoorOpen[1].Play();
        AudioManager.PlaySfx( "sfx_magic_01", -1, 0.0f );

        yield return new WaitForSeconds( 1.5f );
        mParticlesDoorOpen[2].Play();

        yield return new WaitForSeconds( 1.0f );
        AudioManager.PlaySfx( "sfx_door_opens", -1, 0.0f );
        
        // Refreshes the doors of the stories up to the new level from the saved tower index.
        for ( int i = 0; i <= mCurrentLevel; ++i )
        {
            mAllTowerParts[ i ].SetDoorState();
        }

        yield return new WaitForSeconds( 0.1f );
        mParticlesDoorOpen[3].Play();

        if ( pUpdateVisibility )
        {
            UpdateVisibility();
        }
        
        yield return new WaitForSeconds( 1.0f );
        AudioManager.PlaySfx( "sfx_footsteps_ground", -1, 0.0f );

        yield return new WaitForSeconds( 2.0f );
        mParticlesDoorOpen[0].Stop();
        mParticlesDoorOpen[2].Stop();
        GameEventManagerIc.EnqueueEvent( "TowerIsScrolling", 0 );
        // setSpeed makes travel time follow distance at mTowerMoveSpeed instead of the 1 second
        // given here; the background starts moving when the tween starts, after pDelay.
        LeanTween.moveY( mTowerBase.gameObject, -mAllTowerParts[ mCurrentLevel ].transform.localPosition.y, 1.0f )
        .setSpeed( mTowerMoveSpeed ).setEase( LeanTweenType.easeInOutQuad ).setDelay( pDelay ).setOnStart( () =>
        {
            mBackgroundHandler.MoveToCurrent();
        } );

        LeanTween.delayedCall( 4.0f, () =>
        {
            mParticlesDoorOpen[1].Stop();
        } );
    }

    /// <summary>
    /// True while any LeanTween runs on the tower base.
    /// </summary>
    bool IsMoving()
    {
        return LeanTween.isTweening( mTowerBase.gameObject );
    }

    public static int GetNumberOfTowers()
    {
        return mInstance.mAllTowerParts.Length;
    }

    public static int GetActiveTowerIndex()
    {
        return mInstance.mCurrentLevel;
    }

    public static void SetToCurrentPosition()
    {
        if ( mInstance == null )
        {
            return;
        }

        // Jumps to the level without animation, refreshing doors even when the tower is already in
        // place.
        TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( GameManagerIc.GetCurrentLevel() );

        for ( int i = 0; i <= towerScrollDataBase.mTowerLevelIx; ++i )
        {
            mInstance.mAllTowerParts[ i ].SetDoorState( false );
        }

        // Already displayed properly
        if ( mInstance.mCurrentLevel == towerScrollDataBase.mTowerLevelIx )
        {
            return;
        }

        mInstance.mCurrentLevel = towerScrollDataBase.mTowerLevelIx;
        mInstance.mAllTowerParts[ towerScrollDataBase.mTowerLevelIx ].SetDoorState( false );
        // Places the base so the story's local y is cancelled, and snaps the background to match.
        mInstance.mTowerBase.gameObject.transform.position = new Vector3(
            mInstance.mTowerBase.position.x,
            -mInstance.mAllTowerParts[ mInstance.mCurrentLevel ].transform.localPosition.y,
            mInstance.mTowerBase.position.z
        );
        mInstance.mBackgroundHandler.SetToCurrent();

        mInstance.UpdateVisibility();
    }

    public static void SetTowerCoverAlpha( float pColorMag, float pTimer = 0.5f )
    {
        LeanTween.alpha( mInstance.mTowerCover, pColorMag, pTimer );
    }

    /// <summary>
    /// Returns [can move up, can move down], recomputed after a move. Moves only up to the saved
    /// tower index and never while the tower or background is tweening; with saved index 3 and
    /// current 2, the tower moves to 3 and returns [false, true].
    /// </summary>
    public static bool[] MoveUpTower()
    {
		mInstance.SetMovementBooleans();

        if ( !mInstance.mMovementBooleans[0] || AreTweening() )
        {
			return mInstance.mMovementBooleans;
        }
        
        // The level changes before the tween starts, so UpdateVisibility and the returned flags
        // already reflect the target story.
        ++mInstance.mCurrentLevel;
        mInstance.UpdateVisibility();
		mInstance.SetMovementBooleans();
        GameEventManagerIc.EnqueueEvent( "TowerIsScrolling", 0 );

        LeanTween.moveY( mInstance.mTowerBase.gameObject, -mInstance.mAllTowerParts[ mInstance.mCurrentLevel ].transform.localPosition.y, 1.0f )
        .setSpeed( mInstance.mTowerMoveSpeed ).setEase( LeanTweenType.easeInOutQuad ).setDelay( 0.2f );
        mInstance.mBackgroundHandler.SnapBGWithTower( mInstance.mCurrentLevel, 0.2f );
		
		return mInstance.mMovementBooleans;
    }

    void SetMovementBooleans()
    {
        if ( mMovementBooleans == null )
        {
            // Created once and reused, so a returned array changes on later calls.
            mMovementBooleans = new bool[2];
        }

        TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel );
        mMovementBooleans[ 0 ] = mCurrentLevel < towerScrollDataBase.mTowerLevelIx;
        // Moving up is allowed below the saved tower index, and moving down is allowed above story
        // 0.
        mMovementBooleans[ 1 ] = mCurrentLevel > 0;
    }

    public static bool[] MoveDownTower()
    {
        mInstance.SetMovementBooleans();

        if ( !mInstance.mMovementBooleans[1] || AreTweening() )
        {
			return mInstance.mMovementBooleans;
        }
        
        --mInstance.mCurrentLevel;
        mInstance.UpdateVisibility();
		mInstance.SetMovementBooleans();
        GameEventManagerIc.EnqueueEvent( "TowerIsScrolling", 0 );

        LeanTween.moveY( mInstance.mTowerBase.gameObject, -mInstance.mAllTowerParts[ mInstance.mCurrentLevel ].transform.localPosition.y, 1.0f )
        .setSpeed( mInstance.mTowerMoveSpeed ).setEase( LeanTweenType.easeInOutQuad ).setDelay( 0.2f );
        mInstance.mBackgroundHandler.SnapBGWithTower( mInstance.mCurrentLevel, 0.2f );
		
		return mInstance.mMovementBooleans;
    }

    public static bool AreTweening()
    {
        return mInstance.mBackgroundHandler.IsMoving() || mInstance.IsMoving();
    }

    public static TowerGenerator GetInstance()
    {
        return mInstance;
    }

    public static void ToggleObjectsForOptimizedDrawing( bool pTurnOn )
    {
        if ( pTurnOn )
        {
            mInstance.UpdateVisibility();

            // Clouds are only turned back on above story 2.
            if ( mInstance.mCurrentLevel > 2 )
            {
                mInstance._ToggleClouds( true );
            }
        }
        else
        {
            mInstance.OptimizeRendering();
            mInstance._ToggleClouds( false );
        }
    }

    public static void ToggleDisplayTowerParts( bool pTurnOn )
    {
        mInstance.ToggleTowerParts( pTurnOn );
    }

    public static void ToggleClouds( bool pTurnOn )
    {
        mInstance._ToggleClouds( pTurnOn );
    }
}
