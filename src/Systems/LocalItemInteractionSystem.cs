/*
 * Tracks the player's use of local items through reserved variables in the variable system.
 * InitSystem fetches that system, registers four action listeners and sets five reserved variables
 * to -1. The handlers link an item to a walk-to point, set its reachable flag, record the item to
 * use on a hotspot, or record a pick-up and queue LocalItemPickedUp.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

public class LocalItemInteractionSystem : MynosSystem
{
    /// <summary>
    /// Value -1 written to the reserved item variables to mean that no item or hotspot is set;
    /// other code can compare against this public constant.
    /// </summary>
    public const int variableEmptyValue = -1;
    private VariableSystem variableSystem;

    /// <summary>
    /// Hotspot id from the latest pick-up request; it starts at -1 and is overwritten on each
    /// pick-up.
    /// </summary>
    private int targetHotSpot = -1;

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        variableSystem = Game.GetComponent<VariableSystem>();

        Game.EventManager.RegisterListener(MynosActionType.SetLocalItemWalkToPoint, OnSetWalkToPoint);
        Game.EventManager.RegisterListener(MynosActionType.SetLocalItemReachable, OnSetLocalItemReachable);
        Game.EventManager.RegisterListener(MynosActionType.PickUpLocalItem, OnPickUpLocalItem);
        Game.EventManager.RegisterListener(MynosActionType.SetLocalItemHotSpotInteraction, OnSetLocalItemHotspotInteraction);


        // Each reserved variable starts at variableEmptyValue, so it holds a defined -1 before any
        // interaction happens.
        variableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.LocalItemPicked.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.LocalItemMatchingHotspot.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.TriggeringHotspot.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.LocalItemToBeUsed.ToString(), variableEmptyValue);
    }

    private void OnSetWalkToPoint(MynosEvent e)
    {
        // FirstInt is the local item's entity id and SecondInt the walk-to point's entity id; each
        // is looked up as a component on its entity.
        IntIntData data = (IntIntData) e.EventData;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(data.FirstInt);
        WalkToPointComponent walkToPoint = Game.EntitySystem.GetMynosComponent<WalkToPointComponent>(data.SecondInt);
        item.WalkToPoint = walkToPoint;
    }

    private void OnSetLocalItemReachable(MynosEvent e)
    {
        IntBoolData d = (IntBoolData)e.EventData;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(d.Int);
        // An id with no LocalItemComponent is ignored.
        if(item!=null)
            item.ReachAbleLocalItem = d.Bool;
    }

    private void OnSetLocalItemHotspotInteraction(MynosEvent e)
    {
        // The event data is a bare int, the entity id of the item to use on a hotspot, and it is
        // stored without a lookup.
        int localItem = (int)e.EventData;
        variableSystem.SetIntValue(ReservedVariable.LocalItemToBeUsed.ToString(), localItem);
    }

    private void OnPickUpLocalItem(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        int itemID = data.FirstInt;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(itemID);
        targetHotSpot = data.SecondInt;
        // The picked item and its matching hotspot are written before LocalItemPickedUp is queued,
        // so handlers of that event can read them from the variable system.
        variableSystem.SetIntValue(ReservedVariable.LocalItemPicked.ToString(), item.EntityId);
        variableSystem.SetIntValue(ReservedVariable.LocalItemMatchingHotspot.ToString(), targetHotSpot);


        Game.EventManager.QueueEvent(MynosEventType.LocalItemPickedUp);

        // Reset  value
        variableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), variableEmptyValue);
    }
}
