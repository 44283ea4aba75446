using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The memory board: face-down card pairs, shuffled over a grid of 6 columns. FlipCards reports
/// each card that turns face up; two in a row with the same mCardIndex are a match. One instance
/// per scene; the static helpers reach it through mInstance.
/// </summary>
public class MemoryBoardManager : MonoBehaviour
{
	public enum GridSize
	{
		GS_6X4,
		GS_6X5
	}

	private static MemoryBoardManager mInstance;

	public GridSize mGridSize;
	public GameObject mCardPrefab;
	/// <summary>
	/// One front image per pair; the card index picks it, so 15 are needed for the 6x5 grid.
	/// </summary>
	public Sprite[] mCardFaces;
	public Vector2 mCardSpacing = new Vector2(150f, 140f);

	private List<FlipCards> mCards = new List<FlipCards>();
	private FlipCards mFirstCard;
	private int mMatchedCards;
	private bool mInit;
	private bool mGameEnded;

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

	public void Init()
	{
		int lRows = mGridSize == GridSize.GS_6X5 ? 5 : 4;
		int lCount = 6 * lRows;

		List<int> lIndices = new List<int>();
		for (int i = 0; i < lCount / 2; i++)
		{
			lIndices.Add(i);
			lIndices.Add(i);
		}
		for (int i = lIndices.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int lTmp = lIndices[i];
			lIndices[i] = lIndices[j];
			lIndices[j] = lTmp;
		}

		// The cards are children of the board, so the slide-in tweens on this transform move them
		// too. Their front image stays transparent until the card turns.
		for (int i = 0; i < lCount; i++)
		{
			FlipCards lCard = Instantiate(mCardPrefab, transform, false).GetComponent<FlipCards>();
			lCard.mCardIndex = lIndices[i];
			lCard.mSprtRndrrFrontImg.sprite = mCardFaces[lIndices[i]];
			lCard.mSprtRndrrFrontImg.color = new Color(1f, 1f, 1f, 0f);
			lCard.transform.localPosition = new Vector3((i % 6 - 2.5f) * mCardSpacing.x, ((lRows - 1) * 0.5f - i / 6) * mCardSpacing.y, 0f);
			mCards.Add(lCard);
		}

		transform.Rotate(0f, 0f, 180f);
		transform.localScale = new Vector3(0.2f, 0.2f, 1f);
		transform.position = new Vector3(1280f, -900f, 0f);
		LeanTween.scale(gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.rotateZ(gameObject, 0f, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		LeanTween.moveLocal(gameObject, new Vector3(0f, -30f, 0f), 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f).setOnComplete(AnimFinished);
		GameEventManagerIc.EnqueueEvent("BoardSlidingIn", 0.1f);
	}

	private void AnimFinished()
	{
		mInit = true;
		GameEventManagerIc.EnqueueEvent("PlaySfxLevelStart", "Memory");
		GameEventManagerIc.EnqueueEvent("ShowMiniGameHelpIfRequired", "Memory");
	}

	/// <summary>
	/// A card may be turned once the board is in place, while the game runs and fewer than two
	/// unmatched cards are face up.
	/// </summary>
	public static bool CanSelect()
	{
		if (!mInstance.mInit || mInstance.mGameEnded || MiniGameManager.IsPaused()) return false;
		int lFaceUp = 0;
		foreach (FlipCards lCard in mInstance.mCards)
		{
			if (lCard.mIsFlipped) lFaceUp++;
		}
		return lFaceUp - mInstance.mMatchedCards < 2;
	}

	/// <summary>
	/// Called by a card that has turned face up. The first card of a pair waits for the second;
	/// on a mismatch the first card is turned back here and false turns back the second.
	/// </summary>
	public static bool SetSelectedCards(FlipCards pCard)
	{
		if (mInstance.mGameEnded) return true;
		if (mInstance.mFirstCard == null)
		{
			mInstance.mFirstCard = pCard;
			return true;
		}

		FlipCards lFirst = mInstance.mFirstCard;
		mInstance.mFirstCard = null;
		if (lFirst.mCardIndex == pCard.mCardIndex)
		{
			mInstance.mMatchedCards += 2;
			GameEventManagerIc.EnqueueEvent("MemoryCardsMatched", "");
			if (mInstance.mMatchedCards == mInstance.mCards.Count)
			{
				mInstance.Won();
			}
			return true;
		}

		GameEventManagerIc.EnqueueEvent("MemoryCardsNotMatched", "");
		lFirst.ResetC();
		return false;
	}

	private void Won()
	{
		mGameEnded = true;
		GameEventManagerIc.EnqueueEvent("MemoryGameCleared", "");
		GameEventManagerIc.EnqueueEvent("Fireworks", "");
		MiniGameManager.GameEnded(true);
		StartCoroutine(RemoveBoard());
	}

	public void Lost()
	{
		if (mGameEnded) return;
		mGameEnded = true;
		MiniGameManager.GameEnded(false);
		StartCoroutine(RemoveBoard());
	}

	private IEnumerator RemoveBoard()
	{
		// The wait lets the celebration particles play before the board leaves.
		yield return new WaitForSeconds(3.0f);
		float lDur = 1.8f;
		GameEventManagerIc.EnqueueEvent("SfxRemoveBoard", "");
		LeanTween.scale(gameObject, new Vector3(0.2f, 0.2f, 1f), lDur).setEase(LeanTweenType.easeInQuad);
		LeanTween.rotateAroundLocal(gameObject, Vector3.forward, -720.0f, lDur).setEase(LeanTweenType.easeInQuad);
		LeanTween.moveLocal(gameObject, new Vector3(1280f, -900f, 0f), lDur).setEase(LeanTweenType.easeInCubic);
		yield return new WaitForSeconds(lDur);
		GameEventManagerIc.EnqueueEvent("FinishedRemoveBoard", "");
		Destroy(gameObject);
	}

	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("SkipMinigame", MemoryEventHandler);
	}

	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("SkipMinigame", MemoryEventHandler);
	}

	private void MemoryEventHandler(GameEventIc pEvent)
	{
		// Skipping counts as a win unless the game has already ended.
		if (pEvent.mEventType == "SkipMinigame" && !mGameEnded)
		{
			Won();
		}
	}
}
