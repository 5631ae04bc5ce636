/*
 * Opens and closes the in-game menu in response to three menu actions. Each handler passes a show
 * or hide step to ChangeMenuState. That method finds the MenuComponent on the entity whose id is
 * GuiId and caches it after the first successful lookup. It then runs the step, sets the MenuOpen
 * reserved variable through a SetBool action and queues a MenuShowing event with the new open
 * state. Show steps also activate the menu object and queue DisableUserInteraction, while hiding
 * only calls Close.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using UnityEngine;

class MenuSystem : MynosSystem
{
    /// <summary>
    /// Parameterless step that ChangeMenuState runs once the menu component has been found.
    /// </summary>
    delegate void InnerCall();

    /// <summary>
    /// Entity id of the menu's GUI, set through GuiId; it defaults to 0, and ChangeMenuState does
    /// nothing while it is negative.
    /// </summary>
    int guiId;
    /// <summary>
    /// Cached on the first successful lookup; a failed lookup leaves it null, so the next call
    /// looks again.
    /// </summary>
    MenuComponent menuVisualization;

    public int GuiId { get { return guiId; } set { guiId = value; } }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(MynosActionType.ShowMenu, OnShowMenu);
        Game.EventManager.RegisterListener(MynosActionType.ShowMenuLoadSave, OnShowMenuLoadSave);
        Game.EventManager.RegisterListener(MynosActionType.ShowMenuOptions, OnShowMenuOptions);
        // MenuOpen starts as false before any menu action arrives.
        Game.VariableSystem.SetBoolValue(ReservedVariable.MenuOpen.ToString(), false);
    }

    void OnShowMenu(MynosEvent e)
    {
        bool showMenu = (bool)e.EventData;
        if (showMenu)
        {
            ChangeMenuState(ShowMenu, true);
        }
        else
        {
            ChangeMenuState(HideMenu, false);
        }
    }

    void OnShowMenuLoadSave(MynosEvent e)
    {
        ChangeMenuState(ShowLoadSave, true);
    }

    void OnShowMenuOptions(MynosEvent e)
    {
        ChangeMenuState(ShowOptions, true);
    }

    void ChangeMenuState(InnerCall call, bool menuOpenAfterCall)
    {
        // A negative id skips the change silently, and neither the MenuOpen variable nor the
        // MenuShowing event is touched.
        if (guiId >= 0)
        {
            if (menuVisualization == null)
            {
                menuVisualization = Game.EntitySystem.GetEntity(guiId).gameObject.GetComponent<MenuComponent>();
            }

            if (menuVisualization != null)
            {
                call();
                SetBoolActionData d = new SetBoolActionData();
                d.VariableName = ReservedVariable.MenuOpen.ToString();
                d.VariableValue = menuOpenAfterCall;
                // MenuOpen is fired immediately rather than queued, ahead of the queued
                // MenuShowing event.
                Game.EventManager.FireImmediately(MynosActionType.SetBool, d, "MenuSystem.ChangeMenuState");
                Game.EventManager.QueueEvent(MynosEventType.MenuShowing, menuOpenAfterCall, "MenuSystem.ChangeMenuState");
            }
            else
            {
                Debug.LogError("Not able to show menu, entity has no MenuComponent: " + guiId);
            }
        }
    }

    void ShowMenu()
    {
        menuVisualization.gameObject.SetActive(true);
        menuVisualization.Open();
        Game.EventManager.QueueEvent(MynosActionType.DisableUserInteraction, null, "MenuSystem.ShowMenu");
    }

    void HideMenu()
    {
        menuVisualization.Close();
    }

    void ShowLoadSave()
    {
        menuVisualization.gameObject.SetActive(true);
        menuVisualization.OpenLoadSave();
        Game.EventManager.QueueEvent(MynosActionType.DisableUserInteraction, null, "MenuSystem.ShowLoadSave");
    }

    void ShowOptions()
    {
        menuVisualization.gameObject.SetActive(true);
        menuVisualization.OpenOptions();
        Game.EventManager.QueueEvent(MynosActionType.DisableUserInteraction, null, "MenuSystem.ShowOptions");
    }

}
