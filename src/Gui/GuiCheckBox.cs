/*
 * Turns a GUI element into a check box. Each frame it reads hover for its "CheckBoxTexture" child
 * (directly, or through GuiTextureManager when depthSensitive is set). A primary mouse press while
 * hovered flips toggle, notifies observers and runs the click action. The shown texture is one of
 * four, chosen by toggle and hover.
 */
using UnityEngine;


/// <summary>
/// Script to add checkbox functionality on any gui element
/// </summary>
public class GuiCheckBox : MonoObservable
{
    public delegate void clickAction();

    public Texture inactiveOnTexture;
    public Texture hoverOnTexture;

    public Texture inactiveOffTexture;
    public Texture hoverOffTexture;

    public bool toggle;

    public Rect clickRectCorrection;
    public bool depthSensitive;

    private GuiTextureHelper texture;
    private clickAction onClickAction;
    private bool isLocked;

    public bool IsLocked
    {
        set { isLocked = value; }
        get { return isLocked; }
    }

    void Start()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Equals("CheckBoxTexture"))
            {
                this.texture = child.gameObject.GetComponent<GuiTextureHelper>();
                this.texture.clickRectCorrection = clickRectCorrection;
            }
        }
    }

    void Update()
    {
        // When locked nothing is updated, so the texture stays as it was last set.
        if (!isLocked)
        {
            bool isHovered = false;
            if (depthSensitive)
            {
                isHovered = GuiTextureManager.GetInstance().CurrentlyHoveredTexture() == texture;
            }
            else
            {
                isHovered = texture.IsHovered();
            }

            if (isHovered)
            {
                
                if (Input.GetMouseButtonDown(0))
                {
                    // The box toggles on press rather than release. Observers are notified before
                    // the click action runs, and both see the new value.
                    toggle = !toggle;
                    NotifyObservers(null);
					
					if(onClickAction != null)
					{
						onClickAction();
					}
                }     
   
                Texture textureToSet = toggle ? hoverOnTexture : hoverOffTexture;

                texture.guiTexture.texture = textureToSet;
            }
            else
            {
                Texture textureToSet = toggle ? inactiveOnTexture : inactiveOffTexture;

                texture.guiTexture.texture = textureToSet;
            }
        }

    }

    public void SetOnClickAction(clickAction click)
    {
        onClickAction = click;
    }
}
