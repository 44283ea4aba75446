using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MainButton : MonoBehaviour {

    // Shine-stuff
    public Image    ShineThrough;                       // reference to the shiny highlight circle
    public Text     Text;
    public GameObject[] ObjParticleSystems;             // an array of particle systems attached to this
    public bool AutoPlayParticles = true;               // play particle systems when animation begins
    public Vector2  ShineStartPos;                      // top left corner outside of button
    public Vector2  ShineEndPos;                        // bottom right corner, outside of button.

    private bool mDoShine;
    private float mShineTimer;
    
	// Use this for initialization
	void Start () {
        if (AutoPlayParticles)
        {
            ToggleParticleSystems(true, 1f);
        }
	}

    /// <summary>
    /// Finds a UI particle system first and falls back to a regular ParticleSystem; objects with
    /// neither are ignored.
    /// </summary>
    private IEnumerator _ToggleParticleSystem(bool pTurnOn, GameObject pGobj, float pDelay)
    {
        if (pDelay > Mathf.Epsilon)
        {
            yield return new WaitForSeconds(pDelay);
        }

        UIParticleSystem aParticleSystem = pGobj.GetComponent<UIParticleSystem>();
        if (aParticleSystem != null)
        {
            if (pTurnOn)
            {
                aParticleSystem.Play();
            }
            else
            {
                aParticleSystem.Stop();
            }
        }
        else
        {
            ParticleSystem aParticles = pGobj.GetComponent<ParticleSystem>();
            if (aParticles != null)
            {
                if (pTurnOn)
                {
                    aParticles.Play();
                }
                else
                {
                    // Clears live particles too, so they vanish at once instead of fading out.
                    aParticles.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
		if (mDoShine)
        {
            mShineTimer -= Time.deltaTime;
            if (mShineTimer <= 0f)
            {
                mDoShine = false;
            }
        }
	}


    #region Public Functions
    public void ShowShine(float pTimer, float pDelay = 0f)
    {
        // A shine already running is not restarted; the flag clears once pDelay plus pTimer has
        // elapsed in Update.
        if (mDoShine)
        {
            return;
        }

        RectTransform aRectTform = ShineThrough.GetComponent<RectTransform>();
        aRectTform.anchoredPosition = ShineStartPos;

        if (pDelay <= 0.001f)
        {
            LeanTween.move(aRectTform, new Vector3(ShineEndPos.x, ShineEndPos.y, 0f), pTimer).setEase(LeanTweenType.easeInOutQuad);
        }
        else
        {
            LeanTween.move(aRectTform, new Vector3(ShineEndPos.x, ShineEndPos.y, 0f), pTimer).setEase(LeanTweenType.easeInOutQuad).setDelay(pDelay);
        }
        // The timer includes pDelay, so a delayed shine is not re-triggered before its movement
        // ends.
        mShineTimer = pTimer + pDelay;
        mDoShine = true;
    }

    public void ToggleParticleSystems(bool pShow, float pDelay = 0.0f)
    {
        if (ObjParticleSystems == null || ObjParticleSystems.Length == 0)
        {
            return;
        }

        for (int i = 0; i < ObjParticleSystems.Length; ++i)
        {
            StartCoroutine(_ToggleParticleSystem(pShow, ObjParticleSystems[i], pDelay));
        }
    }
    #endregion

}
