/*
 * Scrolls the main texture offset of a material over time, optionally snapping it to fixed steps,
 * and restores the starting offset when the component is destroyed. Start captures the offset,
 * Update adds speed times frame time to it and writes the stepped value each frame.
 */
using UnityEngine;

/// <summary>
/// Edit texture to create ocean currents effect
/// </summary>
public class TextureMovement : MonoBehaviour
{
    public Material textureMaterial;

    public Vector2 offsetSpeed;
    public Vector2 offsetClamp;

    private Vector2 currentOffset;
    private Vector2 lastOffset;

    private Vector2 startOffset;

    void Start()
    {
        currentOffset = textureMaterial.GetTextureOffset ("_MainTex");
        startOffset   = currentOffset;
    }

    void Update()
    {
        currentOffset += offsetSpeed * Time.deltaTime;
        textureMaterial.SetTextureOffset ("_MainTex", calculateClamp());
    }

    /// <summary>
    /// Each axis is handled on its own: a clamp of zero passes the offset through, otherwise it
    /// rounds toward zero to a multiple of the clamp. For example, clamp 0.25 and offset 0.6 give
    /// 0.6 - 0.1 = 0.5, and -0.6 gives -0.5 because the C# remainder keeps the sign of the
    /// dividend.
    /// </summary>
    private Vector2 calculateClamp()
    {
        Vector2 returnValue = new Vector2(0,0);

        if (offsetClamp.x != 0)
        {
            returnValue.x = currentOffset.x - (currentOffset.x%offsetClamp.x);
        }
        else
        {
            returnValue.x = currentOffset.x;
        }
        if (offsetClamp.y != 0)
        {
            returnValue.y = currentOffset.y - (currentOffset.y%offsetClamp.y);
        }
        else
        {
            returnValue.y = currentOffset.y;
        }

        if (returnValue.x != lastOffset.x)
        {
            lastOffset.x = returnValue.x;
        }
        if (returnValue.y != lastOffset.y)
        {
            lastOffset.y = returnValue.y;
        }

        return returnValue;
    }

    /// <summary>
    /// Leaves the material with the offset Start found.
    /// </summary>
    void OnDestroy()
    {
        textureMaterial.SetTextureOffset ("_MainTex", startOffset);
    }
}
