/*
 * Shows and hides a panel according to a boolean in the game's variable table. Start looks up the
 * game component on "GamePrefab", makes sure the variable exists and computes an off-screen
 * fadePosition for the MoveInOutHelper. It also wires an optional child GuiButton. Update polls
 * the variable and, whenever its value changes, fades the panel in or out and shows or hides the
 * button. The button toggles the panel by hand. Update uses game and mover without null checks.
 */
using UnityEngine;
using Zallelia.Mynos;


public class GuiInfoBox : MonoBehaviour
{
    /// <summary>
    /// Name of the boolean in the game's variable table that drives visibility.
    /// </summary>
    public string variableName = "InfoBoxActive";

    public GuiElementAlignmentY FadeInFromEdgeY;

    private MynosGame game;
    private MoveInOutHelper mover;
    /// <summary>
    /// Starts false, so a variable that is already true makes the first Update fade the panel in.
    /// </summary>
    private bool lastFrameState;

    private GuiButton visibilitySwitcherButton;

    private void Start()
    {
        game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
        mover = gameObject.GetComponent<MoveInOutHelper>();
        lastFrameState = false;

        if (game != null)
        {
            try
            {
                // The read works only as an existence probe. A missing variable throws, and the
                // catch queues a SetBool event that sets it to false. Because the event is queued,
                // the variable exists only after the event manager processes it.
                game.VariableSystem.VariableTable.GetBoolValue(variableName);
            }
            catch
            {
                Zallelia.Mynos.EventData.SetBoolActionData actionData = new Zallelia.Mynos.EventData.SetBoolActionData();
                actionData.VariableName = variableName;
                actionData.VariableValue = false;
                game.EventManager.QueueEvent(MynosActionType.SetBool, actionData);
            }
        }

        if (mover != null)
        {
            GuiTextureHelper guiTex = GetComponent<GuiTextureHelper>();
            
            //Calculate the y position where the Element should fade in from if it's off screen
            float newPosY = transform.position.y;
            // Values are in viewport fractions. For bottom, with height 30% and y 10%, newPosY is
            // -0.4. Adding the element's own 10% offset gives -0.3, so its top edge sits at the
            // screen's bottom edge. For top, 1 - y% puts the element's lower edge at the top of
            // the screen.
            if (FadeInFromEdgeY == GuiElementAlignmentY.bottom)
            {
                newPosY = (-guiTex.heightInSceenPercent * 0.01f) - guiTex.yPosInScreenPercent * 0.01f;
            }
            else
                if (FadeInFromEdgeY == GuiElementAlignmentY.top)
                {
                    newPosY = 1.0f - guiTex.yPosInScreenPercent * 0.01f;
                }

            mover.fadePosition = new Vector3(transform.position.x, newPosY, guiTex.depth);
        }


        visibilitySwitcherButton = gameObject.GetComponentInChildren<GuiButton>();
        if (visibilitySwitcherButton != null)
        {
            // The hover handlers are replaced with empty delegates, so hovering this button does
            // nothing.
            visibilitySwitcherButton.SetOnHoverAction(
              delegate
              {
                  return;
              });
            visibilitySwitcherButton.SetOnLoseHoverAction(
              delegate
              {
                  return;
              });
            visibilitySwitcherButton.SetOnClickAction(new GuiButton.clickAction(OnVisibilityButtonClick));
            // Hidden until the variable first turns true in Update.
            visibilitySwitcherButton.gameObject.SetActive(false);
            game.GetComponent<InputSystem>().RegisterButton(visibilitySwitcherButton);
        }
    }

    private void OnVisibilityButtonClick()
    {
        // Manual toggles are ignored while the panel is still moving, or while the dialogue or
        // inventory variables are true.
        if (!mover.IsMoving() &&
            !game.VariableSystem.GetBoolValue(Zallelia.Mynos.Triggers.ReservedVariable.DialogueOpen.ToString()) &&
            !game.VariableSystem.GetBoolValue(Zallelia.Mynos.Triggers.ReservedVariable.InventoryOpen.ToString()))
        {
            if (mover.IsFadedIn)
            {
                mover.FadeOut();
            }
            else
            {
                mover.FadeIn();
            }
        }
    }

    /// <summary>
    /// Reacts only on edges: the fade and button visibility change when the value differs from the
    /// previous frame's value.
    /// </summary>
    private void Update()
    {
        bool currentState = game.VariableSystem.GetBoolValue(variableName);
        if(lastFrameState != currentState)
        {
            if(currentState)
            {
                mover.FadeIn();
                if (visibilitySwitcherButton != null)
                {
                    visibilitySwitcherButton.gameObject.SetActive(true);
                }
            }
            else
            {
                mover.FadeOut();
                if (visibilitySwitcherButton != null)
                {
                    visibilitySwitcherButton.gameObject.SetActive(false);
                }  
            }

            lastFrameState = currentState;
        }
    }
}
