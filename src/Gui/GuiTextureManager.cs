using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows every GuiTextureHelper and tells which one the mouse is over: of overlapping ones the topmost,
/// the one with the greatest depth.
/// </summary>
public class GuiTextureManager
{
    /// <summary>
    /// Created on first use.
    /// </summary>
    private static GuiTextureManager instance;

    private List<GuiTextureHelper> textures = new List<GuiTextureHelper>();

    public static GuiTextureManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GuiTextureManager();
        }
        return instance;
    }

    public void AddTexture(GuiTextureHelper texture)
    {
        textures.Add(texture);
    }

    /// <summary>
    /// Destroyed textures compare equal to null through Unity's operator, which is how RemoveAll
    /// drops them.
    /// </summary>
    public GuiTextureHelper CurrentlyHoveredTexture()
    {
        // textures whose objects are destroyed are forgotten
        textures.RemoveAll(texture => texture == null);

        // Inactive objects are skipped; at equal depth the texture registered earlier wins.
        GuiTextureHelper hovered = null;
        foreach (GuiTextureHelper texture in textures)
        {
            if (texture.gameObject.activeInHierarchy && texture.IsHovered() && (hovered == null || texture.depth > hovered.depth))
            {
                hovered = texture;
            }
        }
        return hovered;
    }
}
