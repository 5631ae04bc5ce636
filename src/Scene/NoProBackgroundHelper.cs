using UnityEngine;

/// <summary>
/// Obsolet helper to determine which background data is given instead of GUI layer data.
/// </summary>
public class NoProBackgroundHelper : MonoBehaviour
{
    /// <summary>
    /// Start is empty, so this component does nothing at runtime.
    /// </summary>
    void Start()
    {
    }
}
