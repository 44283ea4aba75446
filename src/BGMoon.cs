/*
 * Slides the sprite each physics step by MovementSpeed scaled by the frame time. Once it is off
 * camera and past the right edge, it jumps to the mirrored left x so it drifts across again. Start
 * also fades its alpha to 1.
 */
using UnityEngine;

public class BGMoon : MonoBehaviour
{

    public float pFadeInTime;
    public float pFadeOutTime;
    public Vector3 MovementSpeed;

    private SpriteRenderer aRenderer;
    private float aScreenWidth;

    void Start () {
        aRenderer = GetComponent<SpriteRenderer>();
        Camera aCam = Camera.main;
        // orthographicSize is half the view height, so multiplying by aspect gives half the
        // visible width in world units, e.g. size 5 at 16:9 gives about 8.9.
        aScreenWidth = aCam.orthographicSize * aCam.aspect;

        Init();
	}   
    
    private void FixedUpdate()
    {
        // update position
        gameObject.transform.position += MovementSpeed * Time.deltaTime;
        if (!aRenderer.isVisible && transform.position.x > aScreenWidth)
        {
            Vector3 aPos = transform.position;
            aPos.x = -aScreenWidth;
            gameObject.transform.position = aPos;
        }
    }

    private void Init()
    {
        LeanTween.alpha(gameObject, 1f, 0.3f);
    }
	
	
}
