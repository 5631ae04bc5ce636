// A stand-in for Unity's Standard Assets image effects (ImageEffectBase, AntialiasingAsPostEffect, EdgeDetectEffectNormals): they keep their settings; nothing is rendered.
using UnityEngine;

public enum EdgeDetectMode { TriangleDepthNormals, RobertsCrossDepthNormals, SobelDepth, SobelDepthThin }

[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
    /// <summary>
    /// Unlike Standard Assets, no shader check or cleanup.
    /// </summary>
    Material effectMaterial;
    public Shader shader;
    protected Material material { get { return effectMaterial ?? (effectMaterial = new Material(shader)); } }
}

[RequireComponent(typeof(Camera))]
public class AntialiasingAsPostEffect : MonoBehaviour { }

[RequireComponent(typeof(Camera))]
public class EdgeDetectEffectNormals : MonoBehaviour
{
    public EdgeDetectMode mode = EdgeDetectMode.SobelDepthThin;
    public float sensitivityDepth = 1f;
    public float sensitivityNormals = 1f;
}
