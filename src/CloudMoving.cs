/*
 * Moves a pooled cloud by Velocity each physics step and despawns it to the Lean pool once its
 * local x passes -1000, fading its alpha in on spawn and out on despawn.
 */
using UnityEngine;
using Lean.Pool;

public class CloudMoving : MonoBehaviour, IPoolable
{
    // Info
    public Vector3 Velocity = Vector3.zero;

    // Internal Workings
    bool mIsMoving = true;

    void Update()
    {
        if ( this.transform.localPosition.x < -1000.0f )
        {
            mIsMoving = false;
            LeanPool.Despawn( this.gameObject );
        }
    }

    void FixedUpdate()
    {
        this.transform.localPosition += Velocity * Time.deltaTime;
    }

    // Interface
    public void OnSpawn()
    {
        mIsMoving = true;
        // Fade-in lasts 0.31 to 1.3 seconds, so clouds spawned together appear at different rates.
        float timeModifier = Random.Range( 0.01f, 1.0f );
        LeanTween.cancel(this.gameObject);
        LeanTween.alpha( this.gameObject, 1.0f, 0.3f + timeModifier );
    }

    public void OnDespawn()
    {
        LeanTween.cancel(this.gameObject);
        LeanTween.alpha( this.gameObject, 0.0f, 0.1f );
    }
}
