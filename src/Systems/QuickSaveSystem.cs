using System;
using System.Globalization;

using Zallelia.Mynos;

/// <summary>
/// Quick save and quick load: saves under the time as the menu names saves, and loads the save written last.
/// </summary>
public class QuickSaveSystem : MynosSystem
{
    /// <summary>
    /// Null until a quick save or SetQuickLoadStateName, so a quick load before either does
    /// nothing.
    /// </summary>
    private string quickLoadStateName;

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        game.EventManager.RegisterListener(MynosActionType.QuickSave, OnQuickSave);
        game.EventManager.RegisterListener(MynosActionType.QuickLoad, OnQuickLoad);
    }

    /// <summary>
    /// Sets the save to quick-load, named as the menu shows it ("/" and ":" for the file name's "-" and ".").
    /// </summary>
    public void SetQuickLoadStateName(string stateName)
    {
        quickLoadStateName = stateName.Replace("/", "-").Replace(":", ".");
    }

    private void OnQuickSave(MynosEvent e)
    {
        // InvariantInfo keeps the name independent of the current culture. Only the last quick
        // save is remembered.
        quickLoadStateName = DateTime.Now.ToString(MenuMediator.dateTimeString, DateTimeFormatInfo.InvariantInfo);
        Game.EventManager.QueueEvent(MynosActionType.SaveGame, quickLoadStateName, "QuickSaveSystem.OnQuickSave");
    }

    private void OnQuickLoad(MynosEvent e)
    {
        if (quickLoadStateName != null)
        {
            Game.EventManager.QueueEvent(MynosActionType.LoadGame, quickLoadStateName, "QuickSaveSystem.OnQuickLoad");
        }
    }
}
