/*
 * Turns its transform by a fixed step of rotationSpeed degrees around rotationAxis on each call,
 * positive for RotateLeft and negative for RotateRight.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{
    // Inspector properties.
    public float rotationSpeed = 10;
    public Vector3 rotationAxis = Vector3.forward;

    // Attributes.
    Transform cTransform;

    // Init.
    void Start() { cTransform = transform; }

    // Events.
    public void RotateLeft() { cTransform.Rotate(rotationAxis * rotationSpeed); }

    // Events.
    public void RotateRight() { cTransform.Rotate(rotationAxis * -rotationSpeed); }
}
