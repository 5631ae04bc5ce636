/*
 * Scales a panel to resolutionX/100 on X and resolutionY/100 on Z, with Y at zero, whenever the
 * screen size differs from the size last recorded. Start records the initial size, so the first
 * rescale happens on the first size change.
 */
using UnityEngine;

/// <summary>
/// Background correction to resize a Panel so it contains the background picture.
/// </summary>
[ExecuteInEditMode]
public class BackgroundCorrection : MonoObservable
{
    public float resolutionX = 1920;
    public float resolutionY = 1200;

    protected const float standardHeight = 1200;

    private float screenWidth;
    private float screenHeight;

    protected virtual void Start()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
    }

    protected virtual void Update()
    {
        if (screenWidth != Screen.width || screenHeight != Screen.height)
        {
            transform.localScale = new Vector3(resolutionX / 100,0,resolutionY / 100);
			screenWidth = Screen.width;
			screenHeight = Screen.height;
        }
    }
}
