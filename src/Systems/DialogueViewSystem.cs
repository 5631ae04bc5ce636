/*
 * Draws the dialogue option box at the bottom of the screen and keeps it in step with the dialogue
 * system through events. BuildVisualization assembles the box from textures chosen by the current
 * main character and is rerun on scene or main character changes, leaving the box hidden each
 * time. StartDialogue and EndCurrentDialogue events only toggle someDialogueIsOpen; Update then
 * shows the box with a fade once the dialogue system has a current dialogue, zero delay and at
 * least one available option, and fades it out when that dialogue goes away.
 * showCurrentDialogueOptions filters the current layer's options, pages them four at a time and
 * creates one button per option; a click queues ActivateDialogueOption with the option's index in
 * the layer. Changes to variables, items, quests, puzzles or the dialogue layer reach OnRedraw,
 * which rebuilds the options and hides the box so Update fades it back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zallelia.Mynos;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Dialogues;
using Zallelia.Mynos.EventData;

public class DialogueViewSystem : MynosSystem
{
    #region Fields
    /// <summary>
    /// Number of option buttons per page and the divisor in every page calculation, e.g. 9 options
    /// give pages 0 to 2.
    /// </summary>
    private const int optionsPerPage = 4;
    /// <summary>
    /// Height passed to every texture and button piece of the box in BuildVisualization.
    /// </summary>
    private const float dialogueBoxHeight = 30.0f;

    /// <summary>
    /// Looked up in InitSystem and looked up again in Update while null, because InitSystem only
    /// logs a warning when the lookup throws.
    /// </summary>
    private DialogueSystem dialogueSystem;

    /// <summary>
    /// Root object of the box; every piece, the scroll buttons and the option area are parented to
    /// it, so destroying or deactivating it affects them all.
    /// </summary>
    private GameObject visualization;
    
    /// <summary>
    /// Fade helper on the root, created in BuildVisualization; its state decides whether closing
    /// animates or hides at once.
    /// </summary>
    MoveInOutHelper fader;

    /// <summary>
    /// Area holding both scroll buttons; hidden when all options fit on one page.
    /// </summary>
    private GameObject scrollButtons;
    
    private GuiButton scrollForwardButton;
    
    private GuiButton scrollBackwardButton;

    /// <summary>
    /// Set by StartDialogue and cleared by EndCurrentDialogue events; while false, Update neither
    /// shows nor hides the box.
    /// </summary>
    private bool someDialogueIsOpen;

    /// <summary>
    /// When true, each recalculation of options appends a leave option that is not part of the
    /// layer.
    /// </summary>
    private bool activateLeaveDialogue;
    
    /// <summary>
    /// Left edge of the box, one eighth of the screen width, also used to place the option buttons.
    /// </summary>
    private float startPosX;
    
    /// <summary>
    /// Options of the current layer that passed the enabled and condition checks, plus the leave
    /// option if enabled; null until first computed.
    /// </summary>
    private List<DialogueOption> currentOptions;

    /// <summary>
    /// Zero-based page into currentOptions; reset by OnStartDialogue and clamped to the last page
    /// whenever options are redrawn.
    /// </summary>
    private int currentPage;

    /// <summary>
    /// Normal font for options not yet used; used options get the used font, and the hover font is
    /// handed to the hover colour changer.
    /// </summary>
    private Font dialogueTextFont;

    private Font dialogueTextFontHover;

    private Font dialogueTextFontUsed;

    private IAssetSystem assetSystem;
    #endregion

    #region InitialMethods
    public DialogueViewSystem()
    {
    }

    /// <summary>
    /// A missing dialogue system is tolerated and retried from Update, but a missing asset system
    /// throws, because every texture and font here is loaded through it.
    /// </summary>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        try
        {
            dialogueSystem = game.SystemManager.GetSystem<DialogueSystem>();
        }
        catch
        {
            Debug.LogWarning("DialogueSystem not found on initialization.");
        }

        assetSystem = Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();

        if (assetSystem == null)
        {
            throw new System.Exception("No IAssetSystem initialized. Not able to load resources.");
        }

        activateLeaveDialogue = false;
        someDialogueIsOpen = false;

        Game.EventManager.RegisterListener(MynosActionType.ShowOptionLeaveDialogue, OnShowOptionLeaveDialogue);
        Game.EventManager.RegisterListener(MynosActionType.StartDialogue, OnStartDialogue);
        Game.EventManager.RegisterListener(MynosActionType.EndCurrentDialogue, OnEndCurrentDialog);
        Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);
        // These state changes all share OnRedraw, which narrows the two variable events down to
        // specific reserved variables.
        Game.EventManager.RegisterListener(MynosEventType.QuestProgressChanged, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.PuzzleCompleted, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.FloatVariableValueChanged, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.DialogueLayerChanged, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.ItemAdded, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.IntVariableValueChanged, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.StringVariableValueChanged, OnRedraw);
        Game.EventManager.RegisterListener(MynosEventType.ScrollDialogueUp, OnScrollUp);
        Game.EventManager.RegisterListener(MynosEventType.ScrollDialogueDown, OnScrollDown);
        Game.EventManager.RegisterListener(MynosEventType.MainCharacterChanged, OnMainCharacterChanged);

        // Three variants of one font: normal, hover and already-used option text.
        dialogueTextFont = assetSystem.LoadAssetByName("Dialogues/atwriter") as Font;
        dialogueTextFontHover = assetSystem.LoadAssetByName("Dialogues/atwriter_hover") as Font;
        dialogueTextFontUsed = assetSystem.LoadAssetByName("Dialogues/atwriter_used") as Font;
    }
    #endregion

    #region VisualizationCreation
    /// <summary>
    /// Rebuilds the box from scratch for the given main character: ID 1000136 picks one texture set
    /// and layout, while any other ID picks the other set with 17 centre pieces, a larger right
    /// border step and a different down-button click correction. Pieces are laid out left to right
    /// from startPosX, each one advancing currentX by its on-screen width.
    /// </summary>
    private void BuildVisualization(int mainCharacterID)
    {
        startPosX = Screen.width / 8;

        Vector2 leftBorderPos = new Vector2();
        Vector2 centerPartPos = new Vector2();
        Vector2 rightBorderPos = new Vector2();
        Vector2 scrollButtonsPos = new Vector2();

        Texture leftBorderTexture = null;
        Texture centerPartTexture = null;
        Texture rightBorderTexture = null;

        Texture buttonAreaTexture = null;
        Texture buttonUpTextureInactive = null;
        Texture buttonUpTextureHover = null;
        Texture buttonUpTextureClicked = null;
        Texture buttonDownTextureInactive = null;
        Texture buttonDownTextureHover = null;
        Texture buttonDownTextureClicked = null;

        // Running x position; each piece is placed at it and then moves it right by its own width.
        float currentX = startPosX;
        // Number of repeated middle pieces, which sets the length of the box.
        int centerPartRepeats = 24;

        // Scales only the right border's step, so the button area starts inside the border and
        // overlaps its edge.
        float rightBorderWidthMultiplier = 0.85f;
        // Passed as clickRectCorrection to the up and down buttons below.
        Rect upCorrection = new Rect(0.2f, 0.5f, 0.6f, 0.2f);
        Rect downCorrection = new Rect(0.2f, 0.2f, 0.6f, 0.2f);

        if (mainCharacterID == 1000136)
        {
            leftBorderPos = new Vector2(120, 353);
            leftBorderTexture = assetSystem.LoadAssetByName("Dialogues/Joe/left") as Texture;

            centerPartPos = new Vector2(54, 353);
            centerPartTexture = assetSystem.LoadAssetByName("Dialogues/Joe/mid") as Texture;

            rightBorderPos = new Vector2(98, 353);
            rightBorderTexture = assetSystem.LoadAssetByName("Dialogues/Joe/right") as Texture;

            scrollButtonsPos = new Vector2(54, 353);
            buttonAreaTexture = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Area") as Texture;
            buttonUpTextureInactive = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Up_Inactive") as Texture;
            buttonUpTextureHover = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Up_Hover") as Texture;
            buttonUpTextureClicked = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Up_Inactive") as Texture;
            buttonDownTextureInactive = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Down_Inactive") as Texture;
            buttonDownTextureHover = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Down_Hover") as Texture;
            buttonDownTextureClicked = assetSystem.LoadAssetByName("Dialogues/Joe/Button_Down_Inactive") as Texture;
        }
        else
        {
            leftBorderPos = new Vector2(198, 353);
            leftBorderTexture = assetSystem.LoadAssetByName("Dialogues/Christine/left") as Texture;

            centerPartPos = new Vector2(67, 353);
            centerPartTexture = assetSystem.LoadAssetByName("Dialogues/Christine/mid") as Texture;

            rightBorderPos = new Vector2(168, 353);
            rightBorderTexture = assetSystem.LoadAssetByName("Dialogues/Christine/right") as Texture;

            scrollButtonsPos = new Vector2(54, 353);
            buttonAreaTexture = assetSystem.LoadAssetByName("Dialogues/Christine/Button_Area") as Texture;
            buttonUpTextureInactive = assetSystem.LoadAssetByName("Dialogues/Christine/up_standart") as Texture;
            buttonUpTextureHover = assetSystem.LoadAssetByName("Dialogues/Christine/up_hover") as Texture;
            buttonUpTextureClicked = assetSystem.LoadAssetByName("Dialogues/Christine/up_standart") as Texture;
            buttonDownTextureInactive = assetSystem.LoadAssetByName("Dialogues/Christine/down_standart") as Texture;
            buttonDownTextureHover = assetSystem.LoadAssetByName("Dialogues/Christine/down_hover") as Texture;
            buttonDownTextureClicked = assetSystem.LoadAssetByName("Dialogues/Christine/down_standart") as Texture;

            centerPartRepeats = 17;
            rightBorderWidthMultiplier = 0.98f;
            downCorrection = new Rect(0.2f, 0.1f, 0.6f, 0.2f);
        }

        // Any previous box, including its options and scroll buttons, is removed before the new
        // one is made, so rebuilding never leaves duplicates.
        if (visualization != null)
        {
            Destroy(visualization);
        }

        visualization = new GameObject();
        visualization.name = "Dialogue Visualization";
        visualization.transform.position = Vector3.zero;
        fader = visualization.AddComponent<MoveInOutHelper>();
        // The fader starts at its fade position (0, -0.3, 0) and moves in 0.4 seconds.
        fader.startsAtFadePosition = true;
        fader.fadePosition = new Vector3(0, -0.3f, 0);
        fader.secondsToMove = 0.4f;

        GameObject dialogueLeftBorder = AlcatrazGuiCreator.CreateTexture(
                                currentX, 0, 1f, true, true, false,
                                leftBorderPos.x, leftBorderPos.y, dialogueBoxHeight,
                                leftBorderTexture);
        dialogueLeftBorder.name = "Left Border";
        dialogueLeftBorder.transform.parent = visualization.transform;
        GuiTextureHelper leftPartHelper = dialogueLeftBorder.GetComponent<GuiTextureHelper>();
        // Piece width is the texture's x to y resolution ratio times its height in viewport units
        // (height percent times ViewportHeight times 0.01).
        currentX += (leftPartHelper.xResolution
                        / leftPartHelper.yResolution
                        * (leftPartHelper.heightInSceenPercent * leftPartHelper.ViewportHeight * 0.01f));

        GuiTextureHelper centerPartHelper = null;

        // Middle pieces are tiled edge to edge; their count sets the total width.
        for (int i = 0; i < centerPartRepeats; i++)
        {
            GameObject dialogueCenter = AlcatrazGuiCreator.CreateTexture(currentX, 0, 1f, true, true, false,
                                        centerPartPos.x, centerPartPos.y, dialogueBoxHeight,
                                        centerPartTexture);
            dialogueCenter.name = "Center part";
            centerPartHelper = dialogueCenter.GetComponent<GuiTextureHelper>();
            dialogueCenter.transform.parent = visualization.transform;
            currentX += (centerPartHelper.xResolution
                            / centerPartHelper.yResolution
                            * (centerPartHelper.heightInSceenPercent * centerPartHelper.ViewportHeight * 0.01f));
        }

        GameObject dialogueRightBorder = AlcatrazGuiCreator.CreateTexture(currentX, 0, 1f, true, true, false,
                            rightBorderPos.x, rightBorderPos.y, dialogueBoxHeight,
                            rightBorderTexture);
        dialogueRightBorder.name = "Right Border";
        dialogueRightBorder.transform.parent = visualization.transform;
        GuiTextureHelper rightPartHelper = dialogueRightBorder.GetComponent<GuiTextureHelper>();
        currentX += (rightPartHelper.xResolution
                     / rightPartHelper.yResolution
                     * (rightPartHelper.heightInSceenPercent * rightPartHelper.ViewportHeight * 0.01f))
                     * rightBorderWidthMultiplier;

        GameObject buttonArea = AlcatrazGuiCreator.CreateTexture(currentX, 0, 1f, true, true, false,
                                                scrollButtonsPos.x, scrollButtonsPos.y, dialogueBoxHeight,
                                                buttonAreaTexture);
        buttonArea.name = "Scroll buttons";
        buttonArea.transform.parent = visualization.transform;
        // Kept so showCurrentDialogueOptions can hide the whole button area at once.
        scrollButtons = buttonArea;

        // Both buttons share the area's position and are drawn at depth 1.1 over it; they differ
        // only in textures and click correction.
        GameObject buttonUp = AlcatrazGuiCreator.CreateButton(currentX, 0, 1.1f, true, true, false,
                                                   scrollButtonsPos.x, scrollButtonsPos.y, dialogueBoxHeight,
                                                   1f, 1f, 0, 0,
                                                   string.Empty, buttonUpTextureInactive,
                                                   buttonUpTextureHover, buttonUpTextureClicked);
        buttonUp.name = "Up button";
        buttonUp.transform.parent = scrollButtons.transform;
        buttonUp.GetComponent<GuiButton>().clickRectCorrection = upCorrection;
        scrollBackwardButton = buttonUp.GetComponent<GuiButton>();

        GameObject buttonDown = AlcatrazGuiCreator.CreateButton(currentX, 0, 1.1f, true, true, false,
                                                   scrollButtonsPos.x, scrollButtonsPos.y, dialogueBoxHeight,
                                                   1f, 1f, 0, 0,
                                                   string.Empty, buttonDownTextureInactive,
                                                   buttonDownTextureHover, buttonDownTextureClicked);
        buttonDown.name = "Down button";
        buttonDown.transform.parent = scrollButtons.transform;
        buttonDown.GetComponent<GuiButton>().clickRectCorrection = downCorrection;
        scrollForwardButton = buttonDown.GetComponent<GuiButton>();

        // Clicks call the scroll handlers directly instead of queueing events; the handlers ignore
        // their event argument.
        scrollBackwardButton.SetOnClickAction(() => {
            OnScrollUp(new MynosEvent(MynosEventType.ScrollDialogueDown, 2));
        });

        scrollForwardButton.SetOnClickAction(() =>
        {
            OnScrollDown(new MynosEvent(MynosEventType.ScrollDialogueUp, 2));
        });
    }
    #endregion

    #region EventHandling
    /// <summary>
    /// Rebuilds for the main character read from the CharacterSystem component and leaves the box
    /// hidden; Update shows it again if a dialogue is open.
    /// </summary>
    private void OnSceneChanged(MynosEvent e)
    {
        CharacterSystem characterSystem = Game.GetComponent<CharacterSystem>();
        int mainCharacterID = characterSystem.MainCharacterId;
        BuildVisualization(mainCharacterID);

        visualization.SetActive(false);
    }

    private void OnScrollUp(MynosEvent e)
    {
        // Pages only while a dialogue is open; page 0 is the lower bound.
        if (someDialogueIsOpen && currentPage > 0)
        {
            currentPage--;
            showCurrentDialogueOptions(false);
        }
    }

    private void OnScrollDown(MynosEvent e)
    {
        // The last page is (Count - 1) / optionsPerPage; with 9 options that is 2, so paging stops
        // there.
        if (someDialogueIsOpen && currentPage < (currentOptions.Count - 1) / optionsPerPage)
        {
            currentPage++;
            showCurrentDialogueOptions(false);
        }
    }

    private void OnMainCharacterChanged(MynosEvent e)
    {
        // The event data carries the new main character ID, so the box is rebuilt with that
        // character's textures and stays hidden until Update shows it.
        int mainCharacterID = (int)e.EventData;
        BuildVisualization(mainCharacterID);

        visualization.SetActive(false);
    }
    #endregion

    #region Display
    /// <summary>
    /// Drives showing and hiding each frame. The dialogue system and the box are created lazily,
    /// and while a dialogue is open the box is shown only when the dialogue system reports a
    /// current dialogue with zero delay and at least one option is available.
    /// </summary>
    private void Update()
    {
        if (dialogueSystem == null)
        {
            dialogueSystem = Game.SystemManager.GetSystem<DialogueSystem>();
        }

        if (visualization == null)
        {
            //this statement is required to let the system start automatically
            CharacterSystem characterSystem = Game.GetComponent<CharacterSystem>();
            int mainCharacterID = characterSystem.MainCharacterId;
            BuildVisualization(mainCharacterID);
            visualization.SetActive(false);
        }

        if (someDialogueIsOpen)
        {
            // Computes options the first time after a dialogue opens, so the count check below has
            // data.
            if (currentOptions == null)
            {
                showCurrentDialogueOptions(true);
            }
            // Showing waits for Delay to be exactly 0; any other value keeps the box hidden, or
            // closes it through the else branch.
            if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null && dialogueSystem.Delay == 0)
            {
                if (!visualization.activeInHierarchy)
                {
                    // With no available options the box stays hidden even though a dialogue is
                    // open.
                    if (currentOptions != null && currentOptions.Count > 0)
                    {
                        visualization.SetActive(true);
                        fader.FadeIn();

                        // Options are recomputed at the moment of showing so they reflect current
                        // state, and other systems are told that the box is showing.
                        showCurrentDialogueOptions(true);

                        Game.EventManager.QueueEvent(MynosEventType.DialogueShowing, true, GetType().ToString() + ".Update");
                    }
                }
            }
            else if (visualization.activeInHierarchy && !fader.IsMoving())
            {
                //start coroutine to hide dialog
                StopAllCoroutines();
                StartCoroutine(CloseVisualization());

                // This branch runs when the dialogue system no longer has a current dialogue or a
                // delay is active while the box is visible; waiting for the fader to stop keeps a
                // running fade from being cut off.
                Game.EventManager.QueueEvent(MynosEventType.DialogueShowing, false, GetType().ToString() + ".Update");
            }
        }
    }

    /// <summary>
    /// Waits until more than half a second of frame time has built up, then fades in, rebuilds the
    /// options and announces that the box is showing.
    /// </summary>
    IEnumerator ShowVisualization()
    {
        float timePassed = 0;

        while (timePassed <= 0.5f)
        {
            timePassed += Time.deltaTime;
            yield return null;
        }

        fader.FadeIn();

        showCurrentDialogueOptions(true);

        Game.EventManager.QueueEvent(MynosEventType.DialogueShowing, true, GetType().ToString() + ".Update");
    }

    /// <summary>
    /// Destroys the previous option area and builds a new one for currentPage. With
    /// recalculateAvailableOptions true, currentOptions is rebuilt from the current layer: an
    /// option is kept only if the dialogue system enables its index and its condition evaluates
    /// true, and the leave option is appended when activateLeaveDialogue is set. With false, the
    /// existing list is only repaged.
    /// </summary>
    private void showCurrentDialogueOptions(bool recalculateAvailableOptions)
    {
        // Old areas are found by name; Unity's Destroy takes effect at the end of the frame.
        foreach (Transform child in visualization.transform)
        {
            if (child.gameObject.name.Equals("Dialogue options"))
            {
                Destroy(child.gameObject);
            }
        }

        GameObject optionArea = new GameObject();
        optionArea.name = "Dialogue options";

        optionArea.transform.parent = visualization.transform;

        // Full option list of the current layer, needed both for filtering and to map shown
        // options back to their layer index.
        List<DialogueOption> allOptions = dialogueSystem.CurrentDialogue.Layers[dialogueSystem.CurrentDialogue.CurrentLayer].Options;
        if (recalculateAvailableOptions)
        {
            currentOptions = new List<DialogueOption>();

            for (int i = 0; i < allOptions.Count; i++)
            {
                DialogueOption option = allOptions[i];

                if (dialogueSystem.OptionIsEnabled(i) && ConditionEvaluator.Evaluate(Game, option.Condition))
                {
                    currentOptions.Add(option);
                }
            }

            // The leave option is created fresh on each recalculation and never belongs to the
            // layer.
            if (activateLeaveDialogue)
            {
                DialogueOption leaveDialogueOption = new DialogueOption();
                leaveDialogueOption.Text = "Leave Dialogue";
                leaveDialogueOption.State.SetEnabled(true);
                currentOptions.Add(leaveDialogueOption);
            }
        }

        // Last page index: 4 options give 0 and 5 give 1. Zero options also give 0, because
        // integer division truncates toward zero.
        int maxPage = (currentOptions.Count - 1)/optionsPerPage;
        if (maxPage < 0)
        {
            maxPage = 0;
        }

        // Keeps the page valid when the option list shrinks, e.g. after a redraw removes options
        // from the last page.
        if (currentPage > maxPage)
        {
            currentPage = maxPage;
        }

        // A single page hides the whole scroll area. Otherwise the backward button is hidden on
        // the first page and the forward button on the last.
        if (maxPage == 0)
        {
            scrollButtons.SetActive(false);
        }
        else
        {
            scrollButtons.SetActive(true);

            scrollBackwardButton.gameObject.SetActive(true);
            scrollForwardButton.gameObject.SetActive(true);

            if(currentPage == 0)
            {
                scrollBackwardButton.gameObject.SetActive(false);
            }
            else if(currentPage == maxPage)
            {
                scrollForwardButton.gameObject.SetActive(false);
            }
        }

        List<DialogueOption> optionsOnThisPage = new List<DialogueOption>();
        // Exclusive end index of this page; page 1 normally ends at 8, but on the last page the
        // end is the list count, e.g. 7 for 7 options, so the last page may hold fewer than four.
        int optionsOnThisPageMaximum = optionsPerPage * (currentPage + 1);

        if (currentPage == maxPage)
        {
            optionsOnThisPageMaximum = currentOptions.Count;
        }

        for (int i = optionsPerPage * currentPage; i < optionsOnThisPageMaximum; i++)
        {
            optionsOnThisPage.Add(currentOptions[i]);
        }

        //the offsets below must be adjusted manually so that the dialog options are not cut off at the visualization's borders
        //this is due to the dynamical text scaling inside the buttons
        for (int i = 0; i < optionsOnThisPage.Count; i++)
        {
            DialogueOption option = optionsOnThisPage[i];

            string text = option.Text;
            // When Game.EqualLanguage() is false, the text comes from LanguageMessage for the
            // option's TextId instead of the option's own text.
            if (!Game.EqualLanguage())
            {
                text = Game.LanguageMessage(option.TextId);
            }

            // Unless localisation IDs are to be shown, everything from the first '{' or '_' onward
            // is dropped, e.g. "Hello_12" becomes "Hello".
            if (!Game.ShowLocaTextIds)
            {
                text = text.Split(new char[] { '{', '_' })[0];
            }

            // Rows step down 5.2 units per option from 17, giving 17, 11.8, 6.6 and 1.4 for a full
            // page of four.
            GameObject optionButton = AlcatrazGuiCreator.CreateButton(
                            startPosX + Screen.height*0.125f, 17-i*5.2f, 1.2f, true, false, false,
                            22f, 1f, 4.5f, 24f, 1000, 0, 4.5f,
                            text, null, null, null);

            optionButton.name = option.Text;

            // The index is taken from the full layer list, not from currentOptions, so the
            // activation event names the layer option; for the leave option, which is not in the
            // layer, IndexOf returns -1.
            int optionIndex = allOptions.IndexOf(option);

            // Clicks are ignored while the game is paused; otherwise the index is queued as
            // ActivateDialogueOption.
            optionButton.GetComponent<GuiButton>().SetOnClickAction(() =>
            {
                if(!Game.Pause)
                {
                    Game.EventManager.QueueEvent(new MynosEvent(MynosActionType.ActivateDialogueOption, optionIndex));
                }
            });

            GUIText optionText = optionButton.GetComponentInChildren<GUIText>();
            // Used options get a distinct font, and hovering switches to the hover font in both
            // the hover and active states.
            if (option.State.GetUsed())
            {
                optionText.font = dialogueTextFontUsed;
            }
            else
            {
                optionText.font = dialogueTextFont;
            }
            GuiTextHelper optionTextHelper = optionButton.GetComponentInChildren<GuiTextHelper>();

            ChangeTextColorOnHover colorChanger = optionTextHelper.gameObject.AddComponent<ChangeTextColorOnHover>();
            colorChanger.hoverFont = dialogueTextFontHover;
            colorChanger.activeFont = dialogueTextFontHover;

            optionButton.transform.parent = optionArea.transform;
            optionButton.transform.localPosition = visualization.transform.position;
        }
    }

    /// <summary>
    /// Stops running coroutines, such as a pending close, and sets the flag that adds the leave
    /// option at the next recalculation.
    /// </summary>
    private void OnShowOptionLeaveDialogue(MynosEvent e)
    {
        StopAllCoroutines();
        activateLeaveDialogue = (bool)e.EventData;
    }

    /// <summary>
    /// Only marks the dialogue as open and resets to the first page; Update shows the box once the
    /// dialogue system is ready.
    /// </summary>
    private void OnStartDialogue(MynosEvent e)
    {
        currentPage = 0;
        someDialogueIsOpen = true;
    }

    /// <summary>
    /// A fully faded-in box fades out, while one still moving is stopped and hidden at once. The
    /// flag is cleared and DialogueShowing false is queued even if the box was never visible.
    /// </summary>
    private void OnEndCurrentDialog(MynosEvent e)
    {
        if (visualization != null && visualization.activeInHierarchy)
        {
            if (fader.IsFadedIn)
            {
                StopAllCoroutines();
                StartCoroutine(CloseVisualization());
            }
            else
            {
                fader.Stop();
                visualization.SetActive(false);
            }
        }

        someDialogueIsOpen = false;
        Game.EventManager.QueueEvent(MynosEventType.DialogueShowing, false, GetType().ToString() + ".Update");
    }

    /// <summary>
    /// Starts the fade-out and polls each frame until the fader stops, then deactivates the root.
    /// </summary>
    IEnumerator CloseVisualization()
    {
        fader.FadeOut();

        while (fader.IsMoving())
        {
            yield return null;
        }

        visualization.SetActive(false);
    }

    /// <summary>
    /// Redraws only while the box exists and a current dialogue is ready with zero delay. An
    /// integer variable change counts only for the TriggeringDialogueOption reserved variable, and
    /// a string change only for CurrentDialogue; every other registered event always redraws.
    /// </summary>
    private void OnRedraw(MynosEvent e)
    {
        if (visualization != null && dialogueSystem != null && dialogueSystem.CurrentDialogue != null && dialogueSystem.Delay == 0)
        {
            bool redraw = true;
            if (e.IsEventOfType(MynosEventType.IntVariableValueChanged))
            {
                SetIntActionData data = (SetIntActionData)e.EventData;
                redraw = data.VariableName.Equals(ReservedVariable.TriggeringDialogueOption.ToString());
            }
            else if (e.IsEventOfType(MynosEventType.StringVariableValueChanged))
            {
                SetStringActionData data = (SetStringActionData)e.EventData;
                redraw = data.VariableName.Equals(ReservedVariable.CurrentDialogue.ToString());
            }

            if (redraw)
            {
                showCurrentDialogueOptions(true);
                // Hiding after the rebuild lets Update fade the box back in with fresh options on
                // the next frame, as long as a dialogue is still open and options remain.
                visualization.SetActive(false);
            }
        }
    }
    #endregion
}
