/*
 * Shows an animated help screen. On start it sizes the grid cells, replaces the spawn panel's
 * children with four hidden copies of the help item prefab, and scales and fades the main panel
 * in. A chain of coroutines then shows the items one at a time. Each new item fades in as the
 * previous one fades out, and after the last one the continue button is enabled and the cycle
 * starts again from the first. The continue button fades the panel out, and Update deactivates the
 * object once that tween time has passed, which also stops the coroutine chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HelpScript : MonoBehaviour
{
    public float aPaddingX = 20.0f;
    public float aPaddingY = 20.0f;

    public GameObject MainPanel;
    public RectTransform HelpPanel;
    public GridLayoutGroup HelpPanelLayoutGroup;

    public GameObject HelpItemSpawnPanel;
    public GameObject HelpItems;

    public Button ContinueButton;

    private bool mIsFadingOut = false;
    private float mFadeTimer = 0.0f;

    private float mEachItemDuration = 6.0f;

    // Use this for initialization
    void Start()
    {
        // Each cell is half the panel less the padding: a 400 by 300 panel with the default
        // padding of 20 gives 180 by 130 cells.
        var aCellWidth = HelpPanel.rect.width / 2 - aPaddingX;
        var aCellHeight = HelpPanel.rect.height / 2 - aPaddingY;
        HelpPanelLayoutGroup.cellSize = new Vector2(aCellWidth, aCellHeight);

        //destroy old
        for (int i = 0; i < HelpItemSpawnPanel.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // this loop and every old child is reached.
            Destroy(HelpItemSpawnPanel.transform.GetChild(i).gameObject);
        }

        //spawn new
        for (int i = 0; i < 4; i++)
        {
            var aItem = Instantiate(HelpItems, HelpItemSpawnPanel.transform);
            var aCG = aItem.GetComponent<CanvasGroup>();
            // Items start fully transparent, and the coroutine reveals them one by one.
            aCG.alpha = 0;
        }

        // easeOutBack makes the panel overshoot full size slightly before it settles.
        Fade(true, 0.3f, 0.2f, LeanTweenType.easeOutBack);

        // The button stays disabled until every item has been shown once.
        ContinueButton.interactable = false;

        //item UI fade-in
        if (HelpItemSpawnPanel.transform.childCount > 0)
        {
            // The first item appears after two seconds, and at index 0 no earlier item needs
            // fading out.
            StartCoroutine(SpawnEachHelpItem(2.0f, 0));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (mIsFadingOut)
        {
            // Counts down the pTimer + pDelay set by a fade-out; with the continue button's values
            // that is 0.3 + 0.2 = 0.5 seconds.
            mFadeTimer -= UnityEngine.Time.deltaTime;
            //deactive at the end of the fade out duration
            if (mFadeTimer <= 0.0f)
            {
                // Deactivating the object also stops its running coroutines, which ends the item
                // cycle.
                mIsFadingOut = false;

                //When fading back to menu
                gameObject.SetActive(false);
            }
        }
    }

    public void OnClickContinueButton()
    {
        Fade(false, 0.3f, 0.2f, LeanTweenType.linear);
    }

    public void Fade(bool pFadeIn, float pTimer, float pDelay, LeanTweenType pAnimType = LeanTweenType.linear)
    {
        //Start and end preparations
        if (pFadeIn)
        {
            //fading in
            HelpPanel.gameObject.SetActive(true);

            //animation
            LeanTween.alphaCanvas(MainPanel.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);
            
            var aRectTrans = MainPanel.GetComponent<RectTransform>();
            // Scale is reset to half before every fade-in, so the panel always grows from 0.5 to 1
            // whatever a fade-out left behind.
            aRectTrans.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            LeanTween.scale(aRectTrans, new Vector3(1.0f, 1.0f, 1.0f), pTimer).setDelay(pDelay).setEase(pAnimType);
        }
        else
        {
            //fading out
            //Anim
            LeanTween.alphaCanvas(MainPanel.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
            LeanTween.scale(MainPanel.GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay);

            mIsFadingOut = true;
            // Update deactivates the object once both the delay and the tween have elapsed.
            mFadeTimer = pTimer + pDelay;
        }
    }

    private IEnumerator SpawnEachHelpItem(float pDelay, int pChildNumber)
    {
        yield return new WaitForSeconds(pDelay);

        // Fades out the item from the previous step; at index 0 there is none, because the cycle's
        // last step already faded out the final item.
        if (pChildNumber > 0)
        {
            var aIndItem = HelpItemSpawnPanel.transform.GetChild(pChildNumber - 1).gameObject;
            FadeItem(aIndItem, false, 0.3f, 0.2f, LeanTweenType.linear);
        }

        // Each step starts the next as a separate coroutine rather than looping, so the chain runs
        // until deactivation and each item stays visible for mEachItemDuration seconds.
        if (pChildNumber < HelpItemSpawnPanel.transform.childCount)
        {
            var aIndItem = HelpItemSpawnPanel.transform.GetChild(pChildNumber).gameObject;
            FadeItem(aIndItem, true, 0.6f, 0.2f, LeanTweenType.linear);

            //Continue to do this repetitively until you reach last 
            StartCoroutine(SpawnEachHelpItem(mEachItemDuration, pChildNumber + 1));
        }
        else
        {
            //turn on btn
            ContinueButton.interactable = true;
            // After the last item, one full mEachItemDuration passes with no item showing before
            // index 0 fades in again; the button stays enabled from here on.
            StartCoroutine(SpawnEachHelpItem(mEachItemDuration, 0));
        }
    }

    /// <summary>
    /// Applies the same scale-and-fade pair as Fade to a single help item, without the deactivation
    /// countdown.
    /// </summary>
    private void FadeItem(GameObject pIndItem, bool pFadeIn, float pTimer, float pDelay, LeanTweenType pAnimType = LeanTweenType.linear)
    {
        //Start and end preparations
        if (pFadeIn)
        {
            //animation
            LeanTween.alphaCanvas(pIndItem.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);

            var aRectTrans = pIndItem.GetComponent<RectTransform>();
            aRectTrans.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            LeanTween.scale(aRectTrans, new Vector3(1.0f, 1.0f, 1.0f), pTimer).setDelay(pDelay).setEase(pAnimType);
        }
        else
        {
            //Anim
            LeanTween.alphaCanvas(pIndItem.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
            LeanTween.scale(pIndItem.GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay);
        }
    }
}
