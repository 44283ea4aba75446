/*
 * Turns an Escape key press or a left or middle mouse click into a CutsceneButtonPress event while
 * input is not paused.
 */
using UnityEngine;

public class CutsceneInputHandler : MonoBehaviour
{
    bool mPauseInput = true;
    bool mIsInitialized = false;

    private void Start()
    {
        AddEventHandlers();
    }
    
    private void OnDestroy()
    {
        RemoveEventHandlers();
    }

    private void Update()
    {
        // The first Update clears the pause, so a ToggleInputHandling(false) made before then is
        // undone.
        if ( !mIsInitialized )
        {
            InitInputHandler();
            mIsInitialized = true;
        }

        if ( !mPauseInput )
        {
            if ( Input.GetKeyDown( KeyCode.Escape ) || Input.GetMouseButtonDown( 0 ) || Input.GetMouseButtonDown( 2 ) )
            {
                GameEventManagerIc.EnqueueEvent( "CutsceneButtonPress", 0 );
            }
        }
    }

    void InitInputHandler()
    {
        mPauseInput = false;
    }

    private void AddEventHandlers()
    {

    }

    private void RemoveEventHandlers()
    {

    }

    /// <summary>
    /// True resumes input, false pauses it.
    /// </summary>
    public void ToggleInputHandling( bool pEnable )
    {
        mPauseInput = !pEnable;
    }
}
