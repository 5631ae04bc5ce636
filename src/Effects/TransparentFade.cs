using UnityEngine;

/// <summary>
/// Makes an object (image) fade out over given time
/// </summary>
public class TransparentFade : MonoBehaviour
{
    public float transparencyStart;
    public float transparencyEnd = 0.8f;
    public float blendTimeInSec = 3;

    private float blendedTime = 0f;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (blendedTime < blendTimeInSec)
        {
            // The square root moves fast first, then slowly: with start 0, end 0.8 and 3 seconds,
            // 0.75 seconds already gives 0.4.
            float t = transparencyStart + (transparencyEnd - transparencyStart) * Mathf.Sqrt(blendedTime / blendTimeInSec);
            renderer.material.SetFloat("_MasterTransparency", t);
            blendedTime += Time.deltaTime;
        }
        else
        {
            // After the blend time the end value is set again every frame.
            renderer.material.SetFloat("_MasterTransparency", transparencyEnd);
        }
    }
}
