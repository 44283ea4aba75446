/*
 * Runs the swap-and-match flow for the rune board through a state machine in Update. A swap goes
 * from Normal to Swapping, waits SwapTime, and then reaches MatchTest. MatchTest goes to Matching,
 * which applies matches and commits the swap, or to SwappingBack, which animates the runes home;
 * both end back in Normal. The static entry points all go through the one instance stored in
 * Awake. CanSwap and BeginSwap start a player swap, and TryAMatch scans the rows and columns
 * around the destination. SetRuneStatus, ApplyMatch and FlipSquares act on the matched squares.
 * While in Normal, AutoMatch periodically sweeps the whole grid, and FindMatchForPlayer tries
 * candidate swaps without committing them.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneSwapAndMatch : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake and dereferenced by every static method, so those methods need Awake to
    /// have run first.
    /// </summary>
    static RuneSwapAndMatch _mInstance;
	public BoardManager Board;
	public RuneSpawner Runes;
	public GameObject SquarePrefab;
	public float SwapTime = 0.3f;

	enum State
	{
		Normal,
		Swapping,
		MatchTest,
		Matching,
		SwappingBack,
	};

	/// <summary>
	/// Turned on by Init for four play modes and cleared again by _InitialSetup; nothing else
	/// changes it.
	/// </summary>
	bool mAutoMatch = false;
	/// <summary>
	/// Init is deferred until PlayHandler reports GamePlay; _InitialSetup clears this flag, so Init
	/// runs again on the next GamePlay frame.
	/// </summary>
	bool mInitialized = false;
	State mState = State.Normal;
	/// <summary>
	/// Counts down in Swapping, Matching and SwappingBack; its starting value is set by whichever
	/// step enters that state.
	/// </summary>
	float mStateTimer = 0;
    float mAutoMatchTimer = 0;
	/// <summary>
	/// Filled by BeginSwap with the first square at index 0 and the second at index 1, then read by
	/// MatchTest, Matching and UndoSwap.
	/// </summary>
	SquareInfo[] mSwappingRuneSquares = new SquareInfo[2];
	/// <summary>
	/// Index 0 holds the rune of square 0 tested at square 1's position, and index 1 the reverse.
	/// </summary>
	RuneMatchResult[] mMatchResults = new RuneMatchResult[2];
    /// <summary>
    /// Auto-matching runs only while this is zero or below, so every ToggleAutoMatch(false) needs a
    /// matching ToggleAutoMatch(true) before it resumes.
    /// </summary>
    int mCounterDisables = 0;
    /// <summary>
    /// Grows only while in Normal and is zeroed when a swap is kept, so it measures idle time since
    /// the last kept swap.
    /// </summary>
    float mTimerManualMatch = 0;

	void Awake()
	{
        _mInstance = this;
	}

	/// <summary>
	/// Puts every field back to its starting values, so Update re-runs Init and the state machine
	/// starts from Normal.
	/// </summary>
	void _InitialSetup()
	{
        mState = State.Normal;
		mInitialized = false;
		mSwappingRuneSquares = new SquareInfo[2];
		mMatchResults = new RuneMatchResult[2];
		mAutoMatch = false;
		mStateTimer = 0;
        mAutoMatchTimer = 0;
        mCounterDisables = 0;
        mTimerManualMatch = 0;

        // The arrays are freshly allocated just above, and each entry is reset in place so it
        // starts cleared.
        for (int i = 0; i < mSwappingRuneSquares.Length; i++ )
        {
            mSwappingRuneSquares[i].Reset();
        }

        for (int i = 0; i < mMatchResults.Length; i++ )
        {
            mMatchResults[i].Reset();
        }
	}

	/// <summary>
	/// Only one state branch runs each frame, and every transition returns at once, so the new
	/// state does its work from the next frame on.
	/// </summary>
	void Update()
	{
		if (!mInitialized)
		{
			if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay)
			{
				Init();
				mInitialized = true;
			}
		}

		// The countdown was started by BeginSwap at SwapTime, which matches the length of the swap
		// animation.
		if (mState == State.Swapping)
		{
			mStateTimer -= Time.deltaTime;
			if (mStateTimer <= 0)
			{
				mState = State.MatchTest;
				return;
			}
		}
		else
		{
			if (mState == State.MatchTest)
			{
				{
					// Both tests run before SwapMatchedRunes moves anything in the grid, so each
					// rune is scanned as if it already sat on the other square.
					mMatchResults[0] = TryAMatch(mSwappingRuneSquares[0], mSwappingRuneSquares[1]);
					mMatchResults[1] = TryAMatch(mSwappingRuneSquares[1], mSwappingRuneSquares[0]);
                    // The second OnSwapEnd uses |= rather than ||, so both runes are always
                    // notified, and the swap is kept if either returns true.
                    bool keepSwap = mSwappingRuneSquares[0].mSquare.mRune.OnSwapEnd(mSwappingRuneSquares[1].mSquare.mRune.mRuneData.mRuneID);
                    keepSwap |= mSwappingRuneSquares[1].mSquare.mRune.OnSwapEnd(mSwappingRuneSquares[0].mSquare.mRune.mRuneData.mRuneID);

					if (mMatchResults[0].mMatchSuccess || mMatchResults[1].mMatchSuccess)
					{
						// Passing 1u makes SetRuneStatus call SetMatched on each rune of each
						// successful result; unsuccessful results are skipped inside.
						SetRuneStatus(mMatchResults[0], 1u);
						SetRuneStatus(mMatchResults[1], 1u);

                        if (mMatchResults[0].mMatchSuccess)
                            GameEventManagerIc.EnqueueEvent("MatchMadeOnSwipe", mMatchResults[0]);
                        if (mMatchResults[1].mMatchSuccess)
                            GameEventManagerIc.EnqueueEvent("MatchMadeOnSwipe", mMatchResults[1]);
                        // One swap is one move, even when it lines up runes on both sides.
                        GameManagerIc.GetPlayStats().mMoves++;

						// A 0.05 s pause before Matching makes the runes disappear and commits the
						// swap.
						mState = State.Matching;
						mStateTimer = 0.05f;
                        mTimerManualMatch = 0;
						HintMatch.HideMatch(0.05f);
						return;
					}
                    else if (keepSwap)
                    {
                        mState = State.Matching;
                        mStateTimer = 0.05f;
                        mTimerManualMatch = 0;
                        HintMatch.HideMatch(0.05f);
                        return;
                    }

                    // The failure event carries only the first result, even though both were
                    // tested.
                    GameEventManagerIc.EnqueueEvent("MatchFailedOnSwap", mMatchResults[0]);

					// UndoSwap must run before the state changes, because it returns early unless
					// the state is still MatchTest.
					UndoSwap();

					mState = State.SwappingBack;
					mStateTimer = SwapTime;
					return;
				}
			}
			else if (mState == State.Matching)
			{
				// Waits for the 0.05 s set in MatchTest, then removes and flips the matched runes
				// before the grid swap.
				mStateTimer -= Time.deltaTime;
				if (mStateTimer <= 0)
				{
					if (mMatchResults[0].mMatchSuccess)
					{
						ApplyMatch(mMatchResults[0], false);
						FlipSquares(mMatchResults[0]);
					}
					if (mMatchResults[1].mMatchSuccess)
					{
						ApplyMatch(mMatchResults[1], false);
						FlipSquares(mMatchResults[1]);
					}

					// Until this call the rune grid still holds each rune in its original cell;
					// only now do the two runes trade cells.
					SwapMatchedRunes(mSwappingRuneSquares[0], mSwappingRuneSquares[1]);

					// Clearing both results stops a stale success from being applied by a later
					// pass.
					mMatchResults[0].Reset();
					mMatchResults[1].Reset();

					mState = State.Normal;
					return;
				}
			}
			else if (mState == State.SwappingBack)
			{
				// Only the animation runs here; the grid was never changed, so returning to Normal
				// after SwapTime is enough.
				mStateTimer -= Time.deltaTime;
				if (mStateTimer <= 0)
				{
					mState = State.Normal;
					return;
				}
			}
			else
			{
                mTimerManualMatch += Time.deltaTime;

				// The timer starts at zero, so the first pass runs on the first eligible Normal
				// frame and then every 0.4 s, with events and flips and with a delayed
				// disappearance.
				if (mAutoMatch && mCounterDisables<=0)
				{
                    mAutoMatchTimer -= Time.deltaTime;
                    if (mAutoMatchTimer <= 0)
                    {
                        AutoMatch(true, true, false);
                        mAutoMatchTimer = 0.4f;
                    }
				}
			}
		}
	}

	/// <summary>
	/// Turns on auto-matching for MATCH3, MATCH3_SWIPE2, MATCH3_SWIPE_ANY and MATCH3_PUZZLE; other
	/// modes leave the flag as _InitialSetup or the field default set it.
	/// </summary>
	void	Init()
	{
		GameTypes playMode = PlayHandler.GetPlayMode();

		if (playMode == GameTypes.MATCH3 || playMode == GameTypes.MATCH3_SWIPE2 || playMode == GameTypes.MATCH3_SWIPE_ANY || PlayHandler.GetPlayMode() == GameTypes.MATCH3_PUZZLE)
		{
			mAutoMatch = true;
		}
	}

	/// <summary>
	/// Allows a swap only in Normal, with both squares passing HelpersGame.CanSwap, the end square
	/// occupied and both runes able to swap. The three grid modes also require orthogonal
	/// neighbours: for example (3,5) to (3,6) shares mX and differs by one in mY, so testMode is 1,
	/// while (3,5) to (4,6) fails. MATCH3_SWIPE_ANY accepts any pair with testMode -1, and every
	/// other mode returns false.
	/// </summary>
	public static bool CanSwap(SquareInfo pStartSqInfo, SquareInfo pEndSqInfo)
	{
		if (_mInstance.mState != State.Normal)
			return false;

		if (!HelpersGame.CanSwap(pStartSqInfo.mSquare) || !pStartSqInfo.mSquare.mRune.CanSwap())
			return false;

        if (!HelpersGame.CanSwap(pEndSqInfo.mSquare))
            return false;

		if (pEndSqInfo.mSquare.mState != SquareState.SQUARE_OCCUPIED || !pEndSqInfo.mSquare.mRune.CanSwap())
			return false;

		bool match_possible = false;
        int testMode = -1;
		if (PlayHandler.GetPlayMode() == GameTypes.MATCH3 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE2 || PlayHandler.GetPlayMode() == GameTypes.MATCH3_PUZZLE)
		{
			if (pStartSqInfo.mX == pEndSqInfo.mX)
			{
				if (pStartSqInfo.mY == pEndSqInfo.mY + 1 || pStartSqInfo.mY == pEndSqInfo.mY - 1)
				{
					match_possible = true;
					testMode = 1;
				}
			}
			else if (pStartSqInfo.mY == pEndSqInfo.mY)
			{
				if (pStartSqInfo.mX == pEndSqInfo.mX + 1 || pStartSqInfo.mX == pEndSqInfo.mX - 1)
				{
					match_possible = true;
					testMode = 2;
				}
			}
		}
		else if (PlayHandler.GetPlayMode() == GameTypes.MATCH3_SWIPE_ANY)
		{
			match_possible = true;
		}

		// The end rune is checked first with the chosen testMode, and the start rune is asked only
		// if that check passes.
		if (match_possible)
		    match_possible = HelpersGame.CanSwap(pEndSqInfo.mSquare.mRune, testMode);

        if (match_possible)
            match_possible = HelpersGame.CanSwap(pStartSqInfo.mSquare.mRune, testMode);
		
		return match_possible;
    }
    
    /// <summary>
    /// Does not call CanSwap itself, so callers must check first. Each rune animates toward the
    /// other's current local position, and only rune1 is given true as the last argument. The
    /// method then starts the SwapTime countdown in Swapping and records the pair for MatchTest.
    /// </summary>
    public static void BeginSwap(SquareInfo pSqInfo1, SquareInfo pSqInfo2)
    {
        GameEventManagerIc.EnqueueEvent("RuneSwapBegin", "");

        Rune rune1 = pSqInfo1.mSquare.mRune;
        Rune rune2 = pSqInfo2.mSquare.mRune;

		// Both targets are read before either move starts, so each rune heads to the other's
		// starting position.
		Vector3 pos1 = rune2.gameObject.transform.localPosition;
		Vector3 pos2 = rune1.gameObject.transform.localPosition;

        rune1.mRuneData.mState = Rune.State.Swapping;
		rune1.MoveSwapping(pos1, _mInstance.SwapTime, 0, true);

		rune2.mRuneData.mState = Rune.State.Swapping;
        rune2.MoveSwapping(pos2, _mInstance.SwapTime, 0, false);

        _mInstance.mStateTimer = _mInstance.SwapTime;
        
        _mInstance.mState = State.Swapping;
        _mInstance.mSwappingRuneSquares[0] = pSqInfo1;
        _mInstance.mSwappingRuneSquares[1] = pSqInfo2;

		HintMatch.HideMatch(0.1f);
    }

    /// <summary>
    /// Adjusts a counter rather than a flag, so disables nest; Update auto-matches only while the
    /// count is zero or below.
    /// </summary>
    public static void ToggleAutoMatch(bool pEnable)
    {
        if (pEnable)
            _mInstance.mCounterDisables--;
        else
            _mInstance.mCounterDisables++;
    }
	
	/// <summary>
	/// Sends each rune back to the local position of its own square object; the grid was not
	/// swapped, so each square still holds its original rune.
	/// </summary>
	void UndoSwap()
	{
		if (_mInstance.mState != State.MatchTest)
        {
			return;
        }

        GameEventManagerIc.EnqueueEvent("RuneSwapUndo", "");

		Rune rune1 = mSwappingRuneSquares[0].mSquare.mRune;
		Rune rune2 = mSwappingRuneSquares[1].mSquare.mRune;

		GameObject objSq1 = mSwappingRuneSquares[0].mSquare.gameObject;
		GameObject objSq2 = mSwappingRuneSquares[1].mSquare.gameObject;

		Vector3 pos1 = objSq1.transform.localPosition;
		Vector3 pos2 = objSq2.transform.localPosition;

        rune1.mRuneData.mState = Rune.State.UnSwapping;
        rune2.mRuneData.mState = Rune.State.UnSwapping;

		rune2.mRuneData.mTimer = SwapTime;
		rune2.MoveSwapping(pos2, SwapTime, 0, true);

		rune1.mRuneData.mTimer = SwapTime;
        rune1.MoveSwapping(pos1, SwapTime, 0, false);
	}

    /// <summary>
    /// Makes one full-board pass with no events, no flips and an immediate disappearance, and
    /// returns whether anything matched. It ignores mAutoMatch and mCounterDisables.
    /// </summary>
    public static bool AutoMatchOnSpawn()
    {
        return _mInstance.AutoMatch(false, false, true);
    }

	/// <summary>
	/// Tests the rune at pStartSq as though it sat at pDestSq. It walks pDestSq's row right and
	/// left, then its column down and up, collecting neighbours that can swap and that match a
	/// running ID. Each walk stops at the first square that fails, at the grid limit, or at the
	/// moving rune itself. The result succeeds when either axis gathers at least two neighbours.
	/// </summary>
	RuneMatchResult TryAMatch(SquareInfo pStartSq, SquareInfo pDestSq)
	{
		//X axis
		List<Square> matchesXHoriz = new List<Square>();
		List<Square> matchesXVert = new List<Square>();

		//Y axis
		List<Square> matchesYHoriz = new List<Square>();
		List<Square> matchesYVert = new List<Square>();
		
		RuneMatchResult matchResult = new RuneMatchResult();
		matchResult.Reset();
		
		// The moving rune still occupies pStartSq, which is next to pDestSq, so each walk stops
		// when it reaches that rune instead of counting it.
		Rune movingRune = pStartSq.mSquare.mRune;
		int runeIDToMatch = pStartSq.mSquare.mRune.mRuneData.mRuneID;
		
		// The grid is indexed as [row, column], that is [mY, mX].
		Square[,] boardGrid = BoardManager.GetBoardGrid();
		
		//Vertical		
		int indexY = pDestSq.mY;
		int indexX;
		int movesY = 0;
		int movesX = 0;
		bool isMatchPossible = false;
		// Passed into every CanMatch call of the row pass; the column pass sets it to true.
		bool swapTest = false;
		
		//To the bottom
		int matchID1 = runeIDToMatch;
		int matchID2 = runeIDToMatch;
		
		if (pStartSq.mSquare.mRune.CanMatch(swapTest))
		{
			//X axis , To the right
			indexX = pDestSq.mX + 1;
			
			// The row walk starts one column past the destination and stops before index 19.
			while (indexX < 19)
			{
				isMatchPossible = false;
				
				if (HelpersGame.IsMatchPossible(boardGrid[indexY, indexX]))
				{
					Rune runeNext = boardGrid[indexY, indexX].mRune;
					
					//Sq moving to the top
					if (runeNext == movingRune)
					{
						break;
					}
					else
					{
						if (runeNext.CanSwap() && runeNext.CanMatch(matchID1, swapTest))
						{
							matchesXHoriz.Add(boardGrid[indexY, indexX]);
							movesX++;
							isMatchPossible = true;
							
							// When the running ID is 1 and the neighbour's ID is not, the running
							// ID becomes the neighbour's. For example, a moving rune with ID 1
							// next to 4 and then 4 switches to 4 at the first neighbour, so the
							// second is tested against 4.
							if (matchID1 == 1)
							{
								if (runeNext.mRuneData.mRuneID != 1)
									matchID1 = runeNext.mRuneData.mRuneID;
							}
						}
					}

				}
				
				// Any square that fails ends this direction, so only an unbroken run next to the
				// destination counts.
				if (!isMatchPossible)
				{
					break;
				}
				
				indexX++;
			}
			
			//X Matched to the left		
			indexX = pDestSq.mX - 1;
			
			while (indexX >= 0)
			{
				isMatchPossible = false;
				
				if (HelpersGame.IsMatchPossible(boardGrid[indexY, indexX]))
				{
					Rune runeNext = boardGrid[indexY, indexX].mRune;
					
					//Sq moving landed on this
					if (runeNext == movingRune)
					{
						break;
					}
					else
					{
						if (runeNext.CanSwap() && runeNext.CanMatch(matchID2, swapTest))
						{
							matchesXVert.Add(boardGrid[indexY, indexX]);
							movesX++;
							isMatchPossible = true;
							
							if (matchID2 == 1)
							{
								if (runeNext.mRuneData.mRuneID != 1)
									matchID2 = runeNext.mRuneData.mRuneID;
							}
						}
					}

				}
				
				if (!isMatchPossible)
				{
					break;
				}
				
				indexX--;
			}
		}

		// If both sides ended on the same ID, they form one line: one match on the right plus one
		// on the left gives movesX 2 and a combined list of two. Otherwise each side must reach
		// two by itself, and movesX is rebuilt from the sides that qualify; for example, two 4s on
		// the right and one 5 on the left keep only the right pair.
		if (matchID1 == matchID2)
		{
			if (movesX >= 2)
			{
				matchesYHoriz.AddRange(matchesXHoriz);
				matchesYHoriz.AddRange(matchesXVert);
			}
		}
		else
		{
			movesX = 0;
			if (matchesXHoriz.Count >= 2)
			{
				movesX += matchesXHoriz.Count;
				matchesYHoriz.AddRange(matchesXHoriz);
			}
			
			if (matchesXVert.Count >= 2)
			{
				movesX += matchesXVert.Count;
				matchesYHoriz.AddRange(matchesXVert);
			}
		}
		
		//swap test
		//	swap for horizontal match - 
		//		Reset - ok for swap case, indexX = pDestSq.mX;
        indexX = pDestSq.mX;
		swapTest = true;
		if (pStartSq.mSquare.mRune.CanMatch(swapTest))
		{
			matchesXHoriz.Clear();
			matchesXVert.Clear();
			
			matchID1 = runeIDToMatch;
			matchID2 = runeIDToMatch;
			
			//Y axis , To the bottom
			indexY = pDestSq.mY + 1;
			
			// The column walk stops before row index 14.
			while (indexY < 14)
			{
				isMatchPossible = false;
				
				if (HelpersGame.IsMatchPossible(boardGrid[indexY, indexX]))
				{
					Rune runeNext = boardGrid[indexY, indexX].mRune;
					
					//Sq moving to the top
					if (runeNext == movingRune)
					{
						break;
					}
					else
					{
						if (runeNext.CanSwap() && runeNext.CanMatch(matchID1, swapTest))
						{
							matchesXHoriz.Add(boardGrid[indexY, indexX]);
							movesY++;
							isMatchPossible = true;
						
							if (matchID1 == 1)
							{
								if (runeNext.mRuneData.mRuneID != 1)
									matchID1 = runeNext.mRuneData.mRuneID;
							}
						}
					}

				}
				
				if (!isMatchPossible)
				{
					break;
				}
				
				indexY ++;
			}
			
			//Y Matched to the top		
			indexY = pDestSq.mY - 1;
			
			while (indexY >= 0)
			{
				isMatchPossible = false;
				
				if (HelpersGame.IsMatchPossible(boardGrid[indexY, indexX]))
				{
					Rune runeNext = boardGrid[indexY, indexX].mRune;
					
					//Sq moving landed on this
					if (runeNext == movingRune)
					{
						break;
					}
					else
					{
						if (runeNext.CanSwap() && runeNext.CanMatch(matchID2, swapTest))
						{
							matchesXVert.Add(boardGrid[indexY, indexX]);
							movesY++;
							isMatchPossible = true;
						
							if (matchID2 == 1)
                            {
                                if (runeNext.mRuneData.mRuneID != 1)
                                    matchID2 = runeNext.mRuneData.mRuneID;
                            }
						}
					}

				}
				
				if (!isMatchPossible)
				{
					break;
				}
				
				indexY --;
			}
		}

		// The same joining rule as the row pass: runs with equal IDs combine, and runs with
		// different IDs must each reach two.
		if (matchID1 == matchID2)
		{
			if (movesY >= 2)
			{
				matchesYVert.AddRange(matchesXHoriz);
				matchesYVert.AddRange(matchesXVert);
			}
		}
		else
		{
			movesY = 0;
			if (matchesXHoriz.Count >= 2)
			{
				movesY += matchesXHoriz.Count;
				matchesYVert.AddRange(matchesXHoriz);
			}
			
			if (matchesXVert.Count >= 2)
			{
				movesY += matchesXVert.Count;
				matchesYVert.AddRange(matchesXVert);
			}
		}

		// The +1 counts the moving rune, so two matching neighbours on one axis make a line of
		// three.
		if ((movesX + 1 >= 3) || (movesY + 1 >= 3))
		{
			matchResult.mMatchSuccess = true;
		}

        // These copies are taken before the moving rune is appended. They receive the destination
        // square, while the main lists receive the start square that currently holds the moving
        // rune.
        List<Square> matchesHorizSquares = new List<Square>();
        matchesHorizSquares.AddRange(matchesYHoriz);
        List<Square> matchesVertSquares = new List<Square>();
        matchesVertSquares.AddRange(matchesYVert);

        // The moved rune's square is added only to the first axis that qualifies, so an L or T
        // shape lists it once. For example, two neighbours in the row and two in the column give
        // movesX 3 and movesY 2, so mMatchCount is 5.
        bool pairMatched = false;
		matchResult.mMatchCount = 0;
		if (matchesYHoriz.Count >= 2)
		{
			matchesYHoriz.Add(pStartSq.mSquare);
            matchesHorizSquares.Add(pDestSq.mSquare);
			movesX ++;
			pairMatched = true;
			matchResult.mMatchCount = movesX;
		}

		if (matchesYVert.Count >= 2)
		{
            if (!pairMatched)
            {
			    matchesYVert.Add(pStartSq.mSquare);
                matchesVertSquares.Add(pDestSq.mSquare);
                movesY++;
                pairMatched = true;
            }

            matchResult.mMatchCount += movesY;
		}

        matchResult.mMatchesHoriz = matchesYHoriz.ToArray();
        matchResult.mMatchesVert = matchesYVert.ToArray();
        matchResult.mMatchesHorizSquares = matchesHorizSquares.ToArray();
        matchResult.mMatchesVertSquares = matchesVertSquares.ToArray();
        matchResult.mSqTested = pDestSq;

        return matchResult;
	}
	
	/// <summary>
	/// Chooses a line of three or more, row first, and adds the other axis if it has at least two
	/// entries, since that axis lacks the shared square. A value of 1u calls SetMatched on each
	/// rune, and any other value is passed to SetProps; AutoMatch uses 32u.
	/// </summary>
	void SetRuneStatus(RuneMatchResult pMatchResult, uint pRuneProps)
	{
		if (pMatchResult.mMatchSuccess)
		{
			List<Square> matches = new List<Square>();
			if (pMatchResult.mMatchesHoriz.Length >= 3)
			{
				matches.AddRange(pMatchResult.mMatchesHoriz);
				if (pMatchResult.mMatchesVert.Length >= 2)
				{
					matches.AddRange(pMatchResult.mMatchesVert);
				}
			}
			else if (pMatchResult.mMatchesVert.Length >= 3)
			{
				matches.AddRange(pMatchResult.mMatchesVert);
				if (pMatchResult.mMatchesHoriz.Length >= 2)
				{
					matches.AddRange(pMatchResult.mMatchesHoriz);
				}
			}

            foreach (Square sq in matches)
            {
                if (pRuneProps == 1u)
                    sq.mRune.SetMatched();
                else
                    sq.mRune.SetProps(pRuneProps);
			}
		}
	}

	/// <summary>
	/// Selects squares with the same row-first rule as SetRuneStatus, then makes their runes
	/// disappear with a delay of 0 s or 0.3 s.
	/// </summary>
	void ApplyMatch(RuneMatchResult pMatchResult, bool pImmediate)
	{
		if (!pMatchResult.mMatchSuccess)
			return;

		List<Square> matches = new List<Square>();
		if (pMatchResult.mMatchesHoriz.Length >= 3)
		{
			matches.AddRange(pMatchResult.mMatchesHoriz);
			if (pMatchResult.mMatchesVert.Length >= 2)
			{
				matches.AddRange(pMatchResult.mMatchesVert);
			}
		}
		else if (pMatchResult.mMatchesVert.Length >= 3)
		{
			matches.AddRange(pMatchResult.mMatchesVert);
			if (pMatchResult.mMatchesHoriz.Length >= 2)
			{
				matches.AddRange(pMatchResult.mMatchesHoriz);
			}
		}

		foreach (Square sq in matches)
		{
			if (pImmediate)
				sq.mRune.Disappear(0f);
			else
				sq.mRune.Disappear(0.3f);
		}
	}
	
	/// <summary>
	/// Uses the *Squares arrays with the same row-first rule. The board cell is looked up from each
	/// rune's recorded mY and mX rather than from the listed square, and it is flipped only when
	/// IsFlagSet(256) returns true.
	/// </summary>
	void FlipSquares(RuneMatchResult pMatchResult)
	{
		if (!pMatchResult.mMatchSuccess)
			return;
		
        List<Square> matches = new List<Square>();
        if (pMatchResult.mMatchesHorizSquares.Length >= 3)
		{
            matches.AddRange(pMatchResult.mMatchesHorizSquares);
            if (pMatchResult.mMatchesVertSquares.Length >= 2)
			{
                matches.AddRange(pMatchResult.mMatchesVertSquares);
			}
		}
		else if (pMatchResult.mMatchesVertSquares.Length >= 3)
		{
			matches.AddRange(pMatchResult.mMatchesVertSquares);
			if (pMatchResult.mMatchesHorizSquares.Length >= 2)
			{
				matches.AddRange(pMatchResult.mMatchesHorizSquares);
			}
		}
		
		Square[,] boardGrid = BoardManager.GetBoardGrid();
		
		foreach (Square sq in matches)
		{
			Square bsq = boardGrid[sq.mRune.mRuneData.mY, sq.mRune.mRuneData.mX];
			
			if(bsq.IsFlagSet(256))
			   BoardManager.FlipSquare(bsq);
		}
	}
	
	/// <summary>
	/// Both runes get SwapEnd before placement, and each is then placed at the other's coordinates,
	/// which commits the swap to the grid.
	/// </summary>
	void SwapMatchedRunes(SquareInfo pOldSquareInfo, SquareInfo pNewSquareInfo)
	{
		Rune oldRune = pOldSquareInfo.mSquare.mRune;
        oldRune.SwapEnd();

		Rune newRune = pNewSquareInfo.mSquare.mRune;
        newRune.SwapEnd();

        RuneSpawner.PlaceRuneAt(pNewSquareInfo.mY, pNewSquareInfo.mX, oldRune);
        RuneSpawner.PlaceRuneAt(pOldSquareInfo.mY, pOldSquareInfo.mX, newRune);
	}

	/// <summary>
	/// Places the rune of the old square at the new square's coordinates; nothing here changes the
	/// old cell.
	/// </summary>
	void AssignToNewSquare(SquareInfo pOldSquareInfo, SquareInfo pNewSquareInfo)
	{
		Rune oldRune = pOldSquareInfo.mSquare.mRune;
		RuneSpawner.PlaceRuneAt(pNewSquareInfo.mY, pNewSquareInfo.mX, oldRune);
	}
	
	/// <summary>
	/// Sweeps the rune grid for matches that already exist, skipping empty cells, runes not in
	/// Normal and squares not occupied. Each successful start square has its runes marked with 32u
	/// and removed, then optionally flipped and announced. It returns whether any match was found
	/// in the pass.
	/// </summary>
	bool AutoMatch(bool pTriggerNotifications, bool pFlipSquares, bool pImmediate)
    {        
        Square[,] boardGrid = BoardManager.GetBoardGrid();
        Rune[,] runesGrid = RuneSpawner.GetRuneGrid();

        int rows = runesGrid.GetLength(0);
        int cols = runesGrid.GetLength(1);

        bool foundAtLeastAMatch = false;

        // The last row is never a start square, though vertical scans from the rows above still
        // reach it.
        for (int r = 0; r < rows - 1; r++)
        {
            for (int c = 0; c < cols; c++)
            {
                Rune rune = runesGrid[r, c];
                if (rune == null || rune.mRuneData.mState != Rune.State.Normal)
                    continue;

                Square sq = boardGrid[r, c];
                if (sq.mState == SquareState.SQUARE_OCCUPIED)
                {
                    SquareInfo sqInfo = new SquareInfo();
                    sqInfo.mX = c;
                    sqInfo.mY = r;
                    sqInfo.mSquare = sq;

                    RuneMatchResult matchResult = TryAutoMatch(sqInfo);
                    if (matchResult.mMatchSuccess)
                    {
                        foundAtLeastAMatch = true;

                        SetRuneStatus(matchResult, 32u);
                        ApplyMatch(matchResult, pImmediate);

                        if (pFlipSquares)
                        {
                            FlipSquares(matchResult);
						}
                        
                        if (pTriggerNotifications)
                            GameEventManagerIc.EnqueueEvent("MatchMadeAuto", matchResult);
                    }
                }
            }
        }

        return foundAtLeastAMatch;
    }

    /// <summary>
    /// Walks right and then left from the start square along its row, returning the matching
    /// neighbours with their coordinates; the start square is not included. One running ID is
    /// shared by both sides, so a start with ID 1 whose right neighbour is 3 makes the left side
    /// need 3. It uses CanMatch(false) and stops before column 19.
    /// </summary>
    List<SquareInfo> TryMatchHorizontal(Square[,] pBoard, SquareInfo pStartSq, int pRuneIDToMatch)
    {
        List<SquareInfo> listMatched = new List<SquareInfo>();

        if (!pStartSq.mSquare.mRune.CanMatch(false))
            return listMatched;

        bool isMatchPossible = false;

        int matchID = pRuneIDToMatch;

        int posY = pStartSq.mY;
        int posX = pStartSq.mX;
        
        posX = pStartSq.mX + 1;
        while (posX < 19)
        {
            isMatchPossible = false;

            if (HelpersGame.IsMatchPossible(pBoard[posY, posX]))
            {
                Rune nextRune = pBoard[posY, posX].mRune;
                if (nextRune.CanSwap() && nextRune.CanMatch(matchID, false))
                {
                    listMatched.Add(new SquareInfo(pBoard[posY, posX], posY, posX));
                    isMatchPossible = true;

                    if (matchID == 1)
                    {
                        if (nextRune.mRuneData.mRuneID != 1)
                            matchID = nextRune.mRuneData.mRuneID;
                    }
                }
            }

            if (!isMatchPossible)
            {
                break;
            }

            posX++;
        }

        //X Matched to the left		
        posX = pStartSq.mX - 1;

        while (posX >= 0)
        {
            isMatchPossible = false;

            if (HelpersGame.IsMatchPossible(pBoard[posY, posX]))
            {
                Rune nextRune = pBoard[posY, posX].mRune;
                if (nextRune.CanSwap() && nextRune.CanMatch(matchID, false))
                {
                    listMatched.Add(new SquareInfo(pBoard[posY, posX], posY, posX));
                    isMatchPossible = true;

                    if (matchID == 1)
                    {
                        if (nextRune.mRuneData.mRuneID != 1)
                            matchID = nextRune.mRuneData.mRuneID;
                    }
                }
            }

            if (!isMatchPossible)
            {
                break;
            }

            posX--;
        }

        return listMatched;
    }

    /// <summary>
    /// The column counterpart of TryMatchHorizontal: it walks down and then up, uses
    /// CanMatch(true), stops before row 14, and shares one running ID between both sides.
    /// </summary>
    List<SquareInfo> TryMatchVertical(Square[,] pBoard, SquareInfo pStartSq, int pRuneIDToMatch)
    {
        List<SquareInfo> listMatched = new List<SquareInfo>();

        if (!pStartSq.mSquare.mRune.CanMatch(true))
            return listMatched;

        bool isMatchPossible = false;

        int matchID = pRuneIDToMatch;

        int posY = pStartSq.mY;
        int posX = pStartSq.mX;

        //Y axis , To the bottom
        posY = pStartSq.mY + 1;

        while (posY < 14)
        {
            isMatchPossible = false;

            if (HelpersGame.IsMatchPossible(pBoard[posY,posX]))
            {
                Rune nextRune = pBoard[posY, posX].mRune;
                if (nextRune.CanSwap() && nextRune.CanMatch(matchID, true))
                {
                    listMatched.Add(new SquareInfo(pBoard[posY, posX], posY, posX));
                    isMatchPossible = true;

                    if (matchID == 1)
                    {
                        if (nextRune.mRuneData.mRuneID != 1)
                            matchID = nextRune.mRuneData.mRuneID;
                    }
                }
            }

            if (!isMatchPossible)
            {
                break;
            }

            posY++;
        }

        //Y Matched to the top		
        posY = pStartSq.mY - 1;

        while (posY >= 0)
        {
            isMatchPossible = false;

            if (HelpersGame.IsMatchPossible(pBoard[posY, posX]))
            {
                Rune nextRune = pBoard[posY, posX].mRune;
                if (nextRune.CanSwap() && nextRune.CanMatch(matchID, true))
                {
                    listMatched.Add(new SquareInfo(pBoard[posY, posX], posY, posX));
                    isMatchPossible = true;

                    if (matchID == 1)
                    {
                        if (nextRune.mRuneData.mRuneID != 1)
                            matchID = nextRune.mRuneData.mRuneID;
                    }
                }
            }
            
            if (!isMatchPossible)
            {
                break;
            }

            posY--;
        }

        return listMatched;
    }
	
	/// <summary>
	/// Finds a row run through the start square. If the run has two or more squares, every run
	/// member also seeds a column scan, so an L or T crossing any square of the row is gathered.
	/// The column scans use the start rune's ID, not the ID resolved along the row.
	/// </summary>
	RuneMatchResult TryAutoMatch(SquareInfo pStartSq)
	{
		//X axis
		List<SquareInfo> matchesXVert = new List<SquareInfo>();
		List<SquareInfo> matchesYVert = new List<SquareInfo>();
		
		//Y axis
		List<SquareInfo> matchesYHoriz = new List<SquareInfo>();
        
		RuneMatchResult matchResult = new RuneMatchResult();
		matchResult.Reset();
				
		int runeIDToMatch = pStartSq.mSquare.mRune.mRuneData.mRuneID;
		
		Square[,] boardGrid = BoardManager.GetBoardGrid();
		
		List<SquareInfo> sqList = new List<SquareInfo>();
		sqList.Add(pStartSq);
		
		matchesYHoriz = TryMatchHorizontal(boardGrid,pStartSq, runeIDToMatch);
		if (matchesYHoriz.Count >= 2)
		    sqList.AddRange(matchesYHoriz);

        // The start square is always first in sqList, so its own column is scanned even when the
        // row run is too short.
        foreach (SquareInfo srcSq in sqList)
        {
            matchesXVert = TryMatchVertical(boardGrid, srcSq, runeIDToMatch);
            if (matchesXVert.Count >= 2)
                matchesYVert.AddRange(matchesXVert);
        }
		
		// matchesYVert can hold runs from several columns, for example two columns with two
		// matches each give 4.
		if ((matchesYVert.Count + 1 >= 3) || (matchesYHoriz.Count + 1 >= 3))
		{
			matchResult.mMatchSuccess = true;
		}
		
		// The start square is appended to the first list that qualifies, and mMatchCount then sums
		// the sizes of the qualifying lists.
		bool pairMatched = false;
		matchResult.mMatchCount = 0;
		if (matchesYHoriz.Count >= 2)
		{
			matchesYHoriz.Add(pStartSq);
			pairMatched = true;
			matchResult.mMatchCount += matchesYHoriz.Count;
		}
		
		if (matchesYVert.Count >= 2)
		{
            if (!pairMatched)
            {
                matchesYVert.Add(pStartSq);
                pairMatched = true;
            }
			matchResult.mMatchCount += matchesYVert.Count;
		}

        matchResult.mMatchesHoriz = new Square[matchesYHoriz.Count];
        for (int i = 0; i < matchesYHoriz.Count; i++)
        {
            matchResult.mMatchesHoriz[i] = matchesYHoriz[i].mSquare;
        }

        // With no vertical matches this becomes a one-element array holding null. Its length of 1
        // stays below the thresholds of 2 and 3 in SetRuneStatus, ApplyMatch and FlipSquares, so
        // the null entry is never visited.
        if (matchesYVert.Count == 0)
        {
            matchResult.mMatchesVert = new Square[1];
        }
        else
        {
            matchResult.mMatchesVert = new Square[matchesYVert.Count];
            for (int i = 0; i < matchesYVert.Count; i++)
            {
                matchResult.mMatchesVert[i] = matchesYVert[i].mSquare;
            }
        }

        // Clone gives the *Squares fields the same contents as the match arrays, in separate
        // arrays.
        matchResult.mMatchesHorizSquares = (Square[])matchResult.mMatchesHoriz.Clone();
        matchResult.mMatchesVertSquares = (Square[])matchResult.mMatchesVert.Clone();
        matchResult.mSqTested = pStartSq;

        return matchResult;
    }
    
	public static void InitialSetup()
	{
		_mInstance._InitialSetup();
	}

    /// <summary>
    /// Scans the board row by row. For each square that can match and swap, it tries the square's
    /// rune at each orthogonal neighbour that passes IsMatchPossible, using TryAMatch. It returns
    /// the first pair that would match as [square, neighbour], or null if none does. Only the
    /// square's rune moving into the neighbour is tested, not the reverse.
    /// </summary>
    SquareInfo[] _FindMatchForPlayer()
    {
        Square[,] boardGrid = BoardManager.GetBoardGrid();

        int boardGridRows = boardGrid.GetLength(0);
        int boardGridCols = boardGrid.GetLength(1);

        List<SquareInfo> listMatches = new List<SquareInfo>();

        for (int r = 0; r < boardGridRows; r++)
        {
            for (int c = 0; c < boardGridCols; c++)
            {
                Square sq = boardGrid[r, c];
                if (!HelpersGame.IsMatchPossible(sq) || !HelpersGame.CanSwap(sq))
                    continue;

                SquareInfo mySQ = new SquareInfo(sq, r, c);
                listMatches.Clear();

                if (r > 0 && HelpersGame.IsMatchPossible(boardGrid[r - 1, c]))
                {
                    listMatches.Add(new SquareInfo(boardGrid[r - 1, c], r - 1, c));
                }

                if (r < (boardGridRows - 1) && HelpersGame.IsMatchPossible(boardGrid[r + 1, c]))
                {
                    listMatches.Add(new SquareInfo(boardGrid[r + 1, c], r + 1, c));
                }

                if (c > 0 && HelpersGame.IsMatchPossible(boardGrid[r, c - 1]))
                {
                    listMatches.Add(new SquareInfo(boardGrid[r, c - 1], r, c - 1));
                }

                if (c < (boardGridCols - 1) && HelpersGame.IsMatchPossible(boardGrid[r, c + 1]))
                {
                    listMatches.Add(new SquareInfo(boardGrid[r, c + 1], r, c + 1));
                }

                if (listMatches.Count == 0)
                    continue;

                var prevStateISq = mySQ.mSquare.mRune.mRuneData.mState;
                // Both runes are held in Swapping only for the trial. The neighbour is restored
                // after each test and this rune on either exit path, so the board states are left
                // as they were found.
                mySQ.mSquare.mRune.mRuneData.mState = Rune.State.Swapping;

                for (int i = 0; i < listMatches.Count; i++)
                {
                    var prevStateFromSQ = listMatches[i].mSquare.mRune.mRuneData.mState;
                    listMatches[i].mSquare.mRune.mRuneData.mState = Rune.State.Swapping;

                    RuneMatchResult matchRes = TryAMatch(mySQ, listMatches[i]);

                    listMatches[i].mSquare.mRune.mRuneData.mState = prevStateFromSQ;

                    if (matchRes.mMatchSuccess)
                    {
                        mySQ.mSquare.mRune.mRuneData.mState = prevStateISq;
                        return new SquareInfo[2] { mySQ, listMatches[i] };
                    }
                }

                mySQ.mSquare.mRune.mRuneData.mState = prevStateISq;
            }
        }

        return null;
    }

    public static SquareInfo[] FindMatchForPlayer()
    {
        return _mInstance._FindMatchForPlayer();
    }

    /// <summary>
    /// Counts seconds spent in Normal since the last kept swap or the last reset below.
    /// </summary>
    public static float GetTimeSinceLastSwapMatch()
    {
        return _mInstance.mTimerManualMatch;
    }

    public static void ResetTimeSinceLastSwapMatch()
    {
        _mInstance.mTimerManualMatch = 0;
    }
}
