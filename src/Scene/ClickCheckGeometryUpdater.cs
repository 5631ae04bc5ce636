using UnityEngine;

/// <summary>
/// Camera can move so it leaves its image plane range
/// In this case we have to be able to click at the corresponding newly opened area
/// This script moves the geometry to the corresponding hit point
/// </summary>
public class ClickCheckGeometryUpdater : MonoBehaviour
{
	void Update()
    {
        // Boxes start at z 200. This stops them even if they never hit anything.
        if (transform.position.z < 20)
        {
            StopIt();
        }
    }

    void OnCollisionEnter()
    {
        StopIt();
    }

    /// <summary>
    /// Removing the rigidbody freezes the box where it is, and disabling the component ends the
    /// per-frame check.
    /// </summary>
    private void StopIt()
    {
        Destroy(rigidbody);
        enabled = false;
    }
}
