/*
 * Turns left clicks into picks on hidden objects. While input isn't paused, each click is
 * converted to a world point, every 2D collider under it is found, and OnClick is offered to the
 * pickable ones until one accepts. A static instance lets other scripts pause or resume input
 * through ToggleInputHandling, and GetMousePos gives a cached world position of the cursor.
 */
using UnityEngine;

public class HOGInputHandler : MonoBehaviour 
{
	//-----------------------------------------
    private static HOGInputHandler              _mInstance;
    private static Vector3                      _OldMousePos;
    private static Vector3                      _MousePosInWorld;

    private bool                                mIsInitialized    = false;
	/// <summary>
	/// Starts paused. The first Update clears the pause regardless of any earlier
	/// ToggleInputHandling(false).
	/// </summary>
	private bool                                mPauseInput       = true;
	private Vector2                             mClickStartingPos = Vector2.zero;
	private bool                                mButtonPressed    = false;
    private Camera                              mCamera;

	//-----------------------------------------
	void Awake()
	{
		_mInstance = this;
	}

	//---------------------------------------------
	void Start()
	{
		AddEventHandlers();
	}

	//-------------------------------------------------
	void OnDestroy()
	{
		RemoveEventHandlers();
	}

    //--------------------------------------------------
    void Update()
    {
		if( mIsInitialized == false )
		{
			InitInputHandler();
			mIsInitialized = true;
		}

		if( mPauseInput == false )
		{
	        if( mCamera == null ) 
	        {
	            mCamera = Camera.main;
	        }

	        // Interactive HOG input
	        if (Input.GetMouseButtonDown(0))
	        {
				Vector3 mousePos2D = mCamera.ScreenToWorldPoint( Input.mousePosition );
				// A zero direction makes the cast a point test, returning every collider at the
				// click point.
				RaycastHit2D[] pHits = Physics2D.RaycastAll(new Vector2(mousePos2D.x, mousePos2D.y),Vector2.zero);
					
				if( pHits != null && pHits.Length > 0 )
				{
		            foreach( RaycastHit2D aHit in pHits )
		            {
				        if (aHit.collider.tag == "HogObjPickable")
						{
		                    HOGSceneOBJI aHOGObjScript = aHit.collider.gameObject.GetComponent<HOGSceneOBJI>();
						    // Stops at the first object whose OnClick returns true, so overlapping
						    // pickables get one pick per click.
						    if(aHOGObjScript.OnClick(aHOGObjScript,mousePos2D))
		                        break;
						}
		            }
				}

				// Counts every unpaused left click as a move, whether or not anything was hit.
				if( GameManagerIc.IsInstantiated() )
					GameManagerIc.GetPlayStats().mMoves++;
	        }
		}

		// Checked outside the pause test, so screenshots work while input is paused.
		if (Input.GetKeyDown(KeyCode.F9))
            GenMiscHelpers.TakeScreenshot( "TowerOfGod" );  
    }

	private void InitInputHandler()
	{
		mPauseInput = false;
	}

    //---------------------------------------------
    private void AddEventHandlers()
    {
    
    }

    //---------------------------------------------
    private void RemoveEventHandlers()
    {
    
    }

    //-----------------------------------------
    public static void ToggleInputHandling(bool pEnable)
    {
        _mInstance.mPauseInput = !pEnable;

    }

    //-----------------------------------------
    public static Vector3 GetMousePos()
    {
        // The world position is recomputed only when the screen position differs from the last
        // call.
        if( _OldMousePos != Input.mousePosition ) 
        {
            _OldMousePos = Input.mousePosition;
            _MousePosInWorld = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        }
        return _MousePosInWorld;
    }
}
