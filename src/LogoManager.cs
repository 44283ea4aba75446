/*
 * Plays a timed splash sequence of logo images read from StreamingAssets, then hands control to
 * the next scene. Start launches a coroutine that turns each listed file into a sprite. Update
 * waits until every file has a sprite, then steps a small state machine: show a logo, fade to
 * black, swap to the next logo, and finally queue either a game load or a switch to the main menu.
 * Update also keeps the "Loading" music going. Other code polls IsDone to learn when the sequence
 * has finished.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class LogoManager : MonoBehaviour
{	
	/// <summary>
	/// File names relative to StreamingAssets. They are loaded and shown in list order.
	/// </summary>
	public  List<string> mLogoImageName   = new List<string>();
	
	/// <summary>
	/// Filled in the same order as the names. The front entry is removed once its logo has been
	/// shown, so index 0 is always the next logo to display.
	/// </summary>
	private List<Sprite> mLogoImages      = new List<Sprite>();

	public  SpriteRenderer mLogoDisplay;

	public float LogoTime = 1.2f;

	public GameObject FaderPanel;
	
	private static LogoManager _mInstance;
	private float mLogoTimer;
    /// <summary>
    /// Starts at zero, so the music is started on the very first frame where it is not playing.
    /// </summary>
    private float mPlayingCounter;
    
    enum State
    {
    	Loading,
		Showing,
		Switching,
		Finishing,
		Done
	};

	State mState = State.Showing;

	void Awake()
	{
		_mInstance = this;
	}

	// Use this for initialization
	void Start()
	{
        mState = State.Loading;

        StartCoroutine( LoadImages() );
    }
	
	// Update is called once per frame
	void Update()
	{
        // While the track is not playing, a countdown runs. When it expires, the track restarts
        // with a 0.5 fade and the next retry is held off for 20 seconds.
        if( !AudioManager.IsPlaying( "Loading" ) )
		{
            mPlayingCounter -= Time.deltaTime;
            if( mPlayingCounter <= 0.0f )
			{
                AudioManager.PlayMusic( "Loading", false, 0.0f );
                AudioManager.Fade( "Loading", 0.5f, false, 0.0f );
                mPlayingCounter = 20.0f;
            }
        }

        if( mState == State.Loading )
        {
	        // Waits until every name has produced a sprite. With an empty name list this passes at
	        // once and the sequence goes straight through.
	        if( mLogoImages.Count >= mLogoImageName.Count )
			{
				if( mLogoImages.Count > 0 )
					mLogoDisplay.sprite = mLogoImages[0];

				mState = State.Showing;
				// The first logo gets one extra second, so it shows for 2.2 s with the default
				// LogoTime.
				mLogoTimer = LogoTime + 1.0f;

		        FaderPanel.GetComponent<PanelFadeToBlack>().Fade( false, 1.0f, 0.001f );
	        }
        }
		else
        if( mState == State.Showing )
		{
			mLogoTimer -= Time.deltaTime;
			if( mLogoTimer <= 0 )
			{
				// Drops the logo that was just shown, leaving the next one at index 0 for the
				// Switching state.
				if( mLogoImages.Count > 0 )
					mLogoImages.RemoveAt( 0 );
				mLogoTimer = 0.4f;
		        // Fades to black over 0.38 s, which ends just before the 0.4 s wait runs out.
		        FaderPanel.GetComponent<PanelFadeToBlack>().Fade( true, mLogoTimer * 0.95f, 0.001f );

				if( mLogoImages.Count > 0 )
			        mState = State.Switching;
				else
					mState = State.Finishing;
			}
		}
		else
        if( mState == State.Switching )
		{
            mLogoTimer -= Time.deltaTime;
            if( mLogoTimer <= 0 )
            {
                float aInterval = 0.5f;

                // Later logos show for LogoTime plus the 0.5 s fade-in, which is 1.7 s by default.
                mLogoTimer = LogoTime + aInterval;
				mLogoDisplay.sprite = mLogoImages[0];
		        FaderPanel.GetComponent<PanelFadeToBlack>().Fade( false, aInterval, 0.001f );
                mState = State.Showing;
            }
        }
        else
        if( mState == State.Finishing )
        {
            mLogoTimer -= Time.deltaTime;
            if( mLogoTimer <= 0.0f )
            {
	            // If this key is present, the saved game is loaded directly and the main menu is
	            // skipped.
	            if( PlayerPrefs.HasKey( "EditorPlayFile" ) )
				{
					GameEventManagerIc.EnqueueEvent( "LoadGame", "" );
					GameEventManagerIc.EnqueueEvent( "BeginGame", 0.2f );
				}
	            else
		            GameEventManagerIc.EnqueueEvent( "EnqueueSceneSwitch", new object[]{ "MainMenu" } );
	            
                mState = State.Done;
            }
        }
    }


    string GetFilePath( string pFileName )
    {
	    return "file://" + System.IO.Path.Combine( Application.streamingAssetsPath, pFileName );
    }
	
	// Read Few images from file.
	IEnumerator LoadImages()
	{
		for( int aI = 0; aI < mLogoImageName.Count; aI++ )
		{
			string aPath = GetFilePath( mLogoImageName[aI] );
			// Yielding on each nested coroutine loads the files one at a time, so sprite order
			// matches name order.
			yield return StartCoroutine( LoadImageFromStreaming1( aPath ) );
        }
    }
	
	IEnumerator LoadImageFromStreaming1( string aPath )
	{
		WWW aRequest = new WWW( aPath );
        yield return aRequest;

        Texture2D aCurTexture = aRequest.texture;
        float aWidth = aCurTexture.width;
        float aHeight = aCurTexture.height;

		// pixel per unit 
		float aPPU = 1.0f;
		// With 1 pixel per unit and a centre pivot, each texture pixel spans one world unit around
		// the renderer's position.
		Sprite aSprite = Sprite.Create( aCurTexture, new Rect( 0, 0, aWidth, aHeight ), new Vector2( 0.5f, 0.5f ), 
		                                aPPU );
        
		mLogoImages.Add( aSprite );
	}
	
	// There are problems(Android): the loading sometimes doesnot complete(as the splash screen is timed, it exits showing incomplete logo). 
	// If it happens than use these lines: to fix   1. after yield return aRequest;  2.yield return new WaitForSeconds(0.1f); 
	IEnumerator LoadImageFromStreaming2( string aPath )
	{
		WWW aRequest = new WWW( aPath );
		yield return aRequest;
		
		yield return new WaitForSeconds( 0.1f );
		
		Texture2D aCurTexture = aRequest.texture;
		float aWidth = aCurTexture.width;
		float aHeight = aCurTexture.height;
		
		// pixel per unit 
		float aPPU = 1.0f;
		Sprite aSprite = Sprite.Create( aCurTexture, new Rect( 0, 0, aWidth, aHeight ), new Vector2( 0.5f, 0.5f ), aPPU );
		
		mLogoImages.Add( aSprite );
	}

    /// <summary>
    /// Reads the instance stored by the most recent Awake.
    /// </summary>
    public static bool IsDone()
	{
		return _mInstance.mState == State.Done; 
	}
}
