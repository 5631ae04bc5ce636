/*
 * Sizes and places a GUITexture each frame. Its height is heightInSceenPercent of viewport height,
 * its width follows the xResolution:yResolution ratio, and GetCorrectedPosition gives the origin.
 * Start adds the GUITexture if needed, zeroes the scale and registers the helper with
 * GuiTextureManager. IsHovered rebuilds the element's screen rect on its own: it adds letterbox
 * offsets and the transform position in viewport units, then applies clickRectCorrection as
 * fractions of the element size before testing the mouse.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiTextureHelper : GuiHelper
{
    public float xResolution = 1.0f;
    public float yResolution = 1.0f;
    public float heightInSceenPercent = 100.0f;
    /// <summary>
    /// x and y shift the hit area by fractions of the element size. Width and height scale it.
    /// </summary>
    public Rect clickRectCorrection;

    private MynosGame game;

    protected void Start()
    {
        GameObject gamePrefab = GameObject.Find("GamePrefab");
        if (gamePrefab != null)
        {
            game = gamePrefab.GetComponent<MynosGame>();
        }

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, depth);
        transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        if (gameObject.GetComponent<GUITexture>() == null)
        {
            gameObject.AddComponent<GUITexture>();
        }

        GuiTextureManager.GetInstance().AddTexture(this);
    }

    protected override void Update()
    {
        base.Update();

            // Example: a viewport height of 1080, 10% height and a 2:1 ratio give a 216x108 inset.
            float ratio = xResolution / yResolution;
            float ydim = this.ViewportHeight * heightInSceenPercent * 0.01f;
            float xdim = ydim*ratio;
            Vector2 pos = GetCorrectedPosition(xdim, ydim);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, depth);
            guiTexture.pixelInset = new Rect(pos.x, pos.y,
                                             xdim,
                                             ydim);
    }

    public bool IsHovered()
    {
        // When the game ignores input, nothing counts as hovered.
        if (game != null && game.IgnoreInputCompletely)
        {
            return false;
        }

        // Centres the 16:9 viewport on the screen. For example, 1920x1200 gives a 1920x1080
        // viewport and a 60-pixel yOffset.
        float xOffset = (Screen.width - this.ViewportWidth) * 0.5f;
        float yOffset = (Screen.height - this.ViewportHeight) * 0.5f;

        float posX = transform.position.x * this.ViewportWidth + this.ViewportWidth * xPosInScreenPercent * 0.01f + xOffset;
        float posY = transform.position.y * this.ViewportHeight + this.ViewportHeight * yPosInScreenPercent * 0.01f + yOffset;
        // As in GetCorrectedPosition, height-relative x overrides absolute x.
        if (xPosConstantToHeight)
        {
            posX = transform.position.x * this.ViewportWidth + this.ViewportHeight * xPosInScreenPercent * 0.01f + xOffset;
        }
        if (xPosAbsolute && !xPosConstantToHeight)
        {
            posX = transform.position.x * this.ViewportWidth + xPosInScreenPercent + xOffset;
        }
        if (yPosAbsolute)
        {
            posY = transform.position.y * this.ViewportHeight + yPosInScreenPercent + yOffset;
        }

        // Alignment uses the pixelInset size from the last Update.
        if (alignmentX == GuiElementAlignmentX.right)
        {
            posX -= guiTexture.pixelInset.width;
        }
        else
            if (alignmentX == GuiElementAlignmentX.center)
            {
                posX -= guiTexture.pixelInset.width * 0.5f;
            }

        if (alignmentY == GuiElementAlignmentY.top)
        {
            posY -= guiTexture.pixelInset.height;
        }
        else if (alignmentY == GuiElementAlignmentY.center)
        {
            posY -= guiTexture.pixelInset.height * 0.5f;
        }

        //Correct for clickRect Values
        float ydim = this.ViewportHeight * heightInSceenPercent * 0.01f;
        float xdim = ydim * (xResolution / yResolution);
        // Example: a correction of (0.1, 0, 0.8, 1) on a 200-wide element starts the hit area 20
        // pixels in and makes it 160 wide.
        float correctedPosX = posX + xdim * clickRectCorrection.x;
        float correctedPosY = posY + ydim * clickRectCorrection.y;
        float correctedXDim = xdim * clickRectCorrection.width;
        float correctedYdim = ydim * clickRectCorrection.height;

        return new Rect(correctedPosX, correctedPosY, correctedXDim, correctedYdim).Contains(Input.mousePosition);
    }
}
