using UnityEngine;

/// <summary>
/// Hotspots are moving around like speechbubble too. This script corrects their movement too.
/// </summary>
public class HotSpotCorrection : InScene3DPropCorrection
{
}
