/*
 * Horizontal slider built from four child GuiTextureHelper objects: left border, right border,
 * centre track and knob. At Start each child is found by name or created. When the slider is not
 * locked, each Update swaps the knob texture on hover. A press on the knob captures it in the
 * static clickedSlider, so only one slider drags at a time. Dragging adds the mouse's x movement
 * to sliderValue, a border click jumps to 0 or 1, and a track click jumps to the proportional
 * value. The value is clamped to [0,1], the knob is moved, and the click and release callbacks
 * fire that frame. Update does not call the base Update, so saveDataToFile has no effect here.
 */
using UnityEngine;


public class GuiSlider : GuiHelper
{
    public Texture leftBorderTexture;
    public Texture rightBorderTexture;
    public Texture centerTexture;
    public Texture sliderPointTexture;
    public Texture sliderPointHoverTexture;
    public float widthInScreenPercent;
    public float heightInScreenPercent;
    /// <summary>
    /// Width of each end cap. The resolution math in Start measures widths in percent of viewport
    /// height.
    /// </summary>
    public float borderWidth;

    public delegate void clickAction();

    private GameObject leftBorder;
    private GameObject rightBorder;
    private GameObject center;
    private GameObject sliderPoint;

    /// <summary>
    /// Normalized position from 0 (left) to 1 (right).
    /// </summary>
    public float   sliderValue = 0.5f;
    private Vector3 lastMousePosition;

    /// <summary>
    /// The knob is drawn at 1.5 times the track height.
    /// </summary>
    private float sliderpointSizeFactor = 1.5f;
    /// <summary>
    /// Shared by every slider. It holds the slider currently being dragged, or null.
    /// </summary>
    private static GuiSlider clickedSlider;

    private clickAction onClickAction;
    private clickAction onReleaseAction;

    public void SetOnClickAction(clickAction action)
    {
        onClickAction = action;
    }

    public void SetOnReleaseAction(clickAction action)
    {
        onReleaseAction = action;
    }

    /// <summary>
    /// While true, Update skips input handling and does not move the knob.
    /// </summary>
    private bool isLocked;
    public bool IsLocked
    {
        get { return isLocked; }
        set { isLocked = value; }
    }

    void Start()
    {
        //Initialice reference to childs
        foreach (Transform child in this.transform)
        {
            if (child.gameObject.name.Equals("Center"))
            {
                center = child.gameObject;
            }
            if (child.gameObject.name.Equals("LeftBorder"))
            {
                leftBorder = child.gameObject;
            }
            if (child.gameObject.name.Equals("RightBorder"))
            {
                rightBorder = child.gameObject;
            }
            if (child.gameObject.name.Equals("SliderPoint"))
            {
                sliderPoint = child.gameObject;
            }
        }

        if (leftBorder == null)
        {
            leftBorder = CreateSubTextureObject(xPosInScreenPercent,
                                          yPosInScreenPercent,
                                          heightInScreenPercent,
                                          "LeftBorder",
                                          leftBorderTexture);
        }

        if (rightBorder == null)
        {
            float rightBorderXPos = xPosInScreenPercent + widthInScreenPercent - borderWidth;
            rightBorder = CreateSubTextureObject(rightBorderXPos,
                                          yPosInScreenPercent,
                                          heightInScreenPercent,
                                          "RightBorder",
                                          rightBorderTexture);
        }

        if (center == null)
        {
            float centerXPos = xPosInScreenPercent + borderWidth;
            center = CreateSubTextureObject(centerXPos,
                                          yPosInScreenPercent,
                                          heightInScreenPercent,
                                          "Center",
                                          centerTexture);
        }

        GuiTextureHelper h = leftBorder.GetComponent<GuiTextureHelper>();
        // GuiTextureHelper makes width equal height times xResolution/yResolution. With
        // xResolution equal to borderWidth and yResolution equal to the height, each cap is
        // borderWidth percent of viewport height wide. Example: height 4, border 1 gives a cap a
        // quarter as wide as tall. The centre gets the remaining width minus both caps.
        h.xResolution = heightInScreenPercent * (borderWidth / heightInScreenPercent);
        h.yResolution = heightInScreenPercent;
        h = rightBorder.GetComponent<GuiTextureHelper>();
        h.xResolution = heightInScreenPercent * (borderWidth / heightInScreenPercent);
        h.yResolution = heightInScreenPercent;
        h = center.GetComponent<GuiTextureHelper>();
        h.xResolution = heightInScreenPercent * ((widthInScreenPercent - (2 * borderWidth)) / heightInScreenPercent);
        h.yResolution = heightInScreenPercent;

        if (sliderPoint == null)
        {
            // With height 4, the knob is 6 tall and placed 1.5 below the track's y. It overhangs
            // 1.5 below the track and 0.5 above it.
            float sliderPointYPos = yPosInScreenPercent - heightInScreenPercent * sliderpointSizeFactor * 0.25f;
            float sliderPointSize = heightInScreenPercent * sliderpointSizeFactor;
            sliderPoint = CreateSubTextureObject(xPosInScreenPercent,
                                          sliderPointYPos,
                                          sliderPointSize,
                                          "SliderPoint",
                                          sliderPointTexture);
        }
        h = sliderPoint.GetComponent<GuiTextureHelper>();
        // A 1:1 ratio makes the knob square. The +0.1 depth places it above the track pieces,
        // which use the slider's own depth.
        h.xResolution = 1;
        h.yResolution = 1;
        h.depth += 0.1f;
    }

    private GameObject CreateSubTextureObject(float xPos, float yPos, float height, string name, Texture tex)
    {
        // Each part inherits the slider's depth and positioning flags and starts with a 1:1
        // resolution, which Start overwrites.
        GameObject o = AlcatrazGuiCreator.CreateTexture(xPos,
                                                yPos,
                                                depth,
                                                xPosAbsolute,
                                                yPosAbsolute,
                                                xPosConstantToHeight,
                                                1.0f,
                                                1.0f,
                                                height,
                                                tex);
        o.name = name;
        // Parenting keeps the part with the slider and lets a later Start find it by name.
        o.transform.parent = this.transform;

        return o;
    }

    protected override void Update()
    {
        if (!isLocked)
        {
            // pixelInset is measured within the main camera's viewport. Adding the camera rect's
            // offset and scaling its size gives screen pixels comparable to Input.mousePosition.
            // For example, a rect x of 0.1 on a 1000-pixel screen adds 100.
            Rect guiTexturePos = sliderPoint.guiTexture.pixelInset;
            guiTexturePos.x += Camera.mainCamera.rect.x * Screen.width;
            guiTexturePos.y += Camera.mainCamera.rect.y * Screen.height;
            guiTexturePos.width *= Camera.mainCamera.rect.width;
            guiTexturePos.height *= Camera.mainCamera.rect.height;

            bool calledOnClickAction = false;
            bool calledOnReleaseAction = false;

            if (guiTexturePos.Contains(Input.mousePosition))
            {
                // A press claims the drag only if no other slider already holds it.
                if (clickedSlider == null && Input.GetMouseButtonDown(0))
                {
                    clickedSlider = this;
                    calledOnClickAction = true;
                }

                sliderPoint.guiTexture.texture = sliderPointHoverTexture;
            }
            else
            {
                sliderPoint.guiTexture.texture = sliderPointTexture;
            }

            // Release is checked wherever the mouse is, so letting go outside the knob still ends
            // the drag.
            if (Input.GetMouseButtonUp(0) && clickedSlider == this)
            {
                clickedSlider = null;
                calledOnReleaseAction = true;
            }

            if (clickedSlider == this)
            {
                // The factor reduces to xdif / (Screen.height * width% * 0.01), which is the track
                // length in pixels. Example: height 1080 and width 50 give 540 pixels, so a
                // 54-pixel drag adds 0.1.
                float xdif = Input.mousePosition.x - lastMousePosition.x;
                sliderValue = sliderValue + ((xdif / Screen.width) * (Screen.width / (Screen.height * widthInScreenPercent * 0.01f)));
            }

            if (sliderValue <= 0.0f)
            {
                sliderValue = 0.0f;
            }
            else
                if (sliderValue >= 1.0f)
                {
                    sliderValue = 1.0f;
                }

            GuiTextureHelper sliderPointHelper = sliderPoint.GetComponent<GuiTextureHelper>();
            // Centres the knob on the value. With x 10, width 40, value 0.5 and height 4: 10 + 20
            // - 3 = 27.
            sliderPointHelper.xPosInScreenPercent = xPosInScreenPercent + sliderValue * widthInScreenPercent - heightInScreenPercent * sliderpointSizeFactor * 0.5f;
            // Recorded every frame, dragging or not, so the first drag frame measures only
            // movement since the previous frame.
            lastMousePosition = Input.mousePosition;

            // Jump clicks are tested only when the press did not land on the knob. Each later test
            // is skipped once an earlier one hits. A hit sets both flags, so both callbacks fire.
            if (Input.GetMouseButtonDown(0))
            {
                if (!calledOnClickAction && !calledOnReleaseAction)
                {
                    guiTexturePos = leftBorder.guiTexture.pixelInset;
                    guiTexturePos.x += Camera.mainCamera.rect.x * Screen.width;
                    guiTexturePos.y += Camera.mainCamera.rect.y * Screen.height;
                    guiTexturePos.width *= Camera.mainCamera.rect.width;
                    guiTexturePos.height *= Camera.mainCamera.rect.height;

                    if (guiTexturePos.Contains(Input.mousePosition))
                    {
                        sliderValue = 0.0f;
                        calledOnClickAction = true;
                        calledOnReleaseAction = true;
                    }
                }

                if (!calledOnReleaseAction && !calledOnClickAction)
                {
                    guiTexturePos = rightBorder.guiTexture.pixelInset;
                    guiTexturePos.x += Camera.mainCamera.rect.x * Screen.width;
                    guiTexturePos.y += Camera.mainCamera.rect.y * Screen.height;
                    guiTexturePos.width *= Camera.mainCamera.rect.width;
                    guiTexturePos.height *= Camera.mainCamera.rect.height;

                    if (guiTexturePos.Contains(Input.mousePosition))
                    {
                        sliderValue = 1.0f;
                        calledOnClickAction = true;
                        calledOnReleaseAction = true;
                    }
                }

                if (!calledOnClickAction && !calledOnReleaseAction)
                {
                    guiTexturePos = center.guiTexture.pixelInset;
                    guiTexturePos.x += Camera.mainCamera.rect.x * Screen.width;
                    guiTexturePos.y += Camera.mainCamera.rect.y * Screen.height;
                    guiTexturePos.width *= Camera.mainCamera.rect.width;
                    guiTexturePos.height *= Camera.mainCamera.rect.height;

                    if (guiTexturePos.Contains(Input.mousePosition))
                    {
                        // A click a quarter of the way across the track gives 0.25. The knob was
                        // already placed this frame, so it moves to the new value on the next
                        // Update.
                        sliderValue = (Input.mousePosition.x - guiTexturePos.x) / guiTexturePos.width;
                        calledOnClickAction = true;
                        calledOnReleaseAction = true;
                    }
                }
            }

            // The click callback runs before the release callback when both fire in the same
            // frame.
            if (calledOnClickAction && onClickAction != null)
            {
                onClickAction();
            }

            if (calledOnReleaseAction && onReleaseAction != null)
            {
                onReleaseAction();
            }
        }
    }
}
