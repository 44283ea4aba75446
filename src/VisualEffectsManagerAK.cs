/*
 * Turns game events from GameEventManagerIc into pooled visual effects, camera shakes, pop-up text
 * and short pauses of rune falling and auto-matching. Start subscribes one handler,
 * GenEventHandler, to sixteen event names, and OnDestroy removes the same names. GenEventHandler
 * branches on the event type string and casts the event data to the shape that branch expects.
 * Pop-up text is usually deferred: handlers set mPopUpIndex, mAnimateText and mWaitTimer, and
 * Update counts the timer down before SetPopUpTxt spawns the text. Rune colors are sampled once
 * per rune ID from sprite textures and cached for later explosions.
 */
using System;
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;

public class VisualEffectsManagerAk : MonoBehaviour
{
	/// <summary>
	/// Groups three materials so they can be released together; OnDestroy calls DestroyAll for
	/// every entry in mMatsRuneDestroyed.
	/// </summary>
	public struct RuneDestroyMat
	{
		public Material mMatCircularRune;

		public Material mMatSmoke;

		public Material mMatRandomRune;

		public void DestroyAll()
		{
			UnityEngine.Object.Destroy(this.mMatCircularRune);
			UnityEngine.Object.Destroy(this.mMatSmoke);
			UnityEngine.Object.Destroy(this.mMatRandomRune);
		}
	}

	/// <summary>
	/// Tags a VisualEffectData payload of a "SpawnVisualEffect" event; GenEventHandler acts only on
	/// ColorDestroyer.
	/// </summary>
	public enum VisualEffectTypeAk
	{
		None,
		RuneMatched,
		RowDestroyer,
		ColumnDestroyer,
		Bomb,
		ColorDestroyer
	}

	/// <summary>
	/// Base payload for "SpawnVisualEffect"; the handler reads mType first and casts to the
	/// subclass only when it is ColorDestroyer.
	/// </summary>
	public class VisualEffectData
	{
		public VisualEffectTypeAk mType;
	}

	/// <summary>
	/// Payload for the color destroyer effect: mRuneId picks the color, and -1 makes the handler
	/// return without spawning; one projectile flies from mStartPos to each entry of mEnds.
	/// </summary>
	public class VisualEffectColorDestroyer : VisualEffectData
	{
		public int mRuneId = -1;

		public Vector3 mStartPos = Vector3.zero;

		public List<Vector3> mEnds = new List<Vector3>();

		public float mDelay;

		public VisualEffectColorDestroyer()
		{
			this.mType = VisualEffectTypeAk.ColorDestroyer;
		}
	}

	/// <summary>
	/// Prefabs spawned through LeanPool by the event branches of GenEventHandler.
	/// </summary>
	public GameObject PrefabRuneMatched;

	public GameObject PrefabRuneExplodes;

	public GameObject PrefabRowColumnDestroyer;

	public GameObject PrefabColorDestroyer;

	public GameObject PrefabSquareToss;

	public GameObject PrefabMatchMadeRes;

	public GameObject PrefabMatchMadeLife;

	public GameObject PrefabStarEssence;

	public GameObject PrefabCollisonEffect;

	public GameObject PrefabRuneExplodesBIG;

	public GameObject PrefabLavaSquareExplodes;

	public GameObject PrefabStarEssenceCoverRemoved;

	public GameObject PrefabSparksRecoil;

	public GameObject PrefabRunelockFiller;

	public GameObject PrefabSpecialRuneSpawn;

	public GameObject PrefabRunelockUnlocked;

	/// <summary>
	/// Pop-up text prefabs indexed by SetPopUpTxt's pIndex; indices 0 to 4 are read, so index 4
	/// needs at least five entries.
	/// </summary>
	public List<GameObject> mPopTxtList = new List<GameObject>();

	public List<Sprite> mSpriteRes = new List<Sprite>();

	public Material MatCircularRune;

	public Material MatSmoke;

	public Material MatRandomRune;

	/// <summary>
	/// Spawned on "CallLightning" and destroyed half a second later.
	/// </summary>
	public GameObject mLightning;

	public GameObject mShuffleEffects;

	public GameObject mBoard;

	/// <summary>
	/// UI object that parents the +1/-1 life effect; its anchoredPosition.x is where that effect
	/// moves to.
	/// </summary>
	public GameObject mMovesText;

	/// <summary>
	/// Its local origin, taken in world space, is where star essence flies when a STAR_ESSENCE
	/// square flips.
	/// </summary>
	public RectTransform mStarEssenceRemaining;

	/// <summary>
	/// UpdateVisualEffects destroys every object in this list on each frame in which mFXTimer is at
	/// or below zero.
	/// </summary>
	private List<GameObject> mPopUpText = new List<GameObject>();

	/// <summary>
	/// Counted down by the frame delta while positive, then held at zero.
	/// </summary>
	private float mFXTimer;

	/// <summary>
	/// Delay before a pending pop-up appears; it only counts down while mAnimateText is true.
	/// </summary>
	private float mWaitTimer;

	private int mPopUpIndex;

	/// <summary>
	/// True while a pop-up is pending; UpdateVisualEffects clears it when it spawns the text.
	/// </summary>
	private bool mAnimateText;

	/// <summary>
	/// Spawn position for the pending pop-up; as a Vector2, any z of the source position is
	/// dropped.
	/// </summary>
	private Vector2 mAnimateTextPos = Vector3.zero;

	/// <summary>
	/// Board centre cached on the first GetBoardCentrePos call, with mGotBoardCentre marking that
	/// it has been fetched.
	/// </summary>
	private Vector3 mBoardCentrePos = Vector3.zero;

	private bool mGotBoardCentre;

	private Dictionary<int, RuneDestroyMat> mMatsRuneDestroyed = new Dictionary<int, RuneDestroyMat>();

	/// <summary>
	/// Rune ID to a color sampled from that rune's sprite, filled lazily by GetRuneColor.
	/// </summary>
	private Dictionary<int, Color> mColsRuneDestroyed = new Dictionary<int, Color>();

	/// <summary>
	/// Cached main camera; GetCamera re-fetches it when this is null.
	/// </summary>
	private Camera mCamera;

	private void Start()
	{
		this.mCamera = Camera.main;
		// Subscribing in Start means events raised before the first frame of this component are
		// not seen.
		this.AddEventHandlers();
	}

	private void Update()
	{
		this.UpdateVisualEffects(Time.deltaTime);
	}

	/// <summary>
	/// Handlers are removed first so no event reaches this object while its materials are being
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		this.RemoveEventHandlers();
		foreach (KeyValuePair<int, RuneDestroyMat> current in this.mMatsRuneDestroyed)
		{
			current.Value.DestroyAll();
		}
	}

	/// <summary>
	/// Every name routes to the same handler; RemoveEventHandlers must list exactly the same names
	/// to undo this.
	/// </summary>
	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("RuneRemoved", GenEventHandler);
		GameEventManagerIc.AddHandler("SpawnVisualEffect", GenEventHandler);
		GameEventManagerIc.AddHandler("RuneAnimInFinished", GenEventHandler);
		GameEventManagerIc.AddHandler("CallLightning", GenEventHandler);
		GameEventManagerIc.AddHandler("ShuffleEffects", GenEventHandler);
		GameEventManagerIc.AddHandler("SquareFlipped", GenEventHandler);
		GameEventManagerIc.AddHandler("MatchMadeAuto", GenEventHandler);
		GameEventManagerIc.AddHandler("GameEndFireworksSpawned", GenEventHandler);
		GameEventManagerIc.AddHandler("PopUpText", GenEventHandler);
		GameEventManagerIc.AddHandler("SpawnRowArrow", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowVfxSparks", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowVfxBombExplosion", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowVfxLavaBombExplosion", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowRecoilSparks", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowRuneSpawningHighlight", GenEventHandler);
		GameEventManagerIc.AddHandler("ShowRuneLockUnlocking", GenEventHandler);
	}

	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("RuneRemoved", GenEventHandler);
		GameEventManagerIc.RemoveHandler("SpawnVisualEffect", GenEventHandler);
		GameEventManagerIc.RemoveHandler("RuneAnimInFinished", GenEventHandler);
		GameEventManagerIc.RemoveHandler("CallLightning", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShuffleEffects", GenEventHandler);
		GameEventManagerIc.RemoveHandler("SquareFlipped", GenEventHandler);
		GameEventManagerIc.RemoveHandler("MatchMadeAuto", GenEventHandler);
		GameEventManagerIc.RemoveHandler("GameEndFireworksSpawned", GenEventHandler);
		GameEventManagerIc.RemoveHandler("PopUpText", GenEventHandler);
		GameEventManagerIc.RemoveHandler("SpawnRowArrow", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowVfxSparks", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowVfxBombExplosion", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowVfxLavaBombExplosion", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowRecoilSparks", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowRuneSpawningHighlight", GenEventHandler);
		GameEventManagerIc.RemoveHandler("ShowRuneLockUnlocking", GenEventHandler);
	}

	/// <summary>
	/// Unity's overloaded == also treats a destroyed camera as null, so a replaced main camera is
	/// picked up here.
	/// </summary>
	private Camera GetCamera()
	{
		if (this.mCamera == null)
		{
			this.mCamera = Camera.main;
		}
		return this.mCamera;
	}

	/// <summary>
	/// Dispatches on mEventType and casts mEventData to the type each sender must supply; a
	/// mismatched payload throws InvalidCastException. Unlisted types fall through with no effect.
	/// </summary>
	private void GenEventHandler(GameEventIc pEvent)
	{
		// Shows pop-up 0 right away at the board centre, without going through mWaitTimer.
		if (pEvent.mEventType == "RuneAnimInFinished")
		{
			this.mAnimateTextPos = this.GetBoardCentrePos();
			Debug.LogFormat("mAnimateTextPos: {0}", new object[]
			{
				this.mAnimateTextPos
			});
			this.SetPopUpTxt(0);
		}
		else if (pEvent.mEventType == "RuneRemoved")
		{
			// Payload is Rune.RuneData; negative rune IDs get no effect.
			Rune.RuneData runeData = (Rune.RuneData)pEvent.mEventData;
			if (runeData.mRuneID < 0)
			{
				return;
			}
			GameObject explosion = null;
			// The color is looked up, and so cached, before the flag check below, even for runes
			// that then get no effect.
			Color runeColor = this.GetRuneColor(runeData.mRuneID);
			float hue;
			float saturation;
			float value;
			Color.RGBToHSV(runeColor, out hue, out saturation, out value);
			value = 0.4f;
			if (runeColor.b > runeColor.g * 1.2f)
			{
				value *= 1.4f;
			}
			// Runes with bit 1 or bit 2 of mFlags set produce no effect at all.
			if ((runeData.mFlags & 2u) == 2u || (runeData.mFlags & 1u) == 1u)
			{
				return;
			}
			// During GamePlay, runes 11 to 22 fly into a matching rune lock and runes 7 and 8 show
			// a life change; these effects add to the ID and flag branches below.
			if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay)
			{
				if (runeData.mRuneID >= 11 && runeData.mRuneID <= 22)
				{
					Vector3 globalRunelockPos;
					// Only when the board has a LOCK_RUNE_NORMAL square for this rune ID;
					// otherwise runes 11 to 22 get nothing here.
					if (BoardManager.GetPosOfSquareType(SquareType.LOCK_RUNE_NORMAL, runeData.mRuneID, out globalRunelockPos))
					{
						GameObject runelockFiller = LeanPool.Spawn(this.PrefabRunelockFiller, runeData.mPosTarget, Quaternion.identity, base.transform);
						SpriteAnimSimpleIc spriteAnim = runelockFiller.GetComponent<SpriteAnimSimpleIc>();
						// The filler animates with the rune's own sprite frames and shows the
						// first frame until the animation runs.
						spriteAnim.mSprArray = RuneSpawner.GetRuneSpriteArray(runeData.mRuneID);
						runelockFiller.GetComponent<SpriteRenderer>().sprite = spriteAnim.mSprArray[0];
						EffectUnlockRune unlockRune = runelockFiller.GetComponent<EffectUnlockRune>();
						unlockRune.RuneLockID = runeData.mRuneID;
						unlockRune.Fade(true, 0.2f, 0f);
						UnityEngine.Random.Range(0f, 0.1f);
						unlockRune.BeginMovementS(globalRunelockPos, 578f, 0.1f);
						// Rune falling and auto-matching are switched off while the filler flies,
						// and the delayed call switches both back on 0.25 s later.
						RuneSpawner.ToggleAutoRuneFall(false);
						RuneSwapAndMatch.ToggleAutoMatch(false);
						LeanTween.delayedCall(0.25f, delegate
						{
							RuneSpawner.ToggleAutoRuneFall(true);
							RuneSwapAndMatch.ToggleAutoMatch(true);
						});
					}
				}
				else if (runeData.mRuneID == 7 || runeData.mRuneID == 8)
				{
					// Spawned under this object, then reparented to mMovesText keeping world
					// position, then placed at the screen point of the rune's target.
					GameObject lifeEffect = LeanPool.Spawn(this.PrefabMatchMadeLife, Vector3.zero, Quaternion.identity, base.transform);
					Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(this.GetCamera(), runeData.mPosTarget);
					lifeEffect.transform.SetParent(this.mMovesText.transform, true);
					lifeEffect.transform.position = new Vector3(screenPos.x, screenPos.y, 0f);
					EffectMatchMadeLife matchMadeLife = lifeEffect.GetComponent<EffectMatchMadeLife>();
					matchMadeLife.LifeCycle(0.3f, 0.7f, 0.5f);
					// Rune 8 shows "-1"; rune 7 shows "+1".
					if (runeData.mRuneID == 8)
					{
						matchMadeLife.SetText("-1", false);
					}
					else
					{
						matchMadeLife.SetText("+1", false);
					}
					RectTransform movesRect = this.mMovesText.GetComponent<RectTransform>();
					// Target is x from mMovesText's anchoredPosition with y and z zero, reached
					// over 1.2 s after a 0.3 s delay with ease-out.
					Vector3 toPos = new Vector3(movesRect.anchoredPosition.x, 0f, 0f);
					LeanTween.move(lifeEffect.GetComponent<RectTransform>(), toPos, 1.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.3f);
				}
			}
			// Rune 6 is handled here and only when bit 2 of mProps is set; it never reaches the
			// explosion or arrow branches.
			if (runeData.mRuneID == 6)
			{
				if ((runeData.mProps & 2u) == 2u)
				{
					Vector3 holyWaterLockPos;
					// With no LOCK_HOLY_WATER square the rune is tossed off the board; otherwise
					// it flies into that lock the same way runes 11 to 22 do.
					if (!BoardManager.GetPosOfSquareType(SquareType.LOCK_HOLY_WATER, out holyWaterLockPos))
					{
						GameObject squareTossObject = LeanPool.Spawn(this.PrefabSquareToss, runeData.mPosTarget, Quaternion.identity, base.transform);
						squareTossObject.transform.position = runeData.mPosTarget;
						EffectSquareToss squareToss = squareTossObject.GetComponent<EffectSquareToss>();
						Sprite[] runeSpriteArray = RuneSpawner.GetRuneSpriteArray(runeData.mRuneID);
						squareToss.SetSprite(runeSpriteArray[0], null, false);
						squareToss.SetSpeeds(new Vector3(0f, 100f, 0f), new Vector3(0f, 200f, 0f), new Vector3(0f, 600f, 0f));
						squareToss.Fade(true, 0.05f);
					}
					else
					{
						GameObject holyWaterFiller = LeanPool.Spawn(this.PrefabRunelockFiller, runeData.mPosTarget, Quaternion.identity, base.transform);
						EffectUnlockRune holyWaterUnlock = holyWaterFiller.GetComponent<EffectUnlockRune>();
						holyWaterUnlock.RuneLockID = runeData.mRuneID;
						holyWaterUnlock.Fade(true, 0.1f, 0f);
						SpriteAnimSimpleIc holyWaterSpriteAnim = holyWaterFiller.GetComponent<SpriteAnimSimpleIc>();
						holyWaterSpriteAnim.mSprArray = RuneSpawner.GetRuneSpriteArray(runeData.mRuneID);
						holyWaterFiller.GetComponent<SpriteRenderer>().sprite = holyWaterSpriteAnim.mSprArray[0];
						UnityEngine.Random.Range(0f, 0.1f);
						holyWaterUnlock.BeginMovementS(holyWaterLockPos, 578f, 0.1f);
						RuneSpawner.ToggleAutoRuneFall(false);
						RuneSwapAndMatch.ToggleAutoMatch(false);
						LeanTween.delayedCall(0.25f, delegate
						{
							RuneSpawner.ToggleAutoRuneFall(true);
							RuneSwapAndMatch.ToggleAutoMatch(true);
						});
					}
					// The sound plays in both cases.
					AudioManager.PlaySfx("sfx_combine_anystone", -1, 0f);
				}
			}
			else if ((runeData.mFlags & 16u) == 16u || runeData.mRuneID == 3 || runeData.mRuneID == 4)
			{
				if (runeData.mRuneID == 4)
				{
					explosion = LeanPool.Spawn(this.PrefabRuneExplodesBIG, runeData.mPosTarget, Quaternion.identity, base.transform);
				}
				else
				{
					explosion = LeanPool.Spawn(this.PrefabRuneExplodes, runeData.mPosTarget, Quaternion.identity, base.transform);
				}
				explosion.transform.SetParent(base.transform, false);
				// Hue and saturation come from the rune color; value is forced to 0.5, or 0.9 when
				// blue exceeds 1.2 times green. Example: (0.2, 0.3, 0.8) has 0.8 > 0.36, so value
				// becomes 0.9.
				Color.RGBToHSV(runeColor, out hue, out saturation, out value);
				value = 0.5f;
				if (runeColor.b > runeColor.g * 1.2f)
				{
					value = 0.9f;
				}
				explosion.GetComponent<PEffectMatchMade>().SetColor(Color.HSVToRGB(hue, saturation, value));
				// A shake starts only when none is running, so chained explosions do not restart
				// it.
				if (ScreenShakeCamIc.GetShakeTimeLeftS() <= 0f)
				{
					if (runeData.mRuneID == 4)
					{
						ScreenShakeCamIc.StartShakeS(8f, 0.6f, 0.02f, 1f);
					}
					else
					{
						ScreenShakeCamIc.StartShakeS(4f, 0.5f, 0.02f, 0.75f);
					}
				}
			}
			else if ((runeData.mFlags & 4u) == 4u)
			{
				// Bit 4 enqueues two arrows with effect ID -1 in directions 0 and 1, up and down
				// per the "SpawnRowArrow" branch; they appear when the queue delivers those
				// events.
				object[] data = new object[]
				{
					-1,
					runeData.mPosTarget,
					0
				};
				GameEventManagerIc.EnqueueEvent("SpawnRowArrow", data);
				data = new object[]
				{
					-1,
					runeData.mPosTarget,
					1
				};
				GameEventManagerIc.EnqueueEvent("SpawnRowArrow", data);
				if (ScreenShakeCamIc.GetShakeTimeLeftS() <= 0f)
				{
					ScreenShakeCamIc.StartShakeS(1f, 0.3f, 0.05f, 0.1f);
				}
			}
			else if ((runeData.mFlags & 8u) == 8u)
			{
				// Bit 8 does the same with directions 2 and 3, left and right.
				object[] data = new object[]
				{
					-1,
					runeData.mPosTarget,
					2
				};
				GameEventManagerIc.EnqueueEvent("SpawnRowArrow", data);
				data = new object[]
				{
					-1,
					runeData.mPosTarget,
					3
				};
				GameEventManagerIc.EnqueueEvent("SpawnRowArrow", data);
				if (ScreenShakeCamIc.GetShakeTimeLeftS() <= 0f)
				{
					ScreenShakeCamIc.StartShakeS(1f, 0.3f, 0.05f, 0.1f);
				}
			}
		}
		else if (pEvent.mEventType == "SpawnVisualEffect")
		{
			// Any other VisualEffectTypeAk is ignored; the cast to VisualEffectData throws if the
			// payload is some other type.
			if (((VisualEffectData)pEvent.mEventData).mType == VisualEffectTypeAk.ColorDestroyer)
			{
				VisualEffectColorDestroyer visualEffectColorDestroyer = (VisualEffectColorDestroyer)pEvent.mEventData;
				if (visualEffectColorDestroyer.mRuneId == -1)
				{
					return;
				}
				// Same value rule as the rune explosion: 0.5, or 0.9 for bluish runes.
				Color destroyerColor = this.GetRuneColor(visualEffectColorDestroyer.mRuneId);
				float destroyerHue;
				float destroyerSaturation;
				float destroyerValue;
				Color.RGBToHSV(destroyerColor, out destroyerHue, out destroyerSaturation, out destroyerValue);
				destroyerValue = 0.5f;
				if (destroyerColor.b > destroyerColor.g * 1.2f)
				{
					destroyerValue = 0.9f;
				}
				GameObject colorDestroyer = null;
				Vector3 mStartPos = visualEffectColorDestroyer.mStartPos;
				// Each projectile's path starts after the current delay, then the delay grows by
				// 0.02 before SetTimer. Example: the first end gets path delay 0.2 and timer delay
				// 0.22, the second 0.22 and 0.24.
				float delay = 0.2f;
				foreach (Vector3 end in visualEffectColorDestroyer.mEnds)
				{
					colorDestroyer = LeanPool.Spawn(this.PrefabColorDestroyer, mStartPos, Quaternion.identity, base.transform);
					colorDestroyer.transform.SetParent(base.transform, true);
					Vector3 endPos = end;
					float magnitude = (endPos - mStartPos).magnitude;
					// Builds a 10-point arc in the XY plane between start and end, passing the
					// straight-line distance; z is dropped.
					Vector3[] pointsOnArc = MathHelper.GetPointsOnArc(new Vector2(mStartPos.x, mStartPos.y), new Vector2(endPos.x, endPos.y), magnitude, 10, 0, 0f);
					float duration = 0.4f;
					colorDestroyer.GetComponent<PeffectColorDestroyer>().MoveOnPath2(pointsOnArc, duration, delay);
					delay += 0.02f;
					colorDestroyer.GetComponent<PeffectColorDestroyer>().SetTimer(duration, delay, 2f);
					colorDestroyer.GetComponent<PeffectColorDestroyer>().SetColor(Color.HSVToRGB(destroyerHue, destroyerSaturation, destroyerValue));
				}
				// One shake per event after all projectiles spawn; it still runs when mEnds is
				// empty.
				if (ScreenShakeCamIc.GetShakeTimeLeftS() <= 0f)
				{
					ScreenShakeCamIc.StartShakeS(1f, 0.3f, 0.05f, 0.1f);
				}
			}
		}
		else if (pEvent.mEventType == "CallLightning")
		{
			// Payload is a Vector3; this shake starts even when one is already running.
			Vector3 position = (Vector3)pEvent.mEventData;
			UnityEngine.Object.Destroy(LeanPool.Spawn(this.mLightning, position, Quaternion.identity, base.transform), 0.5f);
			ScreenShakeCamIc.StartShakeS(4f, 0.5f, 0.05f, 1f);
		}
		else if (pEvent.mEventType == "ShuffleEffects")
		{
			// Payload is a Vector2, widened to z = 0; the effect returns to the pool after 3 s.
			Vector2 shufflePos = (Vector2)pEvent.mEventData;
			LeanPool.Despawn(LeanPool.Spawn(this.mShuffleEffects, shufflePos, Quaternion.identity, base.transform), 3f);
			ScreenShakeCamIc.StartShakeS(3f, 0.5f, 0.05f, 1f);
		}
		else if (pEvent.mEventType == "SquareFlipped")
		{
			// Payload is object[]: [0] SquareType, [1] Sprite[] with at least one sprite, [2] the
			// square's GameObject carrying a Square component. Square types not listed produce
			// nothing.
			object[] flipData = (object[])pEvent.mEventData;
			SquareType squareType = (SquareType)flipData[0];
			switch (squareType)
			{
			case SquareType.COVERED:
			case SquareType.COVERED_TWICE:
			case SquareType.OBSTRUCTED:
			case SquareType.STICKY:
			case SquareType.STICKY_TWICE:
			case SquareType.OBSTRUCTED_TWICE:
			case SquareType.STAR_ESSENCE:
			case SquareType.STAR_ESSENCE_COVERED:
			case SquareType.LOCK_HOLY_WATER:
			case SquareType.LOCK_RUNE_NORMAL:
			case SquareType.INVISIBLE:
			case SquareType.ACHILLES_HEEL_UP:
			case SquareType.ACHILLES_HEEL_RIGHT:
			case SquareType.ACHILLES_HEEL_BOT:
			case SquareType.ACHILLES_HEEL_LEFT:
			{
				Sprite[] sprites = (Sprite[])flipData[1];
				GameObject squareObject = (GameObject)flipData[2];
				GameObject tossObject = LeanPool.Spawn(this.PrefabSquareToss, squareObject.transform.position, Quaternion.identity, base.transform);
				tossObject.transform.position = squareObject.transform.position;
				EffectSquareToss squareToss = tossObject.GetComponent<EffectSquareToss>();
				Square square = squareObject.GetComponent<Square>();
				// Squares with column mX below 9 toss with the sprite flipped on X.
				bool flipX = false;
				if (square.mX < 9)
				{
					flipX = true;
				}
				// A second sprite is optional and passed only when present.
				if (sprites.Length > 1)
				{
					squareToss.SetSprite(sprites[0], sprites[1], flipX);
				}
				else
				{
					squareToss.SetSprite(sprites[0], null, flipX);
				}
				squareToss.Fade(true, 0.1f);
				if (squareType == SquareType.STAR_ESSENCE)
				{
					GameObject starSquare = (GameObject)flipData[2];
					// World position of mStarEssenceRemaining's local origin, which is its pivot.
					Vector3 toPos = this.mStarEssenceRemaining.TransformPoint(Vector3.zero);
					EffectStarEssence starEssence = LeanPool.Spawn(this.PrefabStarEssence, starSquare.transform.position, Quaternion.identity, base.transform).GetComponent<EffectStarEssence>();
					starEssence.Fade(true, 0.1f, 0f);
					starEssence.BeginMovement(toPos, 0.7f, 0.3f);
					// Pauses rune falling and auto-matching for 0.6 s while the essence flies.
					RuneSpawner.ToggleAutoRuneFall(false);
					RuneSwapAndMatch.ToggleAutoMatch(false);
					LeanTween.delayedCall(0.6f, delegate
					{
						RuneSpawner.ToggleAutoRuneFall(true);
						RuneSwapAndMatch.ToggleAutoMatch(true);
					});
				}
				else if (squareType == SquareType.STAR_ESSENCE_COVERED)
				{
					GameObject coveredSquare = (GameObject)flipData[2];
					GameObject coverRemoved = LeanPool.Spawn(this.PrefabStarEssenceCoverRemoved, coveredSquare.transform.position, Quaternion.identity, base.transform);
					LeanPool.Despawn(coverRemoved, 3f);
				}
				else if (squareType == SquareType.LOCK_HOLY_WATER || squareType == SquareType.LOCK_RUNE_NORMAL || squareType == SquareType.STICKY)
				{
					GameObject lockedSquare = (GameObject)flipData[2];
					GameObject unlockEffect = LeanPool.Spawn(this.PrefabRunelockUnlocked, lockedSquare.transform.position, Quaternion.identity, base.transform);
					LeanPool.Despawn(unlockEffect, 5.01f);
					RuneSpawner.ToggleAutoRuneFall(false);
					RuneSwapAndMatch.ToggleAutoMatch(false);
					LeanTween.delayedCall(1f, delegate
					{
						RuneSpawner.ToggleAutoRuneFall(true);
						RuneSwapAndMatch.ToggleAutoMatch(true);
					});
				}
				break;
			}
			}
		}
		else if (pEvent.mEventType == "MatchMadeAuto")
		{
			// Only in GamePlay with no tutorial help showing. Exactly 4, 7 and 11 cumulative auto
			// matches queue pop-ups 1, 2 and 3 with waits of 1.5, 1.5 and 1 s; other counts queue
			// nothing.
			if (PlayHandler.GetPlayState() == PlayHandler.PlayState.GamePlay && !TutorialScript.HelpIsShowing())
			{
				RuneMatchResult runeMatchResult = (RuneMatchResult)pEvent.mEventData;
				int autoMatchCount = GameManagerIc.GetPlayStats().mAutoMatchCount;
				if (autoMatchCount == 4)
				{
					this.mPopUpIndex = 1;
					this.mAnimateText = true;
					this.mWaitTimer = 1.5f;
				}
				else if (autoMatchCount == 7)
				{
					this.mPopUpIndex = 2;
					this.mAnimateText = true;
					this.mWaitTimer = 1.5f;
				}
				else if (autoMatchCount == 11)
				{
					this.mPopUpIndex = 3;
					this.mAnimateText = true;
					this.mWaitTimer = 1f;
					if (ScreenShakeCamIc.GetShakeTimeLeftS() <= 0f)
					{
						ScreenShakeCamIc.StartShakeS(1f, 0.3f, 0.05f, 0.1f);
					}
				}
				// mAnimateText may still be true from an earlier pending pop-up, in which case the
				// position moves to this match's square even when the count is not 4, 7 or 11.
				if (this.mAnimateText)
				{
					this.mAnimateTextPos = runeMatchResult.mSqTested.mSquare.transform.position;
				}
			}
		}
		else if (pEvent.mEventType == "PopUpText")
		{
			// Payload is the pop-up index; the 0.01 s wait makes Update spawn it on a following
			// frame at the board centre.
			this.mPopUpIndex = (int)pEvent.mEventData;
			this.mAnimateText = true;
			this.mWaitTimer = 0.01f;
			this.mAnimateTextPos = this.GetBoardCentrePos();
		}
		else if (pEvent.mEventType == "SpawnRowArrow")
		{
			// Payload is object[]: [0] effect ID, [1] start Vector3, [2] direction 0 to 3, and an
			// optional [3] BoxCollider2D.
			object[] arrowData = (object[])pEvent.mEventData;
			int effectId = (int)arrowData[0];
			Vector3 startPos = (Vector3)arrowData[1];
			int direction = (int)arrowData[2];
			BoxCollider2D ignoredCollider = null;
			if (arrowData.Length > 3)
			{
				ignoredCollider = (BoxCollider2D)arrowData[3];
			}
			float duration = 1.8f;
			Vector3 targetPos = Vector3.zero;
			Vector3 offset = Vector3.zero;
			// Directions 0 and 1 move 768 up or down over 1.8 s; 2 and 3 move 1366 left or right
			// over 3.2 s; the arrow spawns 56 ahead. Example: start (100, 200, 0) with direction 3
			// spawns at (156, 200, 0) and targets (1466, 200, 0). Any other direction leaves
			// offset and target at zero.
			switch (direction)
			{
			case 0:
				targetPos = startPos + new Vector3(0f, 768f);
				offset = new Vector3(0f, 56f, 0f);
				break;
			case 1:
				targetPos = startPos + new Vector3(0f, -768f);
				offset = new Vector3(0f, -56f, 0f);
				break;
			case 2:
				duration = 3.2f;
				targetPos = startPos + new Vector3(-1366f, 0f);
				offset = new Vector3(-56f, 0f, 0f);
				break;
			case 3:
				duration = 3.2f;
				targetPos = startPos + new Vector3(1366f, 0f);
				offset = new Vector3(56f, 0f, 0f);
				break;
			}
			GameObject arrow = LeanPool.Spawn(this.PrefabRowColumnDestroyer, startPos + offset, Quaternion.identity, base.transform);
			LeanTween.moveLocal(arrow, targetPos, duration);
			PeffectRowColDestroyer rowColDestroyer = arrow.GetComponent<PeffectRowColDestroyer>();
			rowColDestroyer.mEffectID = effectId;
			rowColDestroyer.SetTimer(duration, 0.01f);
			// The int is cast straight to PeffectRowColDestroyer.Direction, so 0 to 3 must match
			// that enum's order.
			rowColDestroyer.DirectionSetter((PeffectRowColDestroyer.Direction)direction);
			if (ignoredCollider != null)
			{
				// Adds a PolygonCollider2D to the arrow and stops it colliding with the given
				// collider.
				Physics2D.IgnoreCollision(arrow.AddComponent<PolygonCollider2D>(), ignoredCollider);
			}
		}
		else if (pEvent.mEventType == "ShowVfxSparks")
		{
			// Payload is a Vector3; the sparks return to the pool after 1.01 s.
			Vector3 sparksPos = (Vector3)pEvent.mEventData;
			GameObject sparks = LeanPool.Spawn(this.PrefabCollisonEffect, sparksPos, Quaternion.identity, base.transform);
			sparks.transform.position = sparksPos;
			LeanPool.Despawn(sparks, 1.01f);
		}
		else if (pEvent.mEventType == "ShowVfxBombExplosion")
		{
			// Payload is object[] with the Vector3 position at [0]; no despawn is scheduled here.
			Vector3 bombPos = (Vector3)((object[])pEvent.mEventData)[0];
			LeanPool.Spawn(this.PrefabRuneExplodes, bombPos, Quaternion.identity, base.transform).transform.SetParent(base.transform, false);
		}
		else if (pEvent.mEventType == "ShowVfxLavaBombExplosion")
		{
			Vector3 lavaPos = (Vector3)((object[])pEvent.mEventData)[0];
			LeanPool.Spawn(this.PrefabLavaSquareExplodes, lavaPos, Quaternion.identity, base.transform).transform.SetParent(base.transform, false);
		}
		else if (pEvent.mEventType == "ShowRecoilSparks")
		{
			// Payload is object[]: [0] Vector3 position, [1] side. The sparks sit 32 units away:
			// side 0 below, 1 left, 2 above, 3 right; any other side uses no offset.
			object[] recoilData = (object[])pEvent.mEventData;
			Vector3 recoilPos = (Vector3)recoilData[0];
			int side = (int)recoilData[1];
			float sparkOffset = 16f * 2f;
			Vector3 offset = Vector3.zero;
			switch (side)
			{
			case 0:
				offset.y = -sparkOffset;
				break;
			case 1:
				offset.x = -sparkOffset;
				break;
			case 2:
				offset.y = sparkOffset;
				break;
			case 3:
				offset.x = sparkOffset;
				break;
			}
			GameObject recoilSparks = LeanPool.Spawn(this.PrefabSparksRecoil, recoilPos + offset, Quaternion.identity, base.transform);
			LeanPool.Despawn(recoilSparks, 1.01f);
		}
		else if (pEvent.mEventType == "ShowRuneSpawningHighlight")
		{
			// Payload is object[] with the rune GameObject at [0]; objects without a Rune, and
			// rune ID 1, get no highlight.
			GameObject runeObject = (GameObject)((object[])pEvent.mEventData)[0];
			Rune rune = runeObject.GetComponent<Rune>();
			if (rune != null && rune.mRuneData.mRuneID != 1)
			{
				// Parented to the rune so it follows it; local scale is reset to one because a
				// pooled instance may return with another scale.
				GameObject highlight = LeanPool.Spawn(this.PrefabSpecialRuneSpawn, runeObject.transform.position, Quaternion.identity, runeObject.transform);
				highlight.transform.localScale = Vector3.one;
				// The highlight is stored on the rune and returned to the pool after 4.01 s.
				runeObject.GetComponent<Rune>().ParticleSystemChild = highlight;
				LeanPool.Despawn(highlight, 4.01f);
			}
		}
		else if (pEvent.mEventType == "ShowRuneLockUnlocking")
		{
			// Payload is object[] with the Vector3 position at [0]; the effect returns to the pool
			// after 4.01 s.
			Vector3 unlockPos = (Vector3)((object[])pEvent.mEventData)[0];
			GameObject unlockEffect = LeanPool.Spawn(this.PrefabRunelockUnlocked, unlockPos, Quaternion.identity, base.transform);
			LeanPool.Despawn(unlockEffect, 4.01f);
		}
	}

	/// <summary>
	/// Runs once per frame from Update. A pending pop-up waits until mWaitTimer reaches zero or
	/// below, then spawns on the next frame; a new request before then overwrites index, timer and
	/// position. Example: a 1.5 s wait at 60 fps takes about 90 frames.
	/// </summary>
	private void UpdateVisualEffects(float pDt)
	{
		if (this.mWaitTimer > 0f && this.mAnimateText)
		{
			this.mWaitTimer -= Time.deltaTime;
		}
		else if (this.mAnimateText)
		{
			this.mAnimateText = false;
			this.SetPopUpTxt(this.mPopUpIndex);
		}
		if (this.mFXTimer > 0f)
		{
			this.mFXTimer -= pDt;
		}
		else if (this.mFXTimer <= 0f)
		{
			this.mFXTimer = 0f;
			for (int i = 0; i < this.mPopUpText.Count; i++)
			{
				UnityEngine.Object.Destroy(this.mPopUpText[i]);
			}
		}
	}

	/// <summary>
	/// Samples the centre pixel of the middle frame of the rune's sprite array and caches it per
	/// ID. Example: 5 frames pick index 2; a rect with x 128 and width 64 gives pX 160. GetPixel
	/// needs the texture to be readable.
	/// </summary>
	private Color GetRuneColor(int pRuneID)
	{
		if (!this.mColsRuneDestroyed.ContainsKey(pRuneID))
		{
			Sprite[] runeSpriteArray = RuneSpawner.GetRuneSpriteArray(pRuneID);
			Sprite sprite = runeSpriteArray[runeSpriteArray.Length / 2];
			Texture2D texture2D = sprite.texture;
			int pX = (int)(sprite.rect.x + sprite.rect.width / 2f);
			int pY = (int)(sprite.rect.y + sprite.rect.height / 2f);
			Color pixel = texture2D.GetPixel(pX, pY);
			this.mColsRuneDestroyed[pRuneID] = pixel;
		}
		return this.mColsRuneDestroyed[pRuneID];
	}

	/// <summary>
	/// Spawns mPopTxtList[pIndex] at mAnimateTextPos with its own scale animation per index;
	/// indices outside 0 to 4 spawn nothing.
	/// </summary>
	private void SetPopUpTxt(int pIndex)
	{
		float scaleTime = 0.5f;
		Vector3 pos = new Vector3(this.mAnimateTextPos.x, this.mAnimateTextPos.y, 0f);
		switch (pIndex)
		{
		// Grows from 0.1 to full size in 0.5 s and shrinks to zero starting at 2.3 s.
		case 0:
		{
			GameObject popUp = LeanPool.Spawn(this.mPopTxtList[0], pos, Quaternion.identity, base.gameObject.transform);
			RectTransform popUpRect = popUp.GetComponent<RectTransform>();
			EffectTextMeshText popUpText = popUp.GetComponent<EffectTextMeshText>();
			popUpText.LifeCycle(0.3f, 2f, 0.2f);
			popUpRect.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			LeanTween.scale(popUpRect, new Vector3(1f, 1f, 1f), scaleTime).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scale(popUpRect, new Vector3(0f, 0f, 0f), scaleTime).setEase(LeanTweenType.easeInQuad).setDelay(2.3f);
			break;
		}
		// Starts 20 below, grows in 0.5 s, then rises to pos.y over the remaining 1.8 s before
		// shrinking at 2.3 s.
		case 1:
		{
			Vector3 startPosition = new Vector3(pos.x, pos.y - 20f, pos.z);
			GameObject popUp = LeanPool.Spawn(this.mPopTxtList[1], startPosition, Quaternion.identity, base.gameObject.transform);
			EffectTextMeshText popUpText = popUp.GetComponent<EffectTextMeshText>();
			popUpText.LifeCycle(0.3f, 2f, 0.2f);
			popUpText.SizeCycle(2.3f - scaleTime, scaleTime);
			RectTransform popUpRect = popUp.GetComponent<RectTransform>();
			popUpRect.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			LeanTween.scale(popUpRect, new Vector3(1f, 1f, 1f), scaleTime).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocalY(popUpRect.gameObject, pos.y, 2.3f - scaleTime).setDelay(scaleTime);
			LeanTween.scale(popUpRect, new Vector3(0f, 0f, 0f), scaleTime).setEase(LeanTweenType.easeInQuad).setDelay(2.3f);
			break;
		}
		// Starts 40 above with 0.4 s scaling and shrinks at 2.2 s; its start scale is not set, so
		// it begins from whatever scale the instance already has.
		case 2:
		case 4:
		{
			pos += new Vector3(0f, 40f, 0f);
			scaleTime = 0.4f;
			GameObject popUp = LeanPool.Spawn(this.mPopTxtList[pIndex], pos, Quaternion.identity, base.gameObject.transform);
			popUp.GetComponent<EffectTextMeshText>().LifeCycle(0.2f, 2f, 0.4f);
			RectTransform popUpRect = popUp.GetComponent<RectTransform>();
			LeanTween.scale(popUpRect, new Vector3(1f, 1f, 1f), scaleTime).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(popUpRect, new Vector3(0f, 0f, 0f), scaleTime).setEase(LeanTweenType.easeOutQuad).setDelay(2.2f);
			break;
		}
		// Starts 30 below at half scale, spins one full turn while growing in 0.5 s and shrinks at
		// 2.4 s.
		case 3:
		{
			pos -= new Vector3(0f, 30f, 0f);
			GameObject popUp = LeanPool.Spawn(this.mPopTxtList[pIndex], pos, Quaternion.identity, base.gameObject.transform);
			popUp.GetComponent<EffectTextMeshText>().LifeCycle(0.3f, 2.3f, 0.1f);
			RectTransform popUpRect = popUp.GetComponent<RectTransform>();
			popUpRect.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			LeanTween.scale(popUpRect, new Vector3(1f, 1f, 1f), scaleTime).setEase(LeanTweenType.easeInQuad);
			LeanTween.rotate(popUpRect, -360.1f, scaleTime).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(popUpRect, new Vector3(0f, 0f, 0f), scaleTime).setEase(LeanTweenType.easeOutQuad).setDelay(2.4f);
			break;
		}
		}
	}

	/// <summary>
	/// For MATCH3 and MATCH3_PUZZLE returns the board centre fetched from BoardManager on the first
	/// call and cached; other game types get Vector3.zero.
	/// </summary>
	private Vector3 GetBoardCentrePos()
	{
		Vector3 result = Vector3.zero;
		if (GameManagerIc.GetGameType() == GameTypes.MATCH3 || GameManagerIc.GetGameType() == GameTypes.MATCH3_PUZZLE)
		{
			if (!this.mGotBoardCentre)
			{
				this.mGotBoardCentre = true;
				this.mBoardCentrePos = BoardManager.GetBoardCentrePos();
			}
			result = this.mBoardCentrePos;
		}
		return result;
	}
}
