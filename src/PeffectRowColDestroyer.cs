/*
 * A pooled arrow sprite with a smoke trail. The effect ends when its lifetime runs out, when its
 * trigger hits something, or when a "StopVisualEffectRowCol" event carries its mEffectID. Ending
 * fades the sprite's alpha, sets smoke emission to zero and despawns after the fade time. Event
 * handlers are added in Start and removed in OnDestroy, so they stay registered while the object
 * sits in the pool.
 */
using UnityEngine;
using Lean.Pool;
using System.Collections.Generic;

public class PeffectRowColDestroyer : MonoBehaviour, IPoolable
{
    public GameObject ObjSmoke;
    /// <summary>
    /// Indexed by direction: Up 0, Down 1, Left 2, Right 3, so DirectionSetter needs four entries.
    /// </summary>
    public List<Sprite> mArrows = new List<Sprite>();
    /// <summary>
    /// Compared with the int event data to decide whether a stop event targets this instance.
    /// </summary>
    public int mEffectID = -1;
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    float mLifetime = 0f;
    float mFadeOutTime = 0f;

    private void Start()
    {
        AddEventHandlers();
    }

    // De-initialization
    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    void Update()
    {

        if (mLifetime > 0f)
        {
            mLifetime -= Time.deltaTime;
            if (mLifetime <= 0f)
            {
                LeanPool.Despawn(gameObject, mFadeOutTime);

                LeanTween.alpha(gameObject, 0f, mFadeOutTime);

                var sm = ObjSmoke.GetComponent<ParticleSystem>();

                var em = sm.emission;
                em.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
            }
        }
    }
    
    public void SetColor(Color pCol)
    {
        var mainModule = ObjSmoke.GetComponent<ParticleSystem>().main;
        ParticleSystem.MinMaxGradient mmg = mainModule.startColor;
        Color col = mmg.color;
        mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
        mainModule.startColor = mmg;




    }

    /// <summary>
    /// Unlike the colour destroyer, there is no separate delay; the lifetime is the move time
    /// alone.
    /// </summary>
    public void SetTimer(float pMoveTime, float pFadeOutDelay)
    {
        mLifetime = pMoveTime;
        mFadeOutTime = pFadeOutDelay;
    }

    public void DirectionSetter(Direction pDirection)
    {
        SpriteRenderer sprRend = gameObject.GetComponent<SpriteRenderer>();
        switch(pDirection)
        {
            case Direction.Up:
                sprRend.sprite = mArrows[0];
                break;
            case Direction.Down:
                sprRend.sprite = mArrows[1];
                break;
            case Direction.Left:
                sprRend.sprite = mArrows[2];
                break;
            case Direction.Right:
                sprRend.sprite = mArrows[3];
                break;

        }
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("StopVisualEffectRowCol", RuneEffectEventHandler);
        
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("StopVisualEffectRowCol", RuneEffectEventHandler );

    }

    private void RuneEffectEventHandler(GameEventIc pEvent)
    {
        if(pEvent.mEventType == "StopVisualEffectRowCol")
        {
            if((int)pEvent.mEventData == mEffectID)
            {
                // A tiny positive lifetime makes the next Update run the normal ending, with fade
                // and despawn.
                mLifetime = 0.001f;
            }
        }
    }

    public void OnSpawn()
    {
        // Fades back in from the zero alpha the previous use ended with, and restores the smoke
        // rate of 20 that the ending set to zero.
        LeanTween.alpha(gameObject, 1.0f, 0.1f);
        var sm = ObjSmoke.GetComponent<ParticleSystem>();
        var em = sm.emission;
        em.rateOverTime = new ParticleSystem.MinMaxCurve(20f);
    }
    public void OnDespawn()
    {
        // Destroys the collider itself, so a reused instance has none unless one is added after it
        // spawns.
        Destroy(gameObject.GetComponent<PolygonCollider2D>());
        gameObject.GetComponent<TrailRenderer>().Clear();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The first trigger hit ends the effect. The collider is disabled so no further hits
        // count, and the tweens are cancelled so the arrow stops where it hit.
        mLifetime = 0.001f;
        PolygonCollider2D polyCol = gameObject.GetComponent<PolygonCollider2D>();
        if(polyCol != null)
        {
            polyCol.enabled = false;
        }
        LeanTween.cancel(gameObject);
        gameObject.GetComponent<TrailRenderer>().Clear();
        GameEventManagerIc.EnqueueEvent("ShowVfxSparks", transform.position);
    }
}
