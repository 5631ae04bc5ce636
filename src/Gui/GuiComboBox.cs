/*
 * Drives a drop-down list under a main texture. A child button named "ButtonToViewOptions" opens
 * and closes the list, and its text shows the chosen option. BuildFrame creates a top border, up
 * to maxOptionsToShow option buttons and a bottom border stacked downward from the main texture,
 * all kept in optionFrameParts, so showing or hiding the list just activates or deactivates them.
 * When there are more options than slots, the first or last slot turns into a previous or next
 * arrow, and scrolling only rewrites the existing slots through UpdateFrame. The list exists only
 * after Start, so SetOption defers itself until then.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


/// <summary>
/// Script to add combo box functionality on any gui element
/// </summary>
public class GuiComboBox : MonoBehaviour
{
    public delegate void clickAction();

    public Texture borderTopTexture;
    public Texture borderBottomTexture;

    public float topBorderHeight = 1;
    public float bottomBorderHeight = 1;

    public float centerPartHeight = 1;
    public Texture centerPartTexture;
    public Texture centerPartTextureHover;
	public Texture centerPartTextureActive;

    public Texture previousButtonTexture;
    public Texture previousButtonTextureHover;
	public Texture previousButtonTextureActive;

    public Texture nextButtonTexture;
    public Texture nextButtonTextureHover;
	public Texture nextButtonTextureActive;

    public string[] options;

    /// <summary>
    /// Index in options shown by the first slot. The arrow and scroll-wheel checks keep it between
    /// 0 and options.Length - maxOptionsToShow.
    /// </summary>
    private int currentStartIndex = 0;
    public int maxOptionsToShow = 5;

    /// <summary>
    /// Holds the option buttons only, without the borders, in slot order. UpdateFrame reuses them
    /// instead of rebuilding.
    /// </summary>
    private List<GameObject> activeItems;

    private GuiButton openBoxButton;

    private GuiTextureHelper mainTexture;
    private GuiTextHelper chosenOption;

    private int chosenOptionIndex = 0;

    private List<GameObject> optionFrameParts;

    private bool isVisible;

    private clickAction mainButtonClickAction;
    private clickAction itemButtonClickAction;

    private bool isLocked;
    public int ChosenOptionIndex
    {
        get { return chosenOptionIndex; }
    }

    public bool IsLocked
    {
        // This setter can run before Start, so the open button is looked up here if needed.
        // Locking locks the open button and hides the list; unlocking also hides it.
        set
        {
            isLocked = value;
            if (openBoxButton == null)
            {
                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.Equals("ButtonToViewOptions"))
                    {
                        openBoxButton = child.gameObject.GetComponent<GuiButton>();
                    }
                }
            }

            openBoxButton.IsLocked = isLocked;
            HideFrame();
        }
        get { return isLocked; }
    }

    void Start()
    {
        optionFrameParts = new List<GameObject>();

        mainTexture = GetComponent<GuiTextureHelper>();

        // BuildFrame reads the GuiTextureHelper on this object, so one is added if missing.
        if (mainTexture == null)
        {
            mainTexture = gameObject.AddComponent<GuiTextureHelper>();
        }

        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Equals("ButtonToViewOptions"))
            {
                openBoxButton = child.gameObject.GetComponent<GuiButton>();
                chosenOption = child.gameObject.GetComponentInChildren<GuiTextHelper>();
            }
        }
		
		if (openBoxButton == null)
		{
            Debug.LogError("ERROR: Missing a button inside a ComboBox: " + gameObject.name);
		}
		else
		{
			// The lambda reads mainButtonClickAction at click time, so an action set by
			// SetMainClickAction before Start is still called.
			openBoxButton.SetOnClickAction(() =>
			                               { 
				if (mainButtonClickAction != null)
				{
					mainButtonClickAction();
				}
				ChangeVisibility();
			});
		}

        // The display starts empty even when options exist; a choice appears only after an option
        // click or SetOption.
        if (options.Length > 0)
        {
            chosenOption.guiText.text = string.Empty;
        }
        else
        {
            chosenOption.guiText.text = string.Empty;

            Debug.LogWarning("WARNING: ComboBox without any options detected: " + gameObject.name);
        }

        // The list is built once here with currentStartIndex 0, then hidden until the open button
        // is clicked.
        BuildFrame();
        HideFrame();

    }

    private void BuildFrame()
    {
        if (optionFrameParts == null)
        {
            optionFrameParts = new List<GameObject>();
        }

        // Destroys the previous frame from the back so indices stay valid while removing. Unity's
        // Destroy takes effect at the end of the frame.
        for (int i = optionFrameParts.Count - 1; i >= 0; i--)
        {
            Destroy(optionFrameParts[i]);
            optionFrameParts.RemoveAt(i);
        }

        GuiTextureHelper mainTexture = GetComponent<GuiTextureHelper>();

        //create top border
        float currentHeightPosition = mainTexture.yPosInScreenPercent;
        float xResolution = 1.0f;
        // Each piece is stacked downward from the main texture's y. Its xResolution is scaled by
        // mainHeight / pieceHeight so that pieceHeight × xResolution equals the main texture's
        // value. Example: main at y 60, height 5, xResolution 8, border heights 1, centre height
        // 5, three options. The top border lands at 59 with xResolution 40, the options at 54, 49
        // and 44 with xResolution 8, and the bottom border at 43 with xResolution 40.
        currentHeightPosition -= topBorderHeight;

        xResolution = mainTexture.xResolution * (mainTexture.heightInSceenPercent / topBorderHeight);

        GameObject topBorder = AlcatrazGuiCreator.CreateTexture(mainTexture.xPosInScreenPercent,
                                          currentHeightPosition,
                                          mainTexture.depth,
                                          mainTexture.xPosAbsolute,
                                          mainTexture.yPosAbsolute,
                                          mainTexture.xPosConstantToHeight,
                                          xResolution,
                                          mainTexture.yResolution,
                                          topBorderHeight,
                                          borderTopTexture);

        topBorder.name = "Top Border";
        topBorder.layer = LayerMask.NameToLayer("UI");

        topBorder.transform.parent = transform;

        optionFrameParts.Add(topBorder);

        // This gives the number of slots built: from currentStartIndex up to maxOptionsToShow
        // more, capped at options.Length. For example, 8 options with a max of 5 gives 5 slots,
        // and 3 options gives 3. An empty options array builds only the two borders.
        int endIndex = currentStartIndex + maxOptionsToShow;
        if (endIndex > options.Length)
        {
            endIndex = options.Length;
        }

        // activeItems is replaced, so it always matches the buttons built in this call.
        activeItems = new List<GameObject>();

        for (int i = 0; i < endIndex - currentStartIndex; i++)
        {
            int optionIndex = currentStartIndex + i;

            //create center tile
            currentHeightPosition -= centerPartHeight;

            xResolution = mainTexture.xResolution * (mainTexture.heightInSceenPercent / centerPartHeight);

            // Option text uses fixed values: font size 30, base resolution 1200 and padding (14,
            // 4.7).
            GameObject centerPartButton = AlcatrazGuiCreator.CreateButton(mainTexture.xPosInScreenPercent,
                                                            currentHeightPosition,
                                                            mainTexture.depth,
                                                            mainTexture.xPosAbsolute,
                                                            mainTexture.yPosAbsolute,
                                                            mainTexture.xPosConstantToHeight,
                                                            xResolution,
                                                            mainTexture.yResolution,
                                                            centerPartHeight, 30, 1200, 14, 4.7f, 
                                                            options[optionIndex],
                                                            centerPartTexture, centerPartTextureHover, centerPartTextureActive);

            centerPartButton.name = "Option " + options[optionIndex];
            centerPartButton.layer = LayerMask.NameToLayer("UI");
                                        
            centerPartButton.transform.parent = transform;


            GuiTextHelper centerTextOfButton = centerPartButton.GetComponentInChildren<GuiTextHelper>();
            centerTextOfButton.alignmentX = GuiElementAlignmentX.center;

            string option = options[optionIndex];

            GuiButton centerButton = centerPartButton.GetComponent<GuiButton>();
            centerButton.depthSensitive = true;

            // SetOptionButton decides per slot whether it is an option or an arrow, and sets its
            // textures, text and click action.
            SetOptionButton(i, optionIndex, centerButton, centerTextOfButton, option);


            optionFrameParts.Add(centerPartButton);
            activeItems.Add(centerPartButton);
        }

        //create bottom border
        currentHeightPosition -= bottomBorderHeight;

        xResolution = mainTexture.xResolution * (mainTexture.heightInSceenPercent / bottomBorderHeight);

        GameObject bottomBorder = AlcatrazGuiCreator.CreateTexture(mainTexture.xPosInScreenPercent,
                                  currentHeightPosition,
                                  mainTexture.depth,
                                  mainTexture.xPosAbsolute,
                                  mainTexture.yPosAbsolute,
                                  mainTexture.xPosConstantToHeight,
                                  xResolution,
                                  mainTexture.yResolution,
                                  bottomBorderHeight,
                                  borderBottomTexture);

        bottomBorder.name = "Bottom Border";
        bottomBorder.layer = LayerMask.NameToLayer("UI");

        bottomBorder.transform.parent = transform;

        optionFrameParts.Add(bottomBorder);
    }

    private void SetOptionButton(int index, int itemIndex, GuiButton itemButton, GuiTextHelper itemText, string optionName)
    {
        // Slot 0 becomes a previous arrow only when the list can scroll and is not at the top; the
        // last slot becomes a next arrow when more options lie beyond it. With 8 options and 5
        // slots: start 0 shows options 0–3 and a next arrow; start 1 shows a previous arrow,
        // options 2–4 and a next arrow; start 3 shows a previous arrow and options 4–7.
        if (index == 0 && options.Length > maxOptionsToShow && currentStartIndex > 0)
        {
            // Arrow slots clear their text; the option branch below writes it back when the slot
            // is reused.
            itemButton.GetComponentInChildren<GUIText>().text = string.Empty;
            itemButton.inactiveTexture = previousButtonTexture;
            itemButton.hoverTexture = previousButtonTextureHover;
			itemButton.activeTexture = previousButtonTextureActive;

            // SetOnClickAction replaces the slot's previous action, so a reused slot does not keep
            // an old one.
            itemButton.SetOnClickAction(() => {
                currentStartIndex -= 1;
                UpdateFrame();
            });
        }
        else if (index == maxOptionsToShow - 1 && options.Length > maxOptionsToShow && currentStartIndex < (options.Length - maxOptionsToShow))
        {
            itemButton.GetComponentInChildren<GUIText>().text = string.Empty;
            itemButton.inactiveTexture = nextButtonTexture;
            itemButton.hoverTexture = nextButtonTextureHover;
			itemButton.activeTexture = nextButtonTextureActive;

            itemButton.SetOnClickAction(() => {
                currentStartIndex += 1;
                UpdateFrame();
            });
        }
        else
        {
            itemText.guiText.text = options[itemIndex];
            itemButton.inactiveTexture = centerPartTexture;
            itemButton.hoverTexture = centerPartTextureHover;
			itemButton.activeTexture = centerPartTextureActive;

            // Captures this call's index so that each slot's action selects the option the slot
            // showed when the action was set.
            int optionIndex = itemIndex;

            itemButton.SetOnClickAction(() =>
            {
                // Selecting writes the display text and the index, runs the item action, then
                // closes the list.
                chosenOption.guiText.text = optionName;
                chosenOptionIndex = optionIndex;
				
				if (itemButtonClickAction != null)
				{
					itemButtonClickAction();
				}
				
                HideFrame();
            });
        }
    }

    /// <summary>
    /// Refreshes the existing slots for the new currentStartIndex without creating objects. The
    /// loop also stops at activeItems.Count, so it never touches more slots than BuildFrame made.
    /// </summary>
    private void UpdateFrame()
    {
        int endIndex = currentStartIndex + maxOptionsToShow;
        if (endIndex > options.Length - 1)
        {
            endIndex = options.Length;
        }

        for (int i = 0; i < endIndex - currentStartIndex && i < activeItems.Count; i++)
        {
            int optionIndex = currentStartIndex + i;

            GameObject item = activeItems[i];
            GuiTextHelper textHelper = item.GetComponentInChildren<GuiTextHelper>();
            GuiButton button = item.GetComponentInChildren<GuiButton>();

            string option = options[optionIndex];

            item.name = "Option " + options[optionIndex];

            SetOptionButton(i, optionIndex, button, textHelper, option);
        }
    }

    private void ChangeVisibility()
    {
        if (isVisible)
        {
            HideFrame();
        }
        else
        {
            ShowFrame();
        }
    }

    private void ShowFrame()
    {
        foreach (GameObject go in optionFrameParts)
        {
            go.SetActive(true);
        }

        isVisible = true;
    }

    /// <summary>
    /// Returns early when optionFrameParts is still null, which happens before Start; OnEnable and
    /// the IsLocked setter can call this that early.
    /// </summary>
    private void HideFrame()
    {
		Debug.Log("hideframe");
        if (optionFrameParts == null)
        {
            return;
        }

        foreach (GameObject go in optionFrameParts)
        {
            go.SetActive(false);
        }

        isVisible = false;
    }
    // Update is called once per frame
    void Update()
    {
        // Clicks elsewhere close the list. On primary release, if no GuiButton under this object
        // reports hover, the list hides. The open button is among them, so releasing on it leaves
        // the toggling to its own click action.
        if (isVisible && !isLocked)
        {
            if (Input.GetMouseButtonUp(0))
            {

                bool anyButtonHovered = false;

                GuiButton[] allCurrentButtons = this.gameObject.GetComponentsInChildren<GuiButton>();
                foreach (GuiButton g in allCurrentButtons)
                {
                    anyButtonHovered |= g.IsHovered();
                }

                if (!anyButtonHovered)
                {
                    HideFrame();
                }

            }

            // The window moves one option in each frame the wheel reports movement. Wheel down
            // (negative) moves toward later options and wheel up moves back, within the same
            // bounds as the arrows.
            if (options.Length > maxOptionsToShow)
            {
                if (Input.GetAxis("Mouse ScrollWheel") < 0 && currentStartIndex < (options.Length - maxOptionsToShow))
                {
                    currentStartIndex += 1;
                    UpdateFrame();
                }

                if (Input.GetAxis("Mouse ScrollWheel") > 0 && currentStartIndex > 0)
                {
                    currentStartIndex -= 1;
                    UpdateFrame();
                }
            }
        }
    }

    /// <summary>
    /// Hides the list whenever the object is enabled, so it does not reappear open.
    /// </summary>
    void OnEnable()
    {
        HideFrame();
    }

    /// <summary>
    /// Sets the option.
    /// </summary>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetOption(string value)
    {
        // If value is not in options, the text is still shown but the index falls back to 0.
        // Duplicate entries resolve to the first match.
        if (chosenOption != null)
        {
            chosenOption.guiText.text = value;
            chosenOptionIndex = 0;

            for (int i = 0; i < options.Length; i++)
            {
                if (options[i].Equals(value))
                {
                    chosenOptionIndex = i;
                    break;
                }
            }
        }
        else
        {
            // Before Start, chosenOption has not been found yet, so the call is retried from a
            // coroutine started by name.
            StartCoroutine("SetOptionWhenReady", value);
        }
    }

    IEnumerator SetOptionWhenReady(string value)
    {
        // Polls once per frame until Start has found the open button's text.
        while (chosenOption == null)
        {
            yield return null;
        }

        SetOption(value);
    }

    public string GetOption()
    {
        // Returns the displayed text, which can be a value outside options if SetOption was given
        // one; returns empty before Start.
        if (chosenOption != null)
        {
            return chosenOption.guiText.text;
        }

        return string.Empty;
    }

    /// <summary>
    /// Rebuilds the slots for the current options and currentStartIndex, for example after options
    /// is replaced, and leaves the list closed.
    /// </summary>
    public void Rebuild()
    {
        BuildFrame();
        HideFrame();
    }

    /// <summary>
    /// If the open button is already known, its action is wired again here; otherwise Start wires
    /// it and picks up the stored action.
    /// </summary>
    public void SetMainClickAction(clickAction click)
    {
		mainButtonClickAction = click;

		if (openBoxButton != null)
		{
			openBoxButton.SetOnClickAction(() =>
			{
				if (mainButtonClickAction != null)
				{
					mainButtonClickAction();
				}
				
				ChangeVisibility();
			});
		}
    }

    public void SetItemClickAction(clickAction click)
    {
		// This action runs after an option click updates the chosen text and index, and before the
		// list hides.
		itemButtonClickAction = click;
    }
}
