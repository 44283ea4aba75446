/*
 * Runs one jigsaw minigame board. Init shows the chosen puzzle and tweens the board in from
 * off-screen, then starts that puzzle. When the pieces are ready, the puzzle calls the static
 * AnimFinished, which sets mInit so Update starts handling input. Each frame, Update works out a
 * pointer-down state and feeds it, with the pointer position, to the puzzle controller; it then
 * reacts to the returned PuzzleState with events and piece effects. Winning, losing and skipping
 * set mGameFinished, report to MiniGameManager and run RemoveBoard, which animates the board away
 * and destroys it.
 */
using System.Collections;
using UnityEngine;

public class JigsawBoardManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake so the static methods can reach the board; if several boards exist, the
	/// last one to wake is kept.
	/// </summary>
	private static JigsawBoardManager mInstance;
	public Camera mCamera;
	public PuzzleParent[] mAllPuzzles;
	public SpriteRenderer mSelfBackground;

	private bool mGameFinished;
	private bool mInit;
	private int mActivePuzzle;
	/// <summary>
	/// Counts placements in a row without a drop; a DropPiece resets it to 0.
	/// </summary>
	private int mContinuousJigsawPlaced;

	private void Awake()
	{
		mInstance = this;
	}

	private void Start()
	{
		AddEventHandlers();
	}

	private void OnDestroy()
	{
		RemoveEventHandlers();
	}

	public void Init(int pIx)
	{
		mActivePuzzle = pIx;
		mAllPuzzles[mActivePuzzle].gameObject.SetActive(true);
		// The board starts rotated 180°, at 0.2 scale and at (1280, -900), the same point
		// RemoveBoard sends it back to. All three tweens then run for 0.8 s after a 0.5 s delay.
		transform.Rotate(0, 0, 180);
		transform.localScale = new Vector3(0.2f, 0.2f, 1);
		transform.position = new Vector3(1280, -900, 0);
		LeanTween.scale(gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.rotateZ(gameObject, 0, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.moveLocal(gameObject, new Vector3(0, -30, 0), 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f).setOnComplete(delegate ()
		{
			StartCoroutine(mAllPuzzles[mActivePuzzle].StartPuzzle());
		});
		GameEventManagerIc.EnqueueEvent("BoardSlidingIn", 0.1f);
	}

	private void Update()
	{
		if (mGameFinished || !mInit || MiniGameManager.IsPaused())
		{
			return;
		}
		/**
		 * mouse/touch down/up state
		 * */
		var lPiece = mAllPuzzles[mActivePuzzle].mPuzzleController.GetCurrentPiece();

		var lMouseDown = Input.GetMouseButtonDown(0);
		// While a piece is held, down stays true until the button is released. With no piece held,
		// down is true only on the frame the button is pressed.
		var down = lPiece != null;
		if (!down)
		{
			down = lMouseDown;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			down = false;
		}

		// The rotation input is always 0, because GetRotationDirection returns a constant.
		switch (mAllPuzzles[mActivePuzzle].mPuzzleController.ProcessPuzzle(GetPointerPosition(), down, GetRotationDirection()))
		{
			case PuzzleState.None: return;
			case PuzzleState.RotatePiece: return;
			case PuzzleState.DragPiece:
				GameEventManagerIc.EnqueueEvent("JigsawPieceDragged");
				// The piece is read again here, because lPiece was null if the drag only began in
				// this call.
				lPiece = mAllPuzzles[mActivePuzzle].mPuzzleController.GetCurrentPiece();
				lPiece.transform.gameObject.GetComponent<JigsawPiece>().ToggleElevate(true);
				return;
			case PuzzleState.ReturnPiece:
				mContinuousJigsawPlaced++;
				// Three placements in a row show popup 1, four show popup 2, and six show popup 3.
				if (mContinuousJigsawPlaced == 2)
				{
					GameEventManagerIc.EnqueueEvent("PopUpText", 1);
				}
				else if (mContinuousJigsawPlaced == 4)
				{
					GameEventManagerIc.EnqueueEvent("PopUpText", 2);
				}
				else if (mContinuousJigsawPlaced == 6)
				{
					GameEventManagerIc.EnqueueEvent("PopUpText", 3);
				}
				GameEventManagerIc.EnqueueEvent("JigsawPiecePlaced");
				// lPiece is the piece held before ProcessPuzzle ran, which is the piece just
				// placed.
				var lJigsaw = lPiece.transform.gameObject.GetComponent<JigsawPiece>();
				lJigsaw.ToggleShadow(false);
				lJigsaw.ToggleElevate(false);
				lJigsaw.Flash(2, 0.2f);
				return;
			case PuzzleState.DropPiece:
				mContinuousJigsawPlaced = 0;
				lPiece.transform.gameObject.GetComponent<JigsawPiece>().ToggleElevate(false);
				GameEventManagerIc.EnqueueEvent("JigsawPieceDropped");
				return;
			case PuzzleState.PuzzleAssembled:
				Won();
				return;
		}
	}

	public int GetPuzzleNum()
	{
		if (mAllPuzzles != null) return mAllPuzzles.Length;
		return 0;
	}

	public void Won()
	{
		mGameFinished = true;
		StartCoroutine(WinAnimation());
	}

	public void Lost()
	{
		// If the puzzle is already assembled when time runs out, the result counts as a win.
		if (mAllPuzzles[mActivePuzzle].mPuzzleController.IsAssembled())
		{
			Won();
			return;
		}
		mGameFinished = true;
		MiniGameManager.GameEnded(false);
		StartCoroutine(RemoveBoard());
		Debug.Log("Lost");
	}

	private IEnumerator WinAnimation()
	{
		MiniGameManager.GameEnded(true);
		mAllPuzzles[mActivePuzzle].PuzzleWon();
		// After a win the board leaves 1.5 s later, plus the 2 s wait at the start of RemoveBoard.
		yield return new WaitForSeconds(1.5f);
		GameEventManagerIc.EnqueueEvent("JigsawGameCleared");
		StartCoroutine(RemoveBoard());
	}

	private IEnumerator RemoveBoard()
	{
		yield return new WaitForSeconds(2);
		var pAnimTime = 1.8f;
		var pFinalScale = 0.2f;
		var pLocalRotate = 0.9f;
		GameEventManagerIc.EnqueueEvent("SfxRemoveBoard");
		LeanTween.scale(gameObject, new Vector3(pFinalScale, pFinalScale, 1), pAnimTime).setEase(LeanTweenType.easeInQuad);
		// Spins two full turns (-720°) over 1.8 + 0.9 = 2.7 s.
		LeanTween.rotateAroundLocal(gameObject, Vector3.forward, -720, pAnimTime + pLocalRotate).setEase(LeanTweenType.easeInQuad);
		LeanTween.moveLocal(gameObject, new Vector3(1280, -900, 0), pAnimTime).setEase(LeanTweenType.easeInCubic);
		yield return new WaitForSeconds(pAnimTime);
		GameEventManagerIc.EnqueueEvent("FinishedRemoveBoard");
		Destroy(gameObject);
	}

	/**
	 * mouse coordinates to world
	 * */
	private static Vector3 GetPointerPosition()
	{
		// Static, so it reads the camera through mInstance.
		return mInstance.mCamera.ScreenToWorldPoint(Input.mousePosition);
	}

	private float GetRotationDirection()
	{
		return 0;
	}

	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("SkipMinigame", JigsawEventHandler);
	}

	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("SkipMinigame", JigsawEventHandler);
	}

	private void JigsawEventHandler(GameEventIc pEvent)
	{
		// Skipping only counts while the game is running, so a finished game does not run Won a
		// second time.
		if (pEvent.mEventType == "SkipMinigame" && !mGameFinished)
		{
			Won();
		}
	}

	public static void AnimFinished()
	{
		// Lets Update start processing input.
		mInstance.mInit = true;
		GameEventManagerIc.EnqueueEvent("ShowMiniGameHelpIfRequired", "Jigsaw");
		GameEventManagerIc.EnqueueEvent("PlaySfxLevelStart");
	}
}
