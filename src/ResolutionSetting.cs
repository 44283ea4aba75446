/*
 * Sets the main camera's projection to an orthographic box with half-height orthographicSize and
 * half-width orthographicSize times aspect, using this object's Camera clip planes.
 */
using UnityEngine;

public class ResolutionSetting : MonoBehaviour
{
    public float orthographicSize = 5;
    public float aspect = 1.8f;
    
    void Start()
    {
        Camera.main.projectionMatrix = Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, GetComponent<Camera>().nearClipPlane,  GetComponent<Camera>().farClipPlane);
        Debug.Log(Camera.main.projectionMatrix);
    }
}
