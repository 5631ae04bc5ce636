using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using UnityEngine;

class MenuSystem : MynosSystem
{
    delegate void InnerCall();

    int guiId;
    MenuComponent menuVisualization;

    public int GuiId { get { return guiId; } set { guiId = value; } }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(MynosActionType.SHOW_MENU, OnShowMenu);
        Game.EventManager.RegisterListener(MynosActionType.SHOW_MENU_LOAD_SAVE, OnShowMenuLoadSave);
        Game.EventManager.RegisterListener(MynosActionType.SHOW_MENU_OPTIONS, OnShowMenuOptions);
        Game.VariableSystem.SetBoolValue(ReservedVariable.BOOL_MENU.ToString(), false);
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
        if (guiId >= 0)
        {
            if (menuVisualization == null)
            {
                menuVisualization = Game.EntitySystem.GetEntity(guiId).gameObject.GetComponent<MenuComponent>() as MenuComponent;
            }

            if (menuVisualization != null)
            {
                call();
                SetBoolActionData d = new SetBoolActionData();
                d.VariableName = ReservedVariable.BOOL_MENU.ToString();
                d.VariableValue = menuOpenAfterCall;
                Game.EventManager.FireImmediately(MynosActionType.SET_BOOL, d, "MenuSystem.ChangeMenuState");
                Game.EventManager.QueueEvent(MynosEventType.MENU, menuOpenAfterCall, "MenuSystem.ChangeMenuState");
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
        Game.EventManager.QueueEvent(MynosActionType.DONE, null, "MenuSystem.ShowMenu");
    }

    void HideMenu()
    {
        menuVisualization.Close();
    }

    void ShowLoadSave()
    {
        menuVisualization.gameObject.SetActive(true);
        menuVisualization.OpenLoadSave();
        Game.EventManager.QueueEvent(MynosActionType.DONE, null, "MenuSystem.ShowLoadSave");
    }

    void ShowOptions()
    {
        menuVisualization.gameObject.SetActive(true);
        menuVisualization.OpenOptions();
        Game.EventManager.QueueEvent(MynosActionType.DONE, null, "MenuSystem.ShowOptions");
    }

}
