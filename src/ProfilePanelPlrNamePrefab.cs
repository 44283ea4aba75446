/*
 * Holds the text and button of one entry in the profile list, and marks the entry as selected by
 * showing or hiding the Image component on its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfilePanelPlrNamePrefab : MonoBehaviour
{
    //=============================================================================
    // Flags & Properties
    //=============================================================================
    /// <summary>
    /// The button text.
    /// </summary>
    public Text ButtonText;
	/// <summary>
	/// The assigned button
	/// </summary>
	public Button Button;
   
    //=============================================================================
    // Methods
    //=============================================================================
    public void Highlight(bool pHighlight) {
		// Only the Image's enabled state changes, so the text and button stay visible and
		// clickable either way; the GameObject must carry an Image or this call throws.
		if (pHighlight)
			gameObject.GetComponent <Image>().enabled = true;
		else
			gameObject.GetComponent <Image>().enabled = false;
	}
}
