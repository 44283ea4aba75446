using UnityEngine;

/// <summary>
/// Builds the 19 x 14 grid of squares of the current level and keeps it: the runtime square flags
/// that falls and flips read, the flips and their events, special squares and rune locks. Rows count
/// downwards from the top. The static methods reach the scene's single instance set in Awake.
/// </summary>
public class BoardManager : MonoBehaviour
{
	public enum State
	{
		None,
		RunesAnimatingIn,
		Playing,
		Removing
	}

	static BoardManager _mInstance;

	public GameObject SquarePrefab;
	public Vector2 SquareSize = new Vector2(64f, 64f);
	/// <summary>
	/// The tile image of each square type, indexed by SquareType; null shows nothing.
	/// </summary>
	public Sprite[] SquareSprites;
	public Sprite[] SquareShineSprites;

	Square[,] mBoardGrid;
	State mState = State.None;

	void Awake()
	{
		_mInstance = this;
	}

	void Start()
	{
		// "RuneLockFilled" comes from the rune-lock filler prefab (EffectUnlockRune.EventToFireOnEnd).
		GameEventManagerIc.AddHandler("RuneLockFilled", BoardEventHandler);
		GameEventManagerIc.AddHandler("StartRemoveBoard", BoardEventHandler);
	}

	void OnDestroy()
	{
		GameEventManagerIc.RemoveHandler("RuneLockFilled", BoardEventHandler);
		GameEventManagerIc.RemoveHandler("StartRemoveBoard", BoardEventHandler);
	}

	void Update()
	{
		if (mState == State.None)
		{
			// RuneSpawner fills the board once it exists and drops the runes in while the state is
			// RunesAnimatingIn.
			if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay)
			{
				BuildBoard();
				mState = State.RunesAnimatingIn;
			}
		}
		else if (mState == State.RunesAnimatingIn && RuneSpawner.GetState() == RuneSpawner.State.Playing)
		{
			mState = State.Playing;
		}

		if (mBoardGrid != null)
		{
			CleanUpSquares(true);
		}
	}

	/// <summary>
	/// The level's square data is row-major, y * 19 + x. The board is centred on this object.
	/// </summary>
	void BuildBoard()
	{
		LevelData lLevelData = PlayHandler.GetLevelData();
		mBoardGrid = new Square[14, 19];

		for (int y = 0; y < 14; y++)
		{
			for (int x = 0; x < 19; x++)
			{
				SquareProps lProps = lLevelData.mSquareData[y * 19 + x];
				Square lSquare = Instantiate(SquarePrefab, transform).GetComponent<Square>();
				lSquare.name = string.Format("Square_{0}_{1}", y, x);
				lSquare.transform.localPosition = new Vector3((x - 9) * SquareSize.x, (6.5f - y) * SquareSize.y, 0f);
				lSquare.InitRenderers();
				lSquare.Setup(y, x, lProps.mSquareType, lProps.mProperties, SquareShineSprites);
				lSquare.ShineDisplay.SetAlpha(0f);
				// Locks count runes of this id; holy-water locks take rune 6. Special squares
				// fire every mLockRuneCount hits.
				lSquare.mSquareData.mLockRuneType = lProps.mSquareType == SquareType.LOCK_HOLY_WATER ? 6 : lProps.mUnlockRuneID;
				lSquare.mSquareData.mLockRuneCount = lProps.mUnlockCount;
				lSquare.mInitialized = true;
				lSquare.mAllowHighlight = true;
				SetSquareSprites(lSquare);
				mBoardGrid[y, x] = lSquare;
			}
		}

		UpdateSquareFlags();
		UpdateSquareFill();
	}

	/// <summary>
	/// Chains and the star-essence cover lie over the tile beneath them; special squares show
	/// their image on the rune layer over a blocked tile; a lock shows its rune and the count left.
	/// </summary>
	void SetSquareSprites(Square pSquare)
	{
		SquareType lType = pSquare.mType;
		Sprite lBase = SquareSprites[(int)lType];
		Sprite lMiddle = null;
		Sprite lCover = null;
		bool lIsLock = lType == SquareType.LOCK_RUNE_NORMAL || lType == SquareType.LOCK_HOLY_WATER;

		if (lType == SquareType.STICKY || lType == SquareType.STICKY_TWICE)
		{
			lCover = lBase;
			lBase = SquareSprites[(int)SquareType.COVERED];
		}
		else if (lType == SquareType.STAR_ESSENCE_COVERED)
		{
			lCover = lBase;
			lBase = SquareSprites[(int)SquareType.STAR_ESSENCE];
		}
		else if (lIsLock)
		{
			lMiddle = RuneSpawner.GetRuneSpriteArray(pSquare.mSquareData.mLockRuneType)[0];
		}
		else if (HelpersGame.SquareHasFlipEffect(lType) || (lType >= SquareType.ACHILLES_HEEL_UP && lType <= SquareType.ACHILLES_HEEL_LEFT))
		{
			lMiddle = lBase;
			lBase = SquareSprites[(int)SquareType.BLOCKED];
		}

		pSquare.SetSprites(lBase, lMiddle, lCover, null, null);
		pSquare.ObjUnlockTest.SetActive(lIsLock);
		pSquare.mTextCounter.text = pSquare.mSquareData.mLockRuneCount.ToString();
	}

	/// <summary>
	/// Keeps the level's bits (1 exit, 2 spawner, 4 holy-water spawner) and sets from the current
	/// type: 32 holds runes, 128 a fall stops here (chains catch runes), 256 flips when its rune is
	/// matched.
	/// </summary>
	void UpdateSquareFlags()
	{
		foreach (Square lSquare in mBoardGrid)
		{
			lSquare.mFlags &= 7u;
			if (HelpersGame.SquareCanHaveRunes(lSquare))
			{
				lSquare.mFlags |= 32u;
				if (HelpersGame.SquareIsUnFlipped(lSquare.mType))
				{
					lSquare.mFlags |= 256u;
				}
			}
			if (lSquare.mType == SquareType.STICKY || lSquare.mType == SquareType.STICKY_TWICE)
			{
				lSquare.mFlags |= 128u;
			}
		}
	}

	/// <summary>
	/// Flag 64: runes reach the square straight down from a spawner. It is a spawner itself, or the
	/// square above has 64 and lets runes through.
	/// </summary>
	void UpdateSquareFill()
	{
		for (int y = 0; y < 14; y++)
		{
			for (int x = 0; x < 19; x++)
			{
				Square lSquare = mBoardGrid[y, x];
				lSquare.mFlags &= ~64u;
				if (lSquare.IsFlagSet(32) && (lSquare.IsFlagSet(2) || lSquare.IsFlagSet(4) ||
					(y > 0 && mBoardGrid[y - 1, x].CanBeFilledFromTop() && !mBoardGrid[y - 1, x].IsFlagSet(128))))
				{
					lSquare.mFlags |= 64u;
				}
			}
		}
	}

	/// <summary>
	/// Incoming squares become occupied when their timer runs out, or at once when pUseTimers is
	/// false; then outgoing squares also become empty at once (Square counts their timers itself).
	/// </summary>
	void CleanUpSquares(bool pUseTimers)
	{
		foreach (Square lSquare in mBoardGrid)
		{
			if (lSquare.mState == SquareState.SQUARE_INCOMING)
			{
				lSquare.mStateChangeTimer -= Time.deltaTime;
				if (!pUseTimers || lSquare.mStateChangeTimer <= 0f)
				{
					lSquare.mState = SquareState.SQUARE_OCCUPIED;
				}
			}
			else if (lSquare.mState == SquareState.SQUARE_OUTGOING && !pUseTimers)
			{
				lSquare.mState = SquareState.SQUARE_EMPTY;
			}
		}
	}

	/// <summary>
	/// Peels one layer. The events carry the type before the flip; SquareFlippedClear follows when
	/// the square is cleared.
	/// </summary>
	bool Flip(Square pSquare)
	{
		SquareType lOldType = pSquare.mType;
		Sprite[] lSprites = pSquare.GetSprites();
		if (!pSquare.FlipSquare())
		{
			return false;
		}

		SetSquareSprites(pSquare);
		UpdateSquareFlags();
		UpdateSquareFill();

		GameEventManagerIc.EnqueueEvent("SquareFlipped", new object[] { lOldType, lSprites, pSquare.gameObject });
		if (pSquare.mType == SquareType.CLEARED)
		{
			GameEventManagerIc.EnqueueEvent("SquareFlippedClear", new object[] { lOldType, pSquare });
		}

		// With every holy-water lock open, holy-water spawners turn into plain ones (RuneSpawner).
		if (lOldType == SquareType.LOCK_HOLY_WATER && FindSquare(SquareType.LOCK_HOLY_WATER, -1) == null)
		{
			GameEventManagerIc.EnqueueEvent("HolyWaterLocksAllUnlocked", "");
		}

		return true;
	}

	/// <summary>
	/// The first square of the type, in row order; with pRuneId >= 0 also of that lock rune.
	/// </summary>
	Square FindSquare(SquareType pType, int pRuneId)
	{
		foreach (Square lSquare in mBoardGrid)
		{
			if (lSquare.mType == pType && (pRuneId < 0 || lSquare.mSquareData.mLockRuneType == pRuneId))
			{
				return lSquare;
			}
		}

		return null;
	}

	void BoardEventHandler(GameEventIc pEvent)
	{
		if (pEvent.mEventType == "RuneLockFilled")
		{
			// A rune flown into its lock. Fillers that arrive after the lock opened find none.
			int lRuneId = (int)pEvent.mEventData;
			Square lSquare = FindSquare(lRuneId == 6 ? SquareType.LOCK_HOLY_WATER : SquareType.LOCK_RUNE_NORMAL, lRuneId);
			if (lSquare == null)
			{
				return;
			}

			lSquare.mSquareData.mLockRuneCount--;
			lSquare.mTextCounter.text = lSquare.mSquareData.mLockRuneCount.ToString();
			if (lSquare.mSquareData.mLockRuneCount > 0)
			{
				GameEventManagerIc.EnqueueEvent("ShowRuneLockUnlocking", new object[] { lSquare.transform.position });
			}
			else
			{
				FlipSquare(lSquare);
			}
		}
		else if (pEvent.mEventType == "StartRemoveBoard")
		{
			mState = State.Removing;
			foreach (Square lSquare in mBoardGrid)
			{
				LeanTween.alpha(lSquare.gameObject, 0f, 0.5f).setDelay(0.5f);
			}
			LeanTween.delayedCall(1f, () =>
			{
				gameObject.SetActive(false);
			});
		}
	}

	public static Square[,] GetBoardGrid()
	{
		return _mInstance.mBoardGrid;
	}

	public static State GetBoardState()
	{
		return _mInstance.mState;
	}

	public static void PlaceRuneAt(int pY, int pX, Rune pRune, bool pInComing, float pTimer)
	{
		_mInstance.mBoardGrid[pY, pX].SetRune(pRune, pInComing, pTimer);
	}

	public static void RemoveRuneAt(int pY, int pX, bool pOutGoing, float pTimer)
	{
		_mInstance.mBoardGrid[pY, pX].RemoveRune(pOutGoing, pTimer);
	}

	public static Vector2 GetSquareSize()
	{
		return _mInstance.SquareSize;
	}

	public static void UpdateSquareFlagsDo()
	{
		_mInstance.UpdateSquareFlags();
	}

	public static void UpdateSquareFillDo()
	{
		_mInstance.UpdateSquareFill();
	}

	public static void CleanUpSquaresDo(bool pUseTimers)
	{
		_mInstance.CleanUpSquares(pUseTimers);
	}

	/// <summary>
	/// The square under a world position; mSquare is null off the board or before it is built.
	/// </summary>
	public static SquareInfo GetSquareAt(Vector2 pPos)
	{
		Vector3 lCentre = _mInstance.transform.position;
		Vector2 lSize = _mInstance.SquareSize;
		return GetSquareAt(Mathf.FloorToInt((pPos.x - lCentre.x) / lSize.x + 9.5f),
			Mathf.FloorToInt(7f - (pPos.y - lCentre.y) / lSize.y));
	}

	/// <summary>
	/// Takes column then row.
	/// </summary>
	public static SquareInfo GetSquareAt(int pX, int pY)
	{
		if (_mInstance.mBoardGrid == null || pX < 0 || pY < 0 || pX >= 19 || pY >= 14)
		{
			SquareInfo lNone = new SquareInfo();
			lNone.Reset();
			return lNone;
		}

		return new SquareInfo(_mInstance.mBoardGrid[pY, pX], pY, pX);
	}

	/// <summary>
	/// The selected rune grows a little, unless its square keeps runes from pulsing.
	/// </summary>
	public static void SetSelection(Square pSquare, bool pSelected)
	{
		if (pSquare.mRune != null && pSquare.mRune.mRuneData.mCanPulseSize)
		{
			LeanTween.scale(pSquare.mRune.gameObject, Vector3.one * (pSelected ? 1.2f : 1f), 0.1f);
		}
	}

	public static bool FlipSquare(Square pSquare)
	{
		return HelpersGame.SquareCanBeFlipped(pSquare.mType) && _mInstance.Flip(pSquare);
	}

	/// <summary>
	/// A hit from direction pDir (0 up, 1 right, 2 down, 3 left); an Achilles heel square gives way
	/// only from its weak side. Returns false when nothing was peeled.
	/// </summary>
	public static bool FlipSquare(Square pSquare, int pDir)
	{
		return HelpersGame.SquareCanBeFlipped(pSquare.mType, pDir) && _mInstance.Flip(pSquare);
	}

	/// <summary>
	/// Counts a hit on a special square; when it fires it jumps and its effect is applied.
	/// </summary>
	public static void SquareUpdateSpecial(Square pSquare)
	{
		if (pSquare.UpdateSpecial())
		{
			pSquare.ShowSpecial();
			GameEventManagerIc.EnqueueEvent("ShowVfxBombExplosion", new object[] { pSquare.transform.position });
			GameEventManagerIc.EnqueueEvent("ApplyTileEffect", new object[] { pSquare.mType, pSquare });
		}
	}

	/// <summary>
	/// World position of the first lock of that type for rune pRuneId.
	/// </summary>
	public static bool GetPosOfSquareType(SquareType pType, int pRuneId, out Vector3 pPos)
	{
		Square lSquare = _mInstance.FindSquare(pType, pRuneId);
		pPos = lSquare != null ? lSquare.transform.position : Vector3.zero;
		return lSquare != null;
	}

	public static bool GetPosOfSquareType(SquareType pType, out Vector3 pPos)
	{
		return GetPosOfSquareType(pType, -1, out pPos);
	}

	public static Vector3 GetBoardCentrePos()
	{
		return _mInstance.transform.position;
	}
}
