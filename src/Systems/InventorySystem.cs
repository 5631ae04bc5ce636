/*
 * Keeps one list of item names per character id, changed only through the listeners that
 * InitSystem registers with the event manager, so InitSystem must run before any event can reach
 * it. Items enter and leave a list only through AddItem and RemoveItem, while ClearInventory drops
 * a character's whole list and a new game replaces the whole table. Add and remove actions go to
 * whichever character the MainCharacter variable names when the event is handled. Watched int
 * variables add or drop an item of their own name for the character they were registered with. The
 * inventory GUI is looked up from GuiId on the first show event and then kept, and lock and
 * mouse-swap events reach it only after that.
 */
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

/// <summary>
/// Keeps the items of each character's inventory and runs the inventory actions:
/// add, remove, clear and copy items, show, hide and lock the inventory, reset the active item.
/// </summary>
public class InventorySystem : MynosSystem
{
    /// <summary>
    /// Entity id of the GUI entity that holds the InventoryComponent. It must be set before the
    /// first ShowInventory event, which looks the entity up by it.
    /// </summary>
    private int guiId;
    private InventoryComponent inventoryVisualization;
    private AlcatrazDictionary<int, List<string>> inventorys = new AlcatrazDictionary<int, List<string>>();

    /// <summary>
    /// Int variables whose items are in a character's inventory while their value is above 0, with that character's id
    /// </summary>
    private readonly Dictionary<string, int> watchedVariables = new Dictionary<string, int>();

    public int GuiId { get { return guiId; } set { guiId = value; } }

    public AlcatrazDictionary<int, List<string>> Inventorys { get { return inventorys; } set { inventorys = value; } }

    public bool CharacterSwitchEnabled { get; private set; }

    public bool Locked { get; private set; }

    public bool MouseInverted { get; private set; }

    public bool Muted { get; set; }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        // Character switching starts enabled, and only a CharacterSwitchEnabled event changes it.
        CharacterSwitchEnabled = true;
        Game.EventManager.RegisterListener(MynosActionType.AddItem, OnAddItem);
        Game.EventManager.RegisterListener(MynosActionType.RemoveItem, OnRemoveItem);
        Game.EventManager.RegisterListener(MynosActionType.ClearInventory, OnClearInventory);
        Game.EventManager.RegisterListener(MynosActionType.CopyInventory, OnCopyInventory);
        Game.EventManager.RegisterListener(MynosActionType.ShowInventory, OnShowInventory);
        Game.EventManager.RegisterListener(MynosActionType.LockInventory, OnLockInventory);
        Game.EventManager.RegisterListener(MynosActionType.ReverseMouseButtons, OnReverseMouseButtons);
        Game.EventManager.RegisterListener(MynosActionType.ResetActiveItem, OnResetActiveItem);
        Game.EventManager.RegisterListener(MynosEventType.CharacterSwitchEnabled, OnCharacterSwitchEnabled);
        Game.EventManager.RegisterListener(MynosEventType.IntVariableValueChanged, OnIntVariableValueChanged);
        Game.EventManager.RegisterListener(MynosEventType.NewGameStarted, OnNewGameStarted);
    }

    /// <summary>
    /// Returns 0 both for a character that has no list and for one whose list has been emptied.
    /// </summary>
    public int GetCurrentItemCount(int characterId)
    {
        List<string> items = GetCurrentItemNames(characterId);
        return items == null ? 0 : items.Count;
    }

    /// <summary>
    /// Returns null, not an empty list, when the character has never had an item or its inventory
    /// was cleared. Otherwise it returns the stored list itself, so changing that list changes the
    /// inventory.
    /// </summary>
    public List<string> GetCurrentItemNames(int characterId)
    {
        List<string> items;
        inventorys.TryGetValue(characterId, out items);
        return items;
    }

    /// <summary>
    /// Registering a name again moves it to the new character. The inventory is brought in line
    /// with the variable's present value at once, so an item whose variable is already above 0
    /// appears without waiting for a change event.
    /// </summary>
    public void AddVariableToWatch(int characterId, string variableName)
    {
        watchedVariables[variableName] = characterId;
        if (Game.VariableSystem.GetIntValue(variableName) > 0)
        {
            AddItem(characterId, variableName);
        }
    }

    private int MainCharacterId
    {
        get { return Game.VariableSystem.GetIntValue(ReservedVariable.MainCharacter.ToString()); }
    }

    /// <summary>
    /// The character's list is created on first use. An item already present is skipped, so
    /// ItemAdded is queued only for a name that was really added; adding "key" twice queues one
    /// event.
    /// </summary>
    private void AddItem(int characterId, string itemName)
    {
        List<string> items = GetCurrentItemNames(characterId);
        if (items == null)
        {
            items = new List<string>();
            inventorys.Add(characterId, items);
        }
        if (!items.Contains(itemName))
        {
            items.Add(itemName);
            Game.EventManager.QueueEvent(MynosEventType.ItemAdded, itemName, "InventorySystem.AddItem");
        }
    }

    /// <summary>
    /// Does nothing when the character has no list or lacks the item. An emptied list stays in the
    /// table, so GetCurrentItemNames then returns an empty list rather than null.
    /// </summary>
    private void RemoveItem(int characterId, string itemName)
    {
        List<string> items = GetCurrentItemNames(characterId);
        if (items != null)
        {
            items.Remove(itemName);
        }
    }

    /// <summary>
    /// The main character is read from its variable on each event, so the item goes to whoever is
    /// main character when the event is handled.
    /// </summary>
    private void OnAddItem(MynosEvent e)
    {
        AddItem(MainCharacterId, (string)e.EventData);
    }

    private void OnRemoveItem(MynosEvent e)
    {
        RemoveItem(MainCharacterId, (string)e.EventData);
    }

    /// <summary>
    /// The event data is the character id. The whole list is dropped, and the next AddItem for that
    /// character starts a new one.
    /// </summary>
    private void OnClearInventory(MynosEvent e)
    {
        inventorys.Remove((int)e.EventData);
    }

    /// <summary>
    /// Copies the items of inventory FirstInt into inventory SecondInt
    /// </summary>
    private void OnCopyInventory(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        List<string> items = GetCurrentItemNames(data.FirstInt);
        if (items != null)
        {
            // Going through AddItem keeps the target's own items, skips the ones it already has
            // and queues ItemAdded for each new one. Copying an inventory onto itself adds
            // nothing, so the list being enumerated is never changed.
            foreach (string item in items)
            {
                AddItem(data.SecondInt, item);
            }
        }
    }

    private void OnShowInventory(MynosEvent e)
    {
        bool show = (bool)e.EventData;
        // The GUI component is looked up once, from GuiId, and kept for all later show, lock and
        // mouse-swap events.
        if (inventoryVisualization == null)
        {
            inventoryVisualization = Game.EntitySystem.GetEntity(guiId).GetComponent<InventoryComponent>();
        }

        if (show)
        {
            // The GUI object is activated before Open is called. Close leaves the object active.
            inventoryVisualization.gameObject.SetActive(true);
            inventoryVisualization.Open();
        }
        else
        {
            inventoryVisualization.Close();
        }
        // The InventoryOpen variable and the InventoryShowing event follow the requested state
        // even when the inventory was already in that state.
        Game.VariableSystem.SetBoolValue(ReservedVariable.InventoryOpen.ToString(), show);
        Game.EventManager.QueueEvent(MynosEventType.InventoryShowing, show, "InventorySystem.OnShowInventory");
    }

    private void OnLockInventory(MynosEvent e)
    {
        // The state is stored even before the GUI has been looked up; in that case only the
        // property changes.
        Locked = (bool)e.EventData;
        if (inventoryVisualization != null)
        {
            inventoryVisualization.Lock(Locked);
        }
    }

    private void OnReverseMouseButtons(MynosEvent e)
    {
        MouseInverted = (bool)e.EventData;
        if (inventoryVisualization != null)
        {
            inventoryVisualization.InvertMouseInput(MouseInverted);
        }
    }

    private void OnResetActiveItem(MynosEvent e)
    {
        // "None" is the value the variable system gives ItemActive at start, when no item is
        // active.
        Game.VariableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), "None");
    }

    private void OnCharacterSwitchEnabled(MynosEvent e)
    {
        CharacterSwitchEnabled = (bool)e.EventData;
    }

    private void OnIntVariableValueChanged(MynosEvent e)
    {
        SetIntActionData data = (SetIntActionData)e.EventData;
        int characterId;
        // Only variables registered by AddVariableToWatch count, and the item carries the
        // variable's name. A value of 2 adds it; a value of 0 or below removes it.
        if (watchedVariables.TryGetValue(data.VariableName, out characterId))
        {
            if (data.VariableValue > 0)
            {
                AddItem(characterId, data.VariableName);
            }
            else
            {
                RemoveItem(characterId, data.VariableName);
            }
        }
    }

    private void OnNewGameStarted(MynosEvent e)
    {
        // Every character's inventory is dropped by replacing the table, while the watched
        // variables stay registered.
        inventorys = new AlcatrazDictionary<int, List<string>>();
    }
}
