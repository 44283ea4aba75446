/*
 * Shows a smoothed frame rate, moving the averaged frame time 10% toward each new frame's time.
 */
using UnityEngine;
using TMPro;

public class FPSHelper : MonoBehaviour
{
	public TextMeshProUGUI fpsText;
	public float deltaTime = 0.0f;

	void Update ()
	{
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float fps = 1.0f / deltaTime;
		fpsText.text = string.Format("FPS {0}", fps);
	}
}
