/*
 * Holds one puzzle on the board and sequences its start and win effects. Start attaches a
 * JigsawPiece to each child of the controller and makes a transparent glow copy of the background,
 * drawn one order above it. StartPuzzle, started by JigsawBoardManager once the board has slid in,
 * prepares and scatters the pieces and tints the background. After one more second it activates
 * the pieces and calls AnimFinished to enable input. PuzzleWon deactivates the pieces, restores
 * the colour and pulses the glow copy.
 */
using System.Collections;
using UnityEngine;

public class PuzzleParent : MonoBehaviour
{ 
    public PuzzleController mPuzzleController;
    public SpriteRenderer mPuzzleBackground;
    public Color mBackgroundColor;
    public GameObject PrefabShadowObj;
    public GameObject PrefabGlowObj;
    public ParticleSystem Psys;

    private Color mOrigColor;
    private GameObject mGlowImg;
    public Material GlowMaterial;

    public void Start()
	{
        foreach (Transform lChild in mPuzzleController.transform)
		{
            var lJigsaw = lChild.gameObject.AddComponent<JigsawPiece>();
            lJigsaw.PrefabObjShadow = PrefabShadowObj;
            lJigsaw.PrefabObjGlow = PrefabGlowObj;
        }
        // Cloning the background makes the glow copy match its sprite and placement.
        mGlowImg = Instantiate(mPuzzleBackground.gameObject, transform);
        var lSprRndrr = mGlowImg.GetComponent<SpriteRenderer>();
        lSprRndrr.material = GlowMaterial;
        lSprRndrr.color = new Color(1, 1, 1, 0);
        lSprRndrr.sortingOrder = lSprRndrr.sortingOrder + 1;
    }

    public IEnumerator StartPuzzle()
	{
        mPuzzleController.Prepare();
        yield return new WaitForSeconds(0.5f);
        mPuzzleController.DecomposePuzzle();
        mPuzzleController.invertedRules = false;
        // Saved so FlashSize can tween the background back to it on a win.
        mOrigColor = mPuzzleBackground.color;
        mPuzzleBackground.color = mBackgroundColor;
        StartCoroutine(StartP());
    }

    private IEnumerator StartP()
	{
        yield return new WaitForSeconds(1f);
        mPuzzleController.SetPiecesActive(true);
        JigsawBoardManager.AnimFinished();
    }

    public void PuzzleWon()
	{
        mPuzzleController.SetPiecesActive(false);
        var lObj = mPuzzleBackground.gameObject;
        StartCoroutine(FlashSize(lObj, 2, 0.3f));
    }

    private IEnumerator FlashSize(GameObject pGameObj, int pHalfCycles, float pTimerPerHalfCycle)
	{
        var pCounter = 0;
        var aWaiter = new WaitForSeconds(pTimerPerHalfCycle);
        Psys.Play();
        LeanTween.color(pGameObj, mOrigColor, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Half cycles are counted as in JigsawPiece: 2 × 0.3 s gives one pulse. Each fade lasts
        // 0.285 s, so it ends before the next one starts.
        while (pCounter < pHalfCycles)
		{
            LeanTween.alpha(mGlowImg, 0.5f, pTimerPerHalfCycle * 0.95f);
            yield return aWaiter;
            pCounter++;
            LeanTween.alpha(mGlowImg, 0f, pTimerPerHalfCycle * 0.95f);
            yield return aWaiter;
            pCounter++;
        }
    }
}
