/*
 * Keeps this object's X rotation fixed at its starting value, while Y and Z may still change.
 */
using UnityEngine;

public class FixDummyBreak : MonoBehaviour
{
    private float xRot;

    private void Awake()
    {
        xRot = transform.rotation.eulerAngles.x;
    }

    private void LateUpdate()
    {
        // Runs in LateUpdate, after other scripts have rotated the object this frame, so their X
        // change is undone before rendering.
        Vector3 euler = transform.rotation.eulerAngles;
        euler.x = xRot;
        transform.rotation = Quaternion.Euler(euler);
    }
}
