/*
 * Turns mouse input into board actions each frame. A press on a swappable occupied square selects
 * it. Dragging at least 20 world units away while holding picks the neighbouring square along the
 * larger axis and starts a swap through RuneSwapAndMatch. Input stays paused until the game state
 * first reaches GamePlay, and after that ToggleInputHandling can pause and resume it. Trident and
 * shuffle modes are entered through events from GameEventManagerIc and end on the next click,
 * Fire2 or Fire3 press, each queuing a used or not-used event. Static accessors expose the latest
 * world mouse position and hovered square through the single instance stored in Awake.
 */
using UnityEngine;

// Handles input from the user and direct it to the Game logic.
public class InputHandlerIc : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static methods read through it, and only GetMouseOverSquare checks it for
    /// null.
    /// </summary>
    private static InputHandlerIc _mInstance = null;

    private static Vector3 _OldMousePos = new Vector3();
    /// <summary>
    /// Latest mouse position in world space. Update refreshes it while input runs, and GetMousePos
    /// refreshes it while input is paused.
    /// </summary>
    private static Vector3 _MousePosInWorld = new Vector3();

    /// <summary>
    /// Becomes true the first time the game state is GamePlay, so InitInputHandler unpauses input
    /// only once; a later pause from ToggleInputHandling is not undone by Update.
    /// </summary>
    private bool          mIsInitialized = false;

    // input mode
    enum InputMode
    {
        Normal = 0,
        PowerTrident,
        PowerShuffle
    }

    /// <summary>
    /// True from a press that selected a swappable rune until a swap begins or the button is
    /// released; drag handling only acts while it is set.
    /// </summary>
    private bool mButtonPressed = false;
    /// <summary>
    /// World position of the press, used as the origin for measuring the drag distance.
    /// </summary>
    private Vector2 mSwapStartingPos = Vector2.zero;
    private SquareInfo mSqSelected;
    private SquareInfo mHighLighted;

    /// <summary>
    /// Power modes stay armed only until the next click on the board or the next Fire2 or Fire3
    /// press, which either spends or cancels them.
    /// </summary>
    private InputMode    mMode = InputMode.Normal;
    private SquareInfo[] mSwapping = new SquareInfo[2];
    public  RunePowerTrident mTridentPower; // assigned from the inspector
    public RunePowerShuffle mShufflePower; // assigned from the inspector
    /// <summary>
    /// Starts true, so clicks are ignored until the game first enters GamePlay.
    /// </summary>
    bool mPauseInput = true;
    private Camera mCameraMain;
    private SquareInfo mMouseOverSq;
    private void Awake()
    {
        _mInstance = this;
    }
    // Use this for initialization
    void Start ()
    {
        mCameraMain = Camera.main;
        mSqSelected.Reset();
        AddEventHandlers();
    }

    // De-initialization
    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay)
        {
            if(!mIsInitialized)
            {
                InitInputHandler();
                mIsInitialized = true;
            }
            

        }

        // Camera.main can be missing when Start runs, so it is looked up again every frame until
        // one is found.
        if(mCameraMain == null)
        {
            mCameraMain = Camera.main;
        }

        if(!mPauseInput)
        {

            // Converts the screen position to world space, so all distances below, including the
            // 20-unit drag threshold, are in world units.
            Vector3 mousePos = mCameraMain.ScreenToWorldPoint(Input.mousePosition);

            _OldMousePos = _MousePosInWorld;
            _MousePosInWorld = mousePos;




            Vector2 curMousePos = new Vector2(mousePos.x, mousePos.y);

            // A null mSquare means the cursor is off the board, which skips click, drag and
            // release handling; Fire2 and Fire3 below still run.
            SquareInfo sqInfo = BoardManager.GetSquareAt(curMousePos);
            mMouseOverSq = sqInfo;
            if (sqInfo.mSquare != null)
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    // With shuffle armed, a click anywhere on the board spends it, whatever the
                    // square holds.
                    if (mMode == InputMode.PowerShuffle)
                    {
                        mMode = InputMode.Normal;
                        GameEventManagerIc.EnqueueEvent("ShuffleUsed", "");

                    }
                    else
                    {
                        if (HelpersGame.SquareCanHaveRunes(sqInfo.mSquare))
                        {
                            if (sqInfo.mSquare.mState == SquareState.SQUARE_OCCUPIED)
                            {
                                // With trident armed, a click on an occupied rune spends it and
                                // sends that square with the event; otherwise the rune is selected
                                // for dragging if CanSwap allows.
                                if (mMode == InputMode.PowerTrident)
                                {
                                    mMode = InputMode.Normal;
                                    GameEventManagerIc.EnqueueEvent("TridentUsed", sqInfo);
                                }
                                else if (HelpersGame.CanSwap(sqInfo.mSquare))
                                {
                                    mSwapStartingPos = curMousePos;
                                    mSqSelected = sqInfo;
                                    BoardManager.SetSelection(sqInfo.mSquare, true);
                                    mButtonPressed = true;
                                }



                                // Queued for every click on an occupied rune square, including the
                                // one that spends the trident.
                                GameEventManagerIc.EnqueueEvent("ClickOnRune", "");
                            }
                            else
                            {
                                // A trident click on an empty square that can hold runes cancels
                                // the power instead of spending it.
                                if (mMode == InputMode.PowerTrident)
                                {
                                    mMode = InputMode.Normal;
                                    GameEventManagerIc.EnqueueEvent("TridentNotUsed", "");
                                }

                            }
                        }
                        else
                        {
                            if (mMode == InputMode.PowerTrident)
                            {
                                mMode = InputMode.Normal;
                                GameEventManagerIc.EnqueueEvent("TridentNotUsed", "");
                            }
                            else if (mMode == InputMode.PowerShuffle)
                            {
                                mMode = InputMode.Normal;
                                GameEventManagerIc.EnqueueEvent("ShuffleNotUsed", "");
                            }
                        }

                    }
                }
                else if (Input.GetButton("Fire1"))
                {
                    // Drag-to-swap runs only in these four play modes; in the others a press only
                    // selects.
                    if (PlayHandler.GetPlayMode() == GameTypes.RUNE8 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE2 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE_ANY || PlayHandler.GetPlayMode() == GameTypes.MATCH3_PUZZLE)
                    {
                        if (mButtonPressed)
                        {
                            Vector2 dist = curMousePos - mSwapStartingPos;
                            Vector2 tempDist = dist;

                            // Example: a press at (0,0) and a drag to (-25,8) gives a magnitude of
                            // about 26.2, which is at least 20, and |x|=25 ≥ |y|=8, so the target
                            // column becomes X-1. Below 20, sqInfo stays the square under the
                            // cursor, and that square is still offered to CanSwap.
                            if (dist.magnitude >= 20.0f)
                            {
                                if (dist.x < 0.0f)
                                {
                                    dist.x = -dist.x;
                                }
                                if (dist.y < 0.0f)
                                {
                                    dist.y = -dist.y;
                                }

                                int newSquareX = mSqSelected.mX;
                                int newSquareY = mSqSelected.mY;

                                // Equal horizontal and vertical distances count as a horizontal
                                // drag.
                                if (dist.x >= dist.y) // x is greater
                                {
                                    if (tempDist.x < 0.0f) // left
                                    {
                                        newSquareX--;
                                    }
                                    else
                                    {
                                        newSquareX++;
                                    }

                                }
                                else
                                {
                                    // A drag toward negative world y raises the row index, and a
                                    // drag toward positive y lowers it.
                                    if (tempDist.y < 0.0f) // up
                                    {
                                        newSquareY++;
                                    }
                                    else
                                    {
                                        newSquareY--;
                                    }
                                }

                                sqInfo = BoardManager.GetSquareAt(newSquareX, newSquareY);
                            }



                            // Once a swap begins, the flag is cleared, so holding the button
                            // cannot start a second swap until a new press.
                            if (sqInfo.mSquare != null && RuneSwapAndMatch.CanSwap(mSqSelected, sqInfo))
                            {
                                RuneSwapAndMatch.BeginSwap(mSqSelected, sqInfo);

                                mSwapping[0] = mSqSelected;
                                mSwapping[1] = sqInfo;

                                BoardManager.SetSelection(mSqSelected.mSquare, false);
                                mSqSelected.Reset();

                                mButtonPressed = false;
                            }
                        }
                    }
                }
                else
                {
                    // On release in the drag modes, the highlight and the selection are cleared;
                    // in other modes the selection stays after release.
                    if (PlayHandler.GetPlayMode() == GameTypes.RUNE8 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE2 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE_ANY || PlayHandler.GetPlayMode() == GameTypes.MATCH3_PUZZLE)
                    {
                        if (mButtonPressed)
                        {
                            BoardManager.SetSelection(mSqSelected.mSquare, false);
                        }
                    
                        mButtonPressed = false;
                        mSqSelected.Reset();
                    }
                }


            }

            // Fire2 cancels whichever power is armed; with none armed, it calls ActivateTrident.
            if (Input.GetButtonDown("Fire2"))
            {

                if (mMode == InputMode.PowerTrident)
                {
                    mMode = InputMode.Normal;
                    GameEventManagerIc.EnqueueEvent("TridentNotUsed", "");
                }
                else if (mMode == InputMode.PowerShuffle)
                {
                    mMode = InputMode.Normal;
                    GameEventManagerIc.EnqueueEvent("ShuffleNotUsed", "");
                }
                else
                {
                    mTridentPower.ActivateTrident();
                }
            }

            // Same as Fire2, but with none armed it calls ActivateShuffle.
            if (Input.GetButtonDown("Fire3"))
            {

                if (mMode == InputMode.PowerTrident)
                {
                    mMode = InputMode.Normal;
                    GameEventManagerIc.EnqueueEvent("TridentNotUsed", "");
                }
                else if (mMode == InputMode.PowerShuffle)
                {
                    mMode = InputMode.Normal;
                    GameEventManagerIc.EnqueueEvent("ShuffleNotUsed", "");
                }
                else
                {
                    mShufflePower.ActivateShuffle();
                }
            }
        }


        // Checked outside the pause test, so F1 works even while input is paused.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            GenMiscHelpers.TakeScreenshot("Tog1");
        }
    }

    void InitInputHandler()
    {

        mPauseInput = false;


    }

    /// <summary>
    /// Called in Start and undone in OnDestroy with the same delegate, so the manager stops calling
    /// a destroyed handler.
    /// </summary>
    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("TridentButtonClicked", GameEventHandler);
        GameEventManagerIc.AddHandler("ShuffleButtonClicked", GameEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("TridentButtonClicked", GameEventHandler);
        GameEventManagerIc.RemoveHandler("ShuffleButtonClicked", GameEventHandler);
    }

    /// <summary>
    /// Only arms a mode; spending or cancelling it happens in Update.
    /// </summary>
    private void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "TridentButtonClicked")
        {
            mMode = InputMode.PowerTrident;
        }
        else if (pEvent.mEventType == "ShuffleButtonClicked")
        {
            mMode = InputMode.PowerShuffle;
        }
    }


    /// <summary>
    /// Requires an instance to have run Awake, since the instance field is read directly.
    /// </summary>
    public static void ToggleInputHandling(bool pEnable)
    {
        _mInstance.mPauseInput = !pEnable;
    }



    /// <summary>
    /// Returns the position for the current mouse/touch position.
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetMousePos()
    {
        // While paused, Update stops refreshing the position, so it is recomputed here; while
        // running, the value from the last Update is returned.
        if (_mInstance. mPauseInput)
        {
            if (_mInstance.mCameraMain == null)
            {
                _mInstance.mCameraMain = Camera.main;
            }

            _OldMousePos = Input.mousePosition;
            _MousePosInWorld = _mInstance.mCameraMain.ScreenToWorldPoint(Input.mousePosition);
        }
        return _MousePosInWorld;
    }

    public static SquareInfo GetMouseOverSquare()
    {
        if (_mInstance != null)
        {
            return _mInstance.mMouseOverSq;
        }

        // With no handler instance, returns a null square with coordinates -1,-1.
        return new SquareInfo(null, -1, -1);
    }
}
