/*
 * Holds the Button and Text that UILevelChooseDialog sets up for each level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelChooserButton : MonoBehaviour
{
    public Button mButton;
    public Text mTextLvlNo;
}
