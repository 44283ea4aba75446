/*
 * Holds one board square: its type, occupancy state, flag bits, rune and a small SquareData
 * record, plus the renderers, particle system and shine animation that draw it. Setup and
 * SetSprites fill it in. SetRune, SetRuneOnEmpty and RemoveRune move it between the empty,
 * incoming, occupied and outgoing states, and FlipSquare steps layered types down toward CLEARED.
 * Each frame Update highlights the square while InputHandlerIc reports it under the mouse, and
 * runs the outgoing timer down to empty. UpdateSpecial counts calls for the RUNE_REMOVER,
 * SPEAR_THROWER and FIRE_BLOWER types; ShowSpecial, DoShine and DoRecoil play the matching tweens
 * and effects.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Square : MonoBehaviour{
    public SquareType mType = SquareType.BLOCKED;
    public SquareState mState;
    /// <summary>
    /// Counts FlipSquare calls on any non-blocked square, including calls that change nothing and
    /// return false, such as on CLEARED.
    /// </summary>
    public int mTurned;
    /// <summary>
    /// Bit 32 is tested by CanBeFilled and bit 64 by CanBeFilledFromTop.
    /// </summary>
    public uint mFlags;
    public Rune mRune;
    public bool mInitialized;
    public bool mHighlighted;
    public bool mAllowHighlight;

    /// <summary>
    /// Counts down in Update only while the state is SQUARE_OUTGOING; SetRune also stores the
    /// incoming delay here.
    /// </summary>
    public float mStateChangeTimer;

    public int mX;
    public int mY;

    public Square.SquareData mSquareData = new Square.SquareData(0);

    public GameObject SelectedStatusDisplay;
    public SpriteAnimSimpleIc ShineDisplay;
	public GameObject Chain;
	public GameObject ObjRuneImage;
	public GameObject ObjCover;
    
	public GameObject ObjUnlockTest;

	public SpriteRenderer mSpriteRenderer;
	public SpriteRenderer mSpriteRendererRuneImage;
	public SpriteRenderer mSpriteRendererCover;
    public TextMeshPro mTextCounter;
    public ParticleSystem mPsys;
    public BoxCollider2D mCollider;
    /// <summary>
    /// Refreshed whenever a base sprite is assigned, so it follows the current sprite's size.
    /// </summary>
    public Bounds mRendererBounds;

    /// <summary>
    /// Kept from the last SetSprites call given a non-null array; ShowSpecial shows its first
    /// entry.
    /// </summary>
    Sprite[] mExtras;

	void Start() {
        InitRenderers();
	}

    public void InitRenderers(){
        // Runs its lookups only once: any non-null mSpriteRenderer, including one assigned in the
        // Inspector, skips every lookup below.
        if(mSpriteRenderer != null) return;

        mSpriteRenderer = GetComponent<SpriteRenderer>();
		mSpriteRendererRuneImage = ObjRuneImage.GetComponent<SpriteRenderer>();
		mSpriteRendererCover = ObjCover.GetComponent<SpriteRenderer>();
        mTextCounter = ObjUnlockTest.GetComponent<TextMeshPro>();
        mCollider = GetComponent<BoxCollider2D>();
        mRendererBounds = mSpriteRenderer.bounds;
    }

    /// <summary>
    /// Clears the game state only; position, sprites, particles, mX and mY stay as they were. Unity
    /// also calls a method with this name in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
		mType = SquareType.BLOCKED;
		mState = SquareState.SQUARE_EMPTY;
		mTurned = 0;
		mFlags = 0;
		mRune = null;
		mInitialized = false;
		mHighlighted = false;
		mAllowHighlight = false;
		mStateChangeTimer = 0;

        mSquareData = new Square.SquareData(0);

    }

    /// <summary>
    /// Note the argument order: row (Y) before column (X).
    /// </summary>
    public void Setup(int pY, int pX, SquareType pType, uint pProperties, Sprite[] pShines){
        mY = pY;
        mX = pX;
        mType = pType;
        mFlags = pProperties;

        ShineDisplay.SetupSprites(pShines);
    }

	void Update(){
		SquareInfo tSqInfo = InputHandlerIc.GetMouseOverSquare();
        
		// Highlight(true) repeats every frame while hovered, but it is only switched off once,
		// when the square stops being hovered or loses mAllowHighlight.
		if (mAllowHighlight && tSqInfo.mSquare == this) {
			Highlight(true);
		}
		else if(mHighlighted){
			Highlight(false);
		}

		// Handle square states.
		if(mState == SquareState.SQUARE_OUTGOING){
			mStateChangeTimer -= Time.deltaTime;
			// Once the outgoing delay runs out the square counts as empty.
			if (mStateChangeTimer <= 0) {
				mState = SquareState.SQUARE_EMPTY;
			}
		}

	}

	public void Highlight(bool pDoHighlight){
        // Types that HelpersGame.SquareCanBeFlipped rejects never show a highlight, and
        // mHighlighted keeps its old value.
        if(!HelpersGame.SquareCanBeFlipped(mType)) return;

		if(pDoHighlight){
			if(!SelectedStatusDisplay.activeInHierarchy){
				SelectedStatusDisplay.SetActive(true);
			}

			// Cancelling first stops an earlier fade still running on the overlay from overriding
			// this one; the 0.01 s tween is near-instant, and turning off only makes the overlay
			// transparent without deactivating it.
			LeanTween.cancel(SelectedStatusDisplay);
			LeanTween.alpha(SelectedStatusDisplay, 0.5f, 0.01f);
		}else{
			LeanTween.cancel(SelectedStatusDisplay);
			
			LeanTween.alpha(SelectedStatusDisplay, 0.0f, 0.01f);
		}

		mHighlighted = pDoHighlight;
	}

	public void SetSprite(Sprite pSprite, Vector3 pRotation, Vector3 pOffset, int pSortingOrder = -1){
        InitRenderers();
		mSpriteRenderer.enabled = true;
		mSpriteRenderer.sprite = pSprite;
		mRendererBounds = mSpriteRenderer.bounds;
		// Rotation and offset are applied relative to the current transform, so repeated calls add
		// up.
		gameObject.transform.Rotate(pRotation);
        gameObject.transform.position += pOffset;

        // The default -1 leaves the sorting order as it is.
        if(pSortingOrder>-1){
            GetComponent<SpriteRenderer>().sortingOrder = pSortingOrder;
        }
	}

	public void SetSprites(Sprite pBase, Sprite pMiddle, Sprite pCover, GameObject pObjPsys, Sprite[] pExtras){
        if(pExtras != null){
            mExtras = pExtras;
        }

		// Base
		if(pBase != null){
			mSpriteRenderer.gameObject.SetActive(true);
			mSpriteRenderer.enabled = true;
			mSpriteRenderer.sprite = pBase;
			mRendererBounds = mSpriteRenderer.bounds;
		}else{
			// With no base sprite the renderer is hidden but its object stays active, and
			// mRendererBounds keeps its old value.
			mSpriteRenderer.enabled = false;
		}

		// Rune image
		if(pMiddle != null){
			mSpriteRendererRuneImage.gameObject.SetActive(true);
			mSpriteRendererRuneImage.enabled = true;
			
			mSpriteRendererRuneImage.sprite = pMiddle;		
			// Resets tint and alpha to opaque white each time a sprite is set.
			mSpriteRendererRuneImage.color = new Color(1,1,1,1);	
		}else{
			mSpriteRendererRuneImage.enabled = false;
			mSpriteRendererRuneImage.gameObject.SetActive(false);
		}

		// Cover
		if(pCover != null){
			mSpriteRendererCover.gameObject.SetActive(true);
			mSpriteRendererCover.enabled = true;
			mSpriteRendererCover.sprite = pCover;
			mSpriteRendererCover.color = new Color(1,1,1,1);
		}else{
			mSpriteRendererCover.enabled = false;
			mSpriteRendererCover.gameObject.SetActive(false);
		}

        // The old particle system and its direct children stop emitting, and the object is
        // destroyed after startLifetime.constantMax, so particles already spawned can finish
        // before it goes.
        if(mPsys!=null){
            var tPsysEmission = mPsys.emission;
            tPsysEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);

            GameObject tPsysGo = mPsys.gameObject;
            Destroy(tPsysGo, mPsys.main.startLifetime.constantMax);
            foreach(Transform child in tPsysGo.transform){
                ParticleSystem tP = child.gameObject.GetComponent<ParticleSystem>();
                if(tP != null){
                    var tPPsysEmission = tP.emission;
                    tPPsysEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
                }
            }

            mPsys = null;
        }

		if(pObjPsys!=null){
			// The new effect is parented to this square, so it moves with it.
			GameObject tPsysGo = Instantiate(pObjPsys, transform);
            mPsys = tPsysGo.GetComponent<ParticleSystem>();
		}
	}

	/// <summary>
	/// Incoming squares store pTimer as their delay; neither this nor SetRuneOnEmpty checks the
	/// current state.
	/// </summary>
	public void SetRune(Rune pRune, bool pInComing, float pTimer){
		if (pInComing) {
			mState = SquareState.SQUARE_INCOMING;
			mStateChangeTimer = pTimer;
		}
		else {
			mState = SquareState.SQUARE_OCCUPIED;
		}
		mRune = pRune;
	}

	/// <summary>
	/// Same steps as SetRune.
	/// </summary>
	public void SetRuneOnEmpty(Rune pRune, bool pInComing, float pTimer){
		if (pInComing) {
			mState = SquareState.SQUARE_INCOMING;
			mStateChangeTimer = pTimer;
		}
		else {
			mState = SquareState.SQUARE_OCCUPIED;
		}
		mRune = pRune;
	}


	public void RemoveRune(bool pOutGoing, float pTimer){
		// An outgoing square becomes empty in Update once pTimer has elapsed.
		if (pOutGoing) {
			mState = SquareState.SQUARE_OUTGOING;
			mStateChangeTimer = pTimer;
		}
		else {
			mState = SquareState.SQUARE_EMPTY;
		}
		mRune = null;
	}

    public bool FlipSquare() {
        if (mType == SquareType.BLOCKED) return false;

        // Each call peels one layer and returns true, or returns false if the type has nothing
        // left to peel. Chains: INVISIBLE → COVERED_TWICE → COVERED → CLEARED; STICKY_TWICE →
        // STICKY → COVERED; OBSTRUCTED_TWICE → OBSTRUCTED → COVERED; STAR_ESSENCE_COVERED →
        // STAR_ESSENCE → CLEARED.
        mTurned++;
        if(mType ==  SquareType.COVERED || 
           mType == SquareType.STAR_ESSENCE ||
           mType == SquareType.LOCK_RUNE_NORMAL ||
           mType == SquareType.LOCK_HOLY_WATER)
        {
            mType = SquareType.CLEARED;
            // Disabling the component stops its Update, so the shine does not animate on cleared
            // squares; DoShine turns it back on.
            ShineDisplay.SetAlpha(0);
            ShineDisplay.enabled = false;
            return true;
        }

        if(mType == SquareType.INVISIBLE){
            mType = SquareType.COVERED_TWICE;
            return true;
        }
        if(mType == SquareType.STICKY_TWICE){
            mType = SquareType.STICKY;
            return true;
        }
        if(mType == SquareType.OBSTRUCTED_TWICE){
            mType = SquareType.OBSTRUCTED;
            return true;
        }

        if(mType == SquareType.COVERED_TWICE || mType == SquareType.STICKY || mType == SquareType.OBSTRUCTED)
        {
            mType = SquareType.COVERED;
            return true;
        }

        if(mType == SquareType.STAR_ESSENCE_COVERED)
        {
            mType = SquareType.STAR_ESSENCE;
            return true;
        }

        if(mType == SquareType.EXPLODER){
            mType = SquareType.CLEARED;
            ShineDisplay.SetAlpha(0);
            ShineDisplay.enabled = false;
            return true;
        }

        if(mType == SquareType.ACHILLES_HEEL_UP || mType == SquareType.ACHILLES_HEEL_BOT 
            || mType == SquareType.ACHILLES_HEEL_LEFT || mType == SquareType.ACHILLES_HEEL_RIGHT){
            mType = SquareType.CLEARED;
            ShineDisplay.SetAlpha(0);
            ShineDisplay.enabled = false;
            return true;
        }
        return false;
    }

    public bool UpdateSpecial(){
        if(mType == SquareType.RUNE_REMOVER
        || mType == SquareType.SPEAR_THROWER_UP || mType == SquareType.SPEAR_THROWER_BOT || mType == SquareType.SPEAR_THROWER_LEFT || mType == SquareType.SPEAR_THROWER_RIGHT
        || mType == SquareType.FIRE_BLOWER_UP || mType == SquareType.FIRE_BLOWER_BOT || mType == SquareType.FIRE_BLOWER_LEFT || mType == SquareType.FIRE_BLOWER_RIGHT
        ){
            // Every mLockRuneCount-th call returns true and restarts the count: with 3 the calls
            // give false, false, true; with 0 or 1 every call returns true.
            mSquareData.mCounterSpecialEffect++;
            if(mSquareData.mCounterSpecialEffect>=mSquareData.mLockRuneCount){
                mSquareData.mCounterSpecialEffect = 0;
                return true;
            }
        }
        
            return false;
    }

    public void ShowSpecial(){
        if(mPsys!=null){
            mPsys.Play();
        }

        // Jump for Sprite.
        float tTime = 0.4f;
        // The first extra sprite replaces the rune image for 0.4 s, then the sprite shown before
        // is put back.
        if(mExtras!=null && mExtras.Length>0){
            Sprite bPrevSprite = mSpriteRendererRuneImage.sprite;
            mSpriteRendererRuneImage.sprite = mExtras[0];
            LeanTween.delayedCall(tTime, ()=>{
                mSpriteRendererRuneImage.sprite = bPrevSprite;
            });
        }


        Transform tTrans = mSpriteRendererRuneImage.transform;
        float tMag = 10f;

        Vector3 tDir = new Vector3(0, 0, tTrans.localPosition.z);
        // BOT nudges the rune image 10 units down and UP 10 units up, LEFT moves it to +x and
        // RIGHT to -x; other types get no x or y offset.
        if(mType == SquareType.SPEAR_THROWER_BOT){
            tDir.y = -tMag;
        }else if(mType == SquareType.SPEAR_THROWER_LEFT){
            tDir.x = tMag;
        }else if(mType == SquareType.SPEAR_THROWER_RIGHT){
            tDir.x = -tMag;
        }else if(mType == SquareType.SPEAR_THROWER_UP){
            tDir.y = tMag;
        }

        Vector3 tOldPos = tTrans.localPosition;

        // Out for 0.2 s, then the second tween, delayed by 0.2 s, brings it back.
        LeanTween.moveLocal(tTrans.gameObject, tOldPos + tDir, tTime / 2f);
        LeanTween.moveLocal(tTrans.gameObject, tOldPos, tTime / 2f)
            .setDelay(tTime/2f);

    }

    public void DoShine(float pFrameInterval){
        // The shine plays once and, with auto-alpha set, turns transparent after its last frame; a
        // shine that is already running is left as it is.
        ShineDisplay.gameObject.SetActive(true);
        ShineDisplay.enabled = true;

        ShineDisplay.SetAlpha(1);
        ShineDisplay.AutoSetAlphaToZero(true);
        ShineDisplay.StartAnimating(SpriteAnimSimpleIc.SpriteAnimModeIc.Once, pFrameInterval, false);
    }

    public override string ToString() {
        return string.Format("Square (Type: {0}, State: {1}, Turned: {2}, Flags: {3}, Rune {4}), SquareData: {5}",
            mType, mState, mTurned, mFlags, mRune, mSquareData);
    }

    public Sprite[] GetSprites(){
        // Always a single sprite: the cover for the sticky and covered star-essence types, the
        // rune image for the ACHILLES_HEEL types, and the base sprite otherwise.
        if(mType == SquareType.STICKY || mType == SquareType.STICKY_TWICE){
            return new Sprite[] {mSpriteRendererCover.sprite};
        }

        if(mType == SquareType.STAR_ESSENCE_COVERED){
            return new Sprite[] {mSpriteRendererCover.sprite};
        }

        if(mType == SquareType.LOCK_HOLY_WATER || mType == SquareType.LOCK_RUNE_NORMAL){
            return new Sprite[] {mSpriteRenderer.sprite};
        }

        if(mType == SquareType.ACHILLES_HEEL_BOT || mType == SquareType.ACHILLES_HEEL_LEFT
        || mType == SquareType.ACHILLES_HEEL_RIGHT || mType == SquareType.ACHILLES_HEEL_UP){
            return new Sprite[] {mSpriteRendererRuneImage.sprite};
        }

        return new Sprite[] {mSpriteRenderer.sprite};
    }

    /// <summary>
    /// A value type held in a field, so UpdateSpecial's increments change the square's own copy;
    /// mLockRuneCount also serves as UpdateSpecial's period.
    /// </summary>
    public struct SquareData {
        public int mLockRuneType;
        public int mLockRuneCount;
		public int mCounterSpecialEffect;

        public SquareData(int pRuneType) {
            mLockRuneType = pRuneType;
            mLockRuneCount = 0;
			mCounterSpecialEffect = 0;
        }

        public override string ToString() {
            return JsonUtility.ToJson(this);
        }

    }

	public bool IsFlagSet(int pFlag){
		// True only when every bit of pFlag is set: with flags 96, IsFlagSet(32) is true and
		// IsFlagSet(48) is false; pFlag 0 is always true.
		return (mFlags & pFlag) == pFlag;
	}

    public bool CanBeFilledFromTop(){
        if((mFlags & 64u)==64u){
            return true;
        }

        return false;
    }

    public bool CanBeFilled(){
        if((mFlags & 32u)==32u){
            // An outgoing square counts as fillable even before its timer has run out.
            if(mState == SquareState.SQUARE_EMPTY || mState == SquareState.SQUARE_OUTGOING){
                return true;
            }
        }

        return false;
    }

    public void DoRecoil(int pDir, float pTimer, float pDelay){
        Transform tTrans = mSpriteRendererRuneImage.transform;
        float tMag = 16f;

        Vector3 tDir = new Vector3(0, 0, tTrans.localPosition.z);
        // Directions 0..3 move the rune image 16 units to +y, +x, -y and -x; any other value gives
        // no x or y offset.
        if(pDir==0){
            tDir.y = tMag;
        }else if(pDir==1){
            tDir.x = tMag;
        }else if(pDir==3){
            tDir.x = -tMag;
        }else if(pDir==2){
            tDir.y = -tMag;
        }

        float tFwdTime = pTimer / 2f;

        Vector3 tOldPos = tTrans.localPosition;

        // Example: pTimer 0.4 and pDelay 0.1 move out from 0.1 s to 0.3 s, then back from 0.3 s to
        // 0.5 s, where easeOutBack overshoots slightly before settling.
        LeanTween.moveLocal(tTrans.gameObject, tOldPos + tDir, tFwdTime)
            .setDelay(pDelay)
            .setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveLocal(tTrans.gameObject, tOldPos, tFwdTime)
            .setDelay(tFwdTime + pDelay)
            .setEase(LeanTweenType.easeOutBack);
    }
}
