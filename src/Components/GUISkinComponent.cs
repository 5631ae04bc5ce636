using UnityEngine;

/// <summary>
/// The GUI skin in which an entity's spoken texts are shown.
/// </summary>
public class GUISkinComponent : MynosComponent
{
    public GUISkin GuiSkin;
}
