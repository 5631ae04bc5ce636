/// <summary>
/// Which side of a GUI element its position gives, across.
/// </summary>
public enum GuiElementAlignmentX
{
    left,
    center,
    right
}

/// <summary>
/// Which side of a GUI element its position gives, up and down.
/// </summary>
public enum GuiElementAlignmentY
{
    /// <summary>
    /// With top the position gives the upper edge, so the height is subtracted.
    /// </summary>
    top,
    center,
    bottom
}
