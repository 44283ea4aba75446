using UnityEngine;

/// <summary>
/// One rune of the match-3 board, spawned from the rune prefab through Lean Pool. Its data lives in
/// mRuneData, which callers change in place and events carry as a copy. A rune that disappears
/// sends RuneRemoved and ApplyRuneEffect, frees its square and ends in CanRemove, where RuneSpawner
/// despawns it.
/// </summary>
public class Rune : MonoBehaviour
{
	public enum State
	{
		Normal,
		Falling,
		AnimatingMove,
		Swapping,
		UnSwapping,
		Disappearing,
		Dead,
		CanRemove
	}

	/// <summary>
	/// Modifier bits in mFlags, the values of LevelData.mAllowedRuneModifiers. Horizontal drives a
	/// column sweep and Vertical a row sweep (RuneEffectsHandler).
	/// </summary>
	public enum FlagBits
	{
		MatchVerticalOnly = 1,
		MatchHorizontalOnly = 2,
		Horizontal = 4,
		Vertical = 8,
		Exploding = 16,
		ReceiveBalloonEffect = 32,
		ProtectWithBalloon = 64
	}

	/// <summary>
	/// Rune ids of the power-up runes, compared with mRuneID.
	/// </summary>
	public enum PowerUpType
	{
		Stick = 2,
		ColRow = 3,
		BigBoom = 4,
		ShieldRed = 7,
		Skull = 8,
		Propeller = 9
	}

	/// <summary>
	/// Property bits in mProps. Other bits in use: 2 holy water taken at an exit square, 64 locked
	/// (cannot swap or match). Confused, the bit of matched runes, flips the obstructors around the
	/// rune once it is gone.
	/// </summary>
	public enum PropBits
	{
		Falling = 4,
		Exploding = 8,
		Twirling = 16,
		Confused = 32,
		TriggeredForDestroy = 128,
		Coin = 256
	}

	// The names PlayStatsManagerIc uses for the same values.
	public enum RuneFlags { BOMB = (int)FlagBits.Exploding }
	public enum RuneProp { TYPE_COIN = (int)PropBits.Coin }
	/// <summary>
	/// STAR is the doubler rune. No rune of the level sets has the id of GOLD.
	/// </summary>
	public enum RuneId { GOLD = 0, STAR = 10 }

	public struct RuneData
	{
		/// <summary>
		/// Column and row of the square the rune is registered on; negative when on none.
		/// </summary>
		public int mX;
		public int mY;
		public int mRuneID;
		/// <summary>
		/// Id of the rune this one was last swapped with.
		/// </summary>
		public int mOtherRuneID;
		public State mState;
		public Vector3 mPosTarget;
		public Vector3 mPosStarting;
		/// <summary>
		/// Time left in a timed state: a move ends back in Normal, Disappearing ends in the removal.
		/// </summary>
		public float mTimer;
		public uint mFlags;
		public uint mProps;
		public bool mCanPulseSize;

		public bool IsSetProperty(int pBit)
		{
			return (mProps & (uint)pBit) == (uint)pBit;
		}

		public void SetProperty(int pBit)
		{
			mProps |= (uint)pBit;
		}
	}

	public RuneData mRuneData;

	public SpriteAnimSimpleIc ShineDisplay;
	public SpriteAnimSimpleIc ModifierDisplay;

	SpriteRenderer mRenderer;
	int mSortingOrder;
	GameObject mParticleSystemChild;

	/// <summary>
	/// A pooled effect parented to the rune. It is handed back to the rune's parent when the rune
	/// goes, so it is not pooled along with the rune.
	/// </summary>
	public GameObject ParticleSystemChild
	{
		set { mParticleSystemChild = value; }
	}

	void Awake()
	{
		mRenderer = GetComponent<SpriteRenderer>();
		mSortingOrder = mRenderer.sortingOrder;
	}

	void Update()
	{
		switch (mRuneData.mState)
		{
			case State.Falling:
			case State.AnimatingMove:
			case State.UnSwapping:
				mRuneData.mTimer -= Time.deltaTime;
				if (mRuneData.mTimer <= 0f)
				{
					mRuneData.mState = State.Normal;
				}
				break;
			case State.Disappearing:
				mRuneData.mTimer -= Time.deltaTime;
				if (mRuneData.mTimer <= 0f)
				{
					Remove();
				}
				break;
			case State.Dead:
				mRuneData.mTimer -= Time.deltaTime;
				if (mRuneData.mTimer <= 0f)
				{
					mRuneData.mState = State.CanRemove;
				}
				break;
		}
	}

	/// <summary>
	/// Called after every spawn: a fresh rune is on no square, in Normal, invisible until faded in.
	/// </summary>
	public void Reset()
	{
		LeanTween.cancel(gameObject);
		mRuneData = new RuneData();
		mRuneData.mX = -1;
		mRuneData.mY = -1;
		mRuneData.mRuneID = -1;
		mRuneData.mOtherRuneID = -1;
		transform.localScale = Vector3.one;
		mRenderer.sortingOrder = mSortingOrder;
		mParticleSystemChild = null;
		SetAlpha(0f);
	}

	/// <summary>
	/// The rune goes after pDelay seconds. While RuneSpawner fills the board before play it goes at
	/// once and without events.
	/// </summary>
	public void Disappear(float pDelay = 0f)
	{
		if (mRuneData.mState == State.Dead || mRuneData.mState == State.CanRemove)
		{
			return;
		}

		if (RuneSpawner.GetState() == RuneSpawner.State.Loading)
		{
			FreeSquare();
			mRuneData.mState = State.CanRemove;
			return;
		}

		mRuneData.mState = State.Disappearing;
		mRuneData.mTimer = pDelay;
	}

	void Remove()
	{
		// Effects and visuals start where the rune is now, which after a swap is not mPosTarget.
		mRuneData.mPosTarget = transform.position;
		GameEventManagerIc.EnqueueEvent("RuneRemoved", mRuneData);
		GameEventManagerIc.EnqueueEvent("ApplyRuneEffect", mRuneData);
		FreeSquare();

		if (mParticleSystemChild != null && mParticleSystemChild.transform.parent == transform)
		{
			mParticleSystemChild.transform.SetParent(transform.parent, true);
		}
		mParticleSystemChild = null;

		mRuneData.mState = State.Dead;
		mRuneData.mTimer = 0.2f;
		Fade(0f, 0.2f, 0f);
	}

	/// <summary>
	/// Only the rune the square still holds is taken off it; a square may already hold another.
	/// </summary>
	void FreeSquare()
	{
		if (mRuneData.mY >= 0 && BoardManager.GetBoardGrid()[mRuneData.mY, mRuneData.mX].mRune == this)
		{
			BoardManager.RemoveRuneAt(mRuneData.mY, mRuneData.mX, false, 0f);
		}
	}

	public void SetProps(uint pProps)
	{
		mRuneData.mProps |= pProps;
	}

	/// <summary>
	/// A rune matched on a swap leaves play at once, so no fall moves it before the match is
	/// applied 0.05 s later; the match then sets its own delay.
	/// </summary>
	public void SetMatched()
	{
		SetProps((uint)PropBits.Confused);
		Disappear(0.35f);
	}

	public void SetModifiers(uint pModifiers)
	{
		mRuneData.mFlags = pModifiers;
	}

	/// <summary>
	/// The rune shows the first frame of its sprites; the modifier overlay loops its frames and is
	/// hidden when there is none.
	/// </summary>
	public void SetSprites(Sprite[] pRuneSprites, Sprite[] pShineSprites, Sprite[] pModifierSprites)
	{
		mRenderer.sprite = pRuneSprites[0];

		if (pShineSprites != null)
		{
			ShineDisplay.SetupSprites(pShineSprites);
		}
		ShineDisplay.SetAlpha(0f);

		ModifierDisplay.gameObject.SetActive(pModifierSprites != null);
		if (pModifierSprites != null)
		{
			ModifierDisplay.SetupSprites(pModifierSprites);
			ModifierDisplay.StartAnimating(SpriteAnimSimpleIc.SpriteAnimModeIc.Loop, 0.1f, false);
		}
	}

	public void SetPos(Vector3 pPos)
	{
		transform.localPosition = pPos;
	}

	public void SetAlpha(float pAlpha)
	{
		Color lColor = mRenderer.color;
		lColor.a = pAlpha;
		mRenderer.color = lColor;
		ModifierDisplay.SetAlpha(pAlpha);
	}

	/// <summary>
	/// The tween belongs to the rune's object, so LeanTween.cancel on it stops the fade too.
	/// </summary>
	public void Fade(float pAlpha, float pTime, float pDelay)
	{
		LeanTween.value(gameObject, mRenderer.color.a, pAlpha, pTime).setDelay(pDelay).setOnUpdate((float pValue) =>
		{
			SetAlpha(pValue);
		});
	}

	/// <summary>
	/// Positions are local to the spawner, like the squares' positions.
	/// </summary>
	public void Move(Vector3 pTarget, float pTime, float pDelay)
	{
		LeanTween.moveLocal(gameObject, pTarget, pTime).setDelay(pDelay).setEase(LeanTweenType.easeInQuad);
	}

	/// <summary>
	/// Each point is reached in its own time, one after the other.
	/// </summary>
	public void MoveOnPathWithTime(Vector3[] pPath, float[] pTimes, float pDelay)
	{
		for (int i = 0; i < pPath.Length; i++)
		{
			LeanTween.moveLocal(gameObject, pPath[i], pTimes[i]).setDelay(pDelay);
			pDelay += pTimes[i];
		}
	}

	/// <summary>
	/// The points share pTime equally, and the rune's timer is set to pTime.
	/// </summary>
	public void MoveOnPath(Vector3[] pPath, float pTime)
	{
		float[] lTimes = new float[pPath.Length];
		for (int i = 0; i < lTimes.Length; i++)
		{
			lTimes[i] = pTime / pPath.Length;
		}

		MoveOnPathWithTime(pPath, lTimes, 0f);
		mRuneData.mTimer = pTime;
	}

	/// <summary>
	/// The rune the player moves passes in front of the other one.
	/// </summary>
	public void MoveSwapping(Vector3 pTarget, float pTime, float pDelay, bool pInFront)
	{
		mRenderer.sortingOrder = pInFront ? mSortingOrder + 1 : mSortingOrder;
		LeanTween.moveLocal(gameObject, pTarget, pTime).setDelay(pDelay).setEase(LeanTweenType.easeInOutQuad);
	}

	/// <summary>
	/// A swap kept after a match ends here. A rune matched meanwhile stays Disappearing.
	/// </summary>
	public void SwapEnd()
	{
		mRenderer.sortingOrder = mSortingOrder;
		if (mRuneData.mState == State.Swapping)
		{
			mRuneData.mState = State.Normal;
		}
	}

	/// <summary>
	/// Power-up runes go off when swapped, even without a line, and keep the swap: returns true.
	/// The destructor clears the runes of the id it was swapped with.
	/// </summary>
	public bool OnSwapEnd(int pOtherRuneId)
	{
		mRuneData.mOtherRuneID = pOtherRuneId;

		int lId = mRuneData.mRuneID;
		if (lId == (int)PowerUpType.Stick || lId == (int)PowerUpType.ColRow ||
			lId == (int)PowerUpType.Propeller || lId == (int)PowerUpType.BigBoom)
		{
			// The delay outlasts the swap, so the rune goes off on the square it was moved to.
			Disappear(0.3f);
			return true;
		}

		return false;
	}

	public bool CanSwap()
	{
		return mRuneData.mState == State.Normal && !mRuneData.IsSetProperty(64);
	}

	/// <summary>
	/// pVertical is true for a column line and false for a row line.
	/// </summary>
	public bool CanMatch(bool pVertical)
	{
		if (pVertical && (mRuneData.mFlags & (uint)FlagBits.MatchHorizontalOnly) != 0)
		{
			return false;
		}
		if (!pVertical && (mRuneData.mFlags & (uint)FlagBits.MatchVerticalOnly) != 0)
		{
			return false;
		}

		return HelpersGame.CanMatch(this);
	}

	/// <summary>
	/// Rune 1 matches any id, on either side.
	/// </summary>
	public bool CanMatch(int pRuneID, bool pVertical)
	{
		return CanMatch(pVertical) && (pRuneID == mRuneData.mRuneID || pRuneID == 1 || mRuneData.mRuneID == 1);
	}

	public void ShineOnce(float pDelay)
	{
		LeanTween.delayedCall(pDelay, () =>
		{
			ShineDisplay.SetAlpha(1f);
			ShineDisplay.AutoSetAlphaToZero(true);
			ShineDisplay.StartAnimating(SpriteAnimSimpleIc.SpriteAnimModeIc.Once, 0.05f, false);
		});
	}
}
