// Stand-in for the jigsaw kit: PuzzleController cuts a picture into pieces, scatters them, drags and snaps them.
using UnityEngine;

public enum PuzzleState { None, RotatePiece, DragPiece, ReturnPiece, DropPiece, PuzzleAssembled }

public class PuzzleController : MonoBehaviour
{
	public Sprite image;
	public int cols = 4, rows = 4;
	public Vector2 pieceSize = new Vector2(128, 128);
	public float snapDistance = 40;
	public bool invertedRules;

	private Transform[] mPieces;
	private bool[] mPlaced;
	private int mCurrent = -1;
	private Vector3 mGrabOffset;
	private bool mActive;

	// The pieces are children "Piece_ROW_COL" (SpriteRenderer + BoxCollider2D); piece i's place is Home(i) in local space.
	void Awake()
	{
		mPieces = new Transform[cols * rows];
		mPlaced = new bool[mPieces.Length];
		for (int i = 0; i < mPieces.Length; i++)
		{
			GameObject lPiece = new GameObject("Piece_" + i / cols + "_" + i % cols);
			lPiece.transform.SetParent(transform, false);
			lPiece.transform.localPosition = Home(i);
			lPiece.AddComponent<SpriteRenderer>().sprite = image;
			lPiece.AddComponent<BoxCollider2D>().size = pieceSize;
			mPieces[i] = lPiece.transform;
		}
	}

	Vector3 Home(int i) => new Vector3((i % cols - (cols - 1) / 2f) * pieceSize.x, ((rows - 1) / 2f - i / cols) * pieceSize.y, 0);

	// Shows the assembled picture.
	public void Prepare()
	{
		for (int i = 0; i < mPieces.Length; i++)
		{
			mPieces[i].gameObject.SetActive(true);
			mPieces[i].localPosition = Home(i);
			mPlaced[i] = false;
		}
		mCurrent = -1;
		mActive = false;
	}

	public void DecomposePuzzle()
	{
		foreach (Transform lPiece in mPieces)
			lPiece.localPosition = new Vector3(Random.Range(-1f, 1f) * cols * pieceSize.x, Random.Range(-0.75f, 0.75f) * rows * pieceSize.y, 0);
	}

	public void SetPiecesActive(bool pActive)
	{
		foreach (Transform lPiece in mPieces) lPiece.gameObject.SetActive(pActive);
		mActive = pActive;
	}

	public Transform GetCurrentPiece() => mCurrent < 0 ? null : mPieces[mCurrent];

	public bool IsAssembled() => System.Array.TrueForAll(mPlaced, p => p);

	// A press on a loose piece picks it up, holding drags it, releasing near its place snaps it there.
	public PuzzleState ProcessPuzzle(Vector3 pPointer, bool pDown, float pRotation)
	{
		if (!mActive) return PuzzleState.None;
		if (mCurrent < 0)
		{
			if (IsAssembled()) return PuzzleState.PuzzleAssembled;
			if (!pDown) return PuzzleState.None;
			for (int i = mPieces.Length - 1; i >= 0; i--)
				if (!mPlaced[i] && mPieces[i].GetComponent<Collider2D>().OverlapPoint(pPointer))
				{
					mCurrent = i;
					mGrabOffset = mPieces[i].position - pPointer;
					return PuzzleState.DragPiece;
				}
			return PuzzleState.None;
		}
		mPieces[mCurrent].position = pPointer + mGrabOffset;
		if (pDown) return PuzzleState.None;
		int lIx = mCurrent;
		mCurrent = -1;
		if (Vector3.Distance(mPieces[lIx].localPosition, Home(lIx)) > snapDistance) return PuzzleState.DropPiece;
		mPieces[lIx].localPosition = Home(lIx);
		mPlaced[lIx] = true;
		return PuzzleState.ReturnPiece;
	}
}
