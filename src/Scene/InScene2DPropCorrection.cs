/*
 * Extends the 3D prop correction by keeping a prop's width at resolutionX:resolutionY to its
 * height, where height is the Y or Z scale as heightIsZAxis selects. Update reruns the rescale
 * when the screen size or that height scale changes.
 */
using UnityEngine;

/// <summary>
/// Same functionality like InScene3DPropCorrection but InScene2DPropCorrection scales the prop too.
/// Therefore we need to know if its height defines z or y axis.
/// </summary>
[ExecuteInEditMode]
public class InScene2DPropCorrection : InScene3DPropCorrection
{
    public bool heightIsZAxis;

    public float resolutionX = 100;
    public float resolutionY = 100;

    private float screenWidth;
    private float screenHeight;
    private float localScaleY;

    protected override void Start ()
    {
        base.Start ();

        RecalculateScale();
    }
	
	protected override void Update ()
    {
        base.Update ();

        float scaleYInStudio = transform.localScale.y;
        if (heightIsZAxis)
        {
            scaleYInStudio = transform.localScale.z;
        }

        if (screenWidth != Screen.width || screenHeight != Screen.height || localScaleY != scaleYInStudio)
        {
            RecalculateScale();
        }
	}

    private void RecalculateScale()
    {
        // Zero is replaced before dividing, so the ratio becomes resolutionX.
        if (resolutionY == 0)
        {
            resolutionY = 1f;
        }

		screenWidth = Screen.width;
		screenHeight = Screen.height;

        float ratio = resolutionX / resolutionY;

        Vector3 originalScale = transform.localScale;
        if (heightIsZAxis)
        {
            // 200 by 100 with height scale 3 gives width 6. Recording the height in localScaleY
            // lets Update spot later edits to it.
            transform.localScale = new Vector3(originalScale.z * ratio, originalScale.y, originalScale.z);
            localScaleY = transform.localScale.z;
        }
        else
        {
            transform.localScale = new Vector3(originalScale.y * ratio, originalScale.y, originalScale.z);
            localScaleY = transform.localScale.y;
        }
    }
}
