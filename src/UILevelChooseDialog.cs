/*
 * Builds a level-select list. Init clears the content parent and creates one button per level.
 * Each click plays a sound, enqueues StartPlayingLevel with that button's index and fades the
 * dialog out. OnButtonClose fades it out without choosing a level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelChooseDialog : MonoBehaviour
{
    //
    //--- Public ---------------------------------------
    //
    public GameObject Container;
    public GameObject ContentParent;
    public GameObject PrefabButton;

    public void Init(int pNumLevels)
    {
        FadeCanvasGroupPanel lDialogPanel = GetComponent<FadeCanvasGroupPanel>();

        foreach (Transform lTransform in ContentParent.transform)
        {
            // Destroy is deferred to the end of the frame, so the old buttons still exist while
            // the new ones are created.
            Destroy(lTransform.gameObject);
        }

        for (int lLevelInx = 0; lLevelInx < pNumLevels; lLevelInx++)
        {
            GameObject lButton = Instantiate(PrefabButton, ContentParent.transform);
            UILevelChooserButton lLevelChooserButton = lButton.GetComponent<UILevelChooserButton>();
            // Labels are zero-based: with 3 levels the buttons read 0, 1 and 2.
            lLevelChooserButton.mTextLvlNo.text = lLevelInx.ToString();

            // A C# for loop shares one variable across all iterations, so without this copy every
            // click would send pNumLevels instead of its own index.
            int lClosuredIx = lLevelInx; 
            lLevelChooserButton.mButton.onClick.AddListener(delegate ()
            {
                AudioManager.PlaySfx("ui_button_click_big");
                GameEventManagerIc.EnqueueEvent("StartPlayingLevel", lClosuredIx);
                lDialogPanel.Fade(false, 0.2f, 0.2f);
            });

            mButtons.Add(lLevelChooserButton);
        }
    }

    public void OnButtonClose(int pIx)
    {
        AudioManager.PlaySfx("ui_button_click_small");
        GetComponent<FadeCanvasGroupPanel>().Fade(false, 0.2f, 0.2f);
    }

    //
    //--- Private ---------------------------------------
    //
    private List<UILevelChooserButton> mButtons = new List<UILevelChooserButton>();
}
