/*
 * Sets text and fades the alpha of a TextMeshPro or TextMeshProUGUI on the same GameObject using
 * LeanTween value tweens. Awake caches both lookups; SetText and Fade use the 3D component when
 * present, otherwise the UI one, and do nothing if neither exists. Fade keeps the current RGB and
 * animates only alpha.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FadeTmProText : MonoBehaviour {
	/// <summary>
	/// Working color that each tween callback updates and writes back; overlapping fades all write
	/// into this one field.
	/// </summary>
	Color mCurColor = Color.white;

    TextMeshPro         mTMesh      = null;
    TextMeshProUGUI     mTMeshUI    = null;

	private void Awake() {
		mTMesh      = gameObject.GetComponent<TextMeshPro>();
		mTMeshUI    = gameObject.GetComponent<TextMeshProUGUI>();
	}

    public void SetText(string pText) {
        // Null or empty text is ignored, so the previous text stays.
        if (!string.IsNullOrEmpty(pText)) {
            if (mTMesh != null) {
                mTMesh.text = pText;
            }
            else if (mTMeshUI != null) {
                mTMeshUI.text = pText;
            }
        }
    }

	public void Fade(bool pFadeIn, float pTimer)
    {
        // Fade in first forces alpha to 0, then tweens 0 to 1 over pTimer seconds. Fade out starts
        // from the current alpha, for example 0.6 down to 0.
        if (pFadeIn == true) {
            if (mTMesh != null) {
                mCurColor = mTMesh.color;
                mCurColor.a = 0.0f;
                mTMesh.color = mCurColor;
                
                LeanTween.value(0, 1, pTimer).setOnUpdate( (float pVal)=> {
                    mCurColor.a = pVal;
                    mTMesh.color = mCurColor;
                });
            }
            else if (mTMeshUI != null) {
                mCurColor = mTMeshUI.color;
                mCurColor.a = 0.0f;
                mTMeshUI.color = mCurColor;
                
                LeanTween.value(0, 1, pTimer).setOnUpdate( (float pVal)=> {
                    mCurColor.a = pVal;
                    mTMeshUI.color = mCurColor;
                });
            }
        }
        else {  // Fade Out
            if (mTMesh != null) {
                mCurColor = mTMesh.color;
                
                LeanTween.value(mCurColor.a, 0, pTimer).setOnUpdate( (float pVal)=> {
                    mCurColor.a = pVal;
                    mTMesh.color = mCurColor;
                });
            }
            else if (mTMeshUI != null) {
                mCurColor = mTMeshUI.color;
                
                LeanTween.value(mCurColor.a, 0, pTimer).setOnUpdate( (float pVal)=> {
                    mCurColor.a = pVal;
                    mTMeshUI.color = mCurColor;
                });
            }

        }
    }
}
