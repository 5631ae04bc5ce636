/*
 * Turns a GUI element into a button by polling the mouse every frame and swapping the texture of
 * its "ButtonTexture" child between inactive, hover, active and locked images. Hover comes from
 * the child's own hit test or, when depthSensitive is set, from GuiTextureManager. Hover and press
 * changes are reported through NotifyObservers. A static field shared by all buttons records which
 * button holds the current press, so a click fires only on the button where the press began, and
 * only if the pointer is still over it on release.
 */
using UnityEngine;


/// <summary>
/// Script to add button functionality on any gui element
/// </summary>
public class GuiButton: MonoObservable
{
    public delegate void clickAction();

    public Texture inactiveTexture;
    public Texture hoverTexture;
    public Texture activeTexture;
    public Texture lockedTexture;
	
	public Rect clickRectCorrection;
	
	public bool reactsToRightClick;
    public bool depthSensitive;
    public bool mouseInverted;

    private GuiTextureHelper texture;

    private clickAction onClick;
    private clickAction onRightClick;
    private clickAction onHover;
    private clickAction onLoseHover;
	
	/// <summary>
	/// Shared by every GuiButton, this holds the button that received the current press. While it
	/// is set, no other button turns active, and the holder clears it when the primary button is
	/// released.
	/// </summary>
	private static GuiButton clickedButton;

    private bool isHovered;
    private bool isActive;
    private bool islocked;

    public bool IsLocked
    {
        set { islocked = value; }
        get { return islocked; }
    }


    public bool IsHovered()
    {
        return isHovered;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public void SetOnClickAction(clickAction onClick)
    {
        this.onClick = onClick;
    }
	
	public void SetOnRightClickAction(clickAction onRightClick)
	{
		this.onRightClick = onRightClick;
	}

    public void SetOnHoverAction(clickAction onHover)
    {
        this.onHover = onHover;
    }

    public void SetOnLoseHoverAction(clickAction onLoseHover)
    {
        this.onLoseHover = onLoseHover;
    }

    void Start()
    {
        // Expects the child created by AlcatrazGuiCreator.CreateButton. The click rect is copied
        // only here, so later changes to clickRectCorrection do not reach the texture.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Equals("ButtonTexture"))
            {
                this.texture = child.gameObject.GetComponent<GuiTextureHelper>();
				texture.clickRectCorrection = clickRectCorrection;
            }
        }
    }
	
	void Update ()
	{
        if (!islocked)
        {
            bool previouslyHovered = isHovered;
            if (depthSensitive)
            {
                isHovered = GuiTextureManager.GetInstance().CurrentlyHoveredTexture() == texture;
            }
            else
            {
                isHovered = texture.IsHovered();
            }

            if (!isHovered && previouslyHovered)
            {
                if (onLoseHover != null)
                {
                    onLoseHover();
                }
                NotifyObservers(isHovered);
            }

            if (isHovered && !previouslyHovered)
            {
                if (onHover != null)
                {
                    onHover();
                }
                NotifyObservers(isHovered);
            }

            // mouseInverted swaps the roles of the left (0) and right (1) mouse buttons for click
            // and right-click.
            int first = mouseInverted ? 1 : 0;
            int second = mouseInverted ? 0 : 1;

            // A click completes on release. Only the button holding the press handles it, and it
            // fires only if the texture's own hit test still reports hover, even for
            // depth-sensitive buttons.
            if (Input.GetMouseButtonUp(first) && clickedButton == this)
            {
                clickedButton = null;
                if (texture.IsHovered())
                {
                    if (onClick != null)
                    {
                        onClick();
                    }
                    else
                    {
                        Debug.LogError("Button has no click action attached: " + name);
                    }
                }
            }

            // Right clicks fire on press, not on release, and need hover.
            if (reactsToRightClick && isHovered && Input.GetMouseButtonDown(second))
            {
                if (onRightClick != null)
                {
                    onRightClick();
                }
                else
                {
                    Debug.LogError("Button has no click action attached: " + name);
                }

            }

            // Pressing while hovered claims the press unless another button already holds it. For
            // example, press on A and drag onto B: B shows its inactive texture and A keeps its
            // active texture until release.
            if ((isHovered && (clickedButton == null || clickedButton == this)))
            {
                if (Input.GetMouseButton(first))
                {
                    texture.guiTexture.texture = activeTexture;
                    clickedButton = this;

                    if (!isActive)
                    {
                        isActive = true;
                        NotifyObservers(isHovered);
                    }
                }
                else
                {
                    texture.guiTexture.texture = hoverTexture;

                    if (isActive)
                    {
                        isActive = false;
                        NotifyObservers(isHovered);
                    }
                }
            }

            else
            {
                if (clickedButton == this)
                {
                    texture.guiTexture.texture = activeTexture;
                }
                else
                {
                    texture.guiTexture.texture = inactiveTexture;
                    if (isActive)
                    {
                        // Losing hover with no press held clears the active state without
                        // notifying observers.
                        isActive = false;
                    }
                }
            }
        }
        else
        {
            // While locked, no input is read and hover and active state stay frozen; only the
            // displayed texture changes.
            if (lockedTexture != null)
            {
                texture.guiTexture.texture = lockedTexture;
            }
            else
            {
                texture.guiTexture.texture = inactiveTexture;
            }
        }
	}

}
