/*
 * Fades a splash image in, holds it, fades it out, then loads the next scene in build order.
 * Update runs a timed state machine: 0 fades in for animationTime, 1 holds for stayTime, 2 fades
 * out for animationTime, and 3 loads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    public Image splashTexture;

    public float animationTime = 1;
    public float stayTime = 2;

    float stateTime;
    int state;

    /**
     * fader color
     * */
    Color color;

    // Use this for initialization
    void Start()
    {
        // The fades use Time.time and deltaTime, which scale with timeScale, so it is reset to
        // normal speed first.
        Time.timeScale = 1;

        if (!splashTexture)
        {
            // Without an image, the splash goes straight to the next scene.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            return;
        }

        color = new Color(splashTexture.color.r, splashTexture.color.g, splashTexture.color.b, 0);
        stateTime = Time.time + animationTime;
    }

    void Update()
    {
        if (Time.time > stateTime)
        {
            switch (state)
            {
                case 0: // init animation completed, stay
                    state = 1;
                    stateTime = Time.time + stayTime;
                    return;
                case 1: // stay completed, out animation
                    state = 2;
                    stateTime = Time.time + animationTime;
                    return;
                case 2: // out animation completed, load next scene
                    state = 3;
                    return;
                case 3:
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
                    return;
                default:
                    return;
            }
        }

        // (1 - state) is +1 in state 0, 0 in state 1 and -1 in state 2, so alpha rises, holds and
        // then falls at one unit per second. State 3 never gets here, because stateTime is not
        // moved and the next frame loads the scene.
        color.a += Time.deltaTime * (1 - state);
        splashTexture.color = color;
    }
}
