/*
 * A text entry for one object to find. It caches its TextMeshProUGUI, fades the text in, and
 * centres its pivot and particle system on the text. A fade-out plays the particles and starts a
 * timed sequence in Update. After 0.8 s plus the delay it grows 1.2 times over 0.3 s, then shrinks
 * to a tenth while fading to transparent over 0.3 s, and the object is destroyed 0.4 s after that.
 */
using UnityEngine;
using TMPro;

public class TextObjToFind : MonoBehaviour
{
    string _text;
    public ParticleSystem aPsys = null;
    public string text 
    { 
        get
        {
            return _text;
        }
        set
        {
            _text = value;
            // The setter may run before Fade, so it looks up the text component itself.
            if(mText == null)
            {
                mText = this.gameObject.GetComponent<TextMeshProUGUI>();
            }
            mText.text = value;
        } 
    }
    TextMeshProUGUI mText = null;
    int mState = 0;
    float mStateTimer = 0.0f;

    public void Fade(bool pFadeIn, float pTimer, float pDelay = 0.0f)
    {
        if (pFadeIn)
        {
            if (mText == null)
            {
                mText = this.gameObject.GetComponent<TextMeshProUGUI>();
            }
            // The colour is copied once and the tween changes only its alpha, keeping the RGB
            // values.
            Color aCol = mText.color;

            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 0.0f, 1.0f, pTimer).setDelay( pDelay).setOnUpdate((float pValue) =>
            {
                aCol.a = pValue;
                mText.color = aCol;
            } );

        }
        else
        {
            // Fading out needs aPsys to be assigned; the text alpha is not changed until state 2
            // ends.
            aPsys.Play();
            mState = 1;
            mStateTimer = 0.8f + pDelay;
        }
    }

    private void Update()
    {
        if (mState == 1)
        {
            mStateTimer -= Time.deltaTime;
            if(mStateTimer <= 0.0f)
            {
                mState++;
                mStateTimer = 0.3f;

                Vector3 S = gameObject.transform.localScale;
                // S is the scale at this moment, so the entry grows to 1.2 times its size with a
                // back-out easing.
                LeanTween.scale(gameObject, S * 1.2f, mStateTimer).setEase(LeanTweenType.easeInBack);
            }
        }
        else if (mState == 2)
        {
            mStateTimer -= Time.deltaTime;
            if (mStateTimer <= 0.0f)
            {
                mState++;
                mStateTimer = 0.3f;

                // Stops the grow tween before the shrink starts. S then includes the growth, so
                // the final scale is 1.2 × 0.1 = 0.12 of the original.
                LeanTween.cancel(gameObject);
                Vector3 S = gameObject.transform.localScale;
                LeanTween.scale(gameObject, S * 0.1f, mStateTimer).setEase(LeanTweenType.easeInQuad);
                Color aCol = mText.color;

                LeanTween.value(gameObject, aCol.a, 0.0f, mStateTimer).setOnUpdate((float pValue) =>
                {
                    aCol.a = pValue;
                    mText.color = aCol;
                });

                // Destroys the object 0.7 s after this step, once the 0.3 s shrink and fade have
                // finished.
                Destroy(gameObject, mStateTimer + 0.4f);
            }
        }

    }

    public void SetPivotAtTextCentre()
    {
        TextMeshProUGUI TM = gameObject.GetComponent<TextMeshProUGUI>();
        Vector3 aCentre = TM.bounds.center;
        // Only the horizontal centre is used.
        aCentre.y = 0.0f;

        RectTransform aPRec = null;
        if(aPsys != null)
        {
            aPRec = aPsys.gameObject.GetComponent<RectTransform>();
            Vector3 aCentreP = aCentre;
            // Puts the particle system under the text centre. With a particle rect 100 wide and
            // centre x 30, anchoredPosition.x becomes -(50 - 30) = -20.
            aCentreP.x = 0.5f * aPRec.rect.width - aCentre.x;
            aPRec.anchoredPosition = -aCentreP;
        }

        aPRec = gameObject.GetComponent<RectTransform>();

        // Skips a zero-width rect to avoid dividing by zero.
        if (aPRec.rect.width > 0.0f)
        {
            Vector2 aPivot = aPRec.pivot;
            // Pivot x becomes the centre divided by the width. A centre of 50 in a 200-wide rect
            // gives 0.25.
            aPivot.x = TM.bounds.center.x / aPRec.rect.width;
            aPRec.pivot = aPivot;
        }
    }

    public Vector3 GetCentre()
    {
        Vector3 aCentre = gameObject.GetComponent<TextMeshProUGUI>().bounds.center;
        aCentre.y = 0.0f;
        Vector3 aOrigin = transform.TransformPoint(Vector3.zero);
        // World origin of the transform plus the local centre offset, added as is.
        return aOrigin + aCentre;
    }
}
