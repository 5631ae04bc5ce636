using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using UnityEngine;

public class LocalItemInteractionSystem : MynosSystem
{
    public const int variableEmptyValue = -1;
    private VariableSystem variableSystem;

    private int targetHotSpot = -1;

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        variableSystem = ((Component)Game).GetComponent<VariableSystem>();

        Game.EventManager.RegisterListener(MynosActionType.SET_WALK_TO_POINT, OnSetWalkToPoint);
        Game.EventManager.RegisterListener(MynosActionType.SET_LOCAL_ITEM_REACHABLE, OnSetLocalItemReachable);
        Game.EventManager.RegisterListener(MynosActionType.PICK_UP_LOCAL_ITEM, OnPickUpLocalItem);
        Game.EventManager.RegisterListener(MynosActionType.SET_LOCAL_ITEM_HOTSPOT_INTERACTION, OnSetLocalItemHotspotInteraction);


        variableSystem.SetIntValue(ReservedVariable.INT_ACTIVE_LOCAL_ITEM.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.INT_TARGETED_LOCAL_ITEM.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.INT_TARGETED_HOTSPOT.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.INT_ACTIVE_HOTSPOT.ToString(), variableEmptyValue);
        variableSystem.SetIntValue(ReservedVariable.INT_LOCAL_ITEM_HOTSPOT_INTERACTION.ToString(), variableEmptyValue);
    }

    private void OnSetWalkToPoint(MynosEvent e)
    {
        IntIntData ia = (IntIntData) e.EventData;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(ia.FirstInt);
        WalkToPointComponent ComponentToPoint = Game.EntitySystem.GetMynosComponent<WalkToPointComponent>(ia.SecondInt);
        item.WalkToPoint = ComponentToPoint;
    }

    private void OnSetLocalItemReachable(MynosEvent e)
    {
        IntBoolData d = (IntBoolData)e.EventData;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(d.Int);
        if(item!=null)
            item.ReachAbleLocalItem = d.Bool;
    }

    private void OnSetLocalItemHotspotInteraction(MynosEvent e)
    {
        int localItem = (int)e.EventData;
        variableSystem.SetIntValue(ReservedVariable.INT_LOCAL_ITEM_HOTSPOT_INTERACTION.ToString(), localItem);
    }

    private void OnPickUpLocalItem(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        int itemID = data.FirstInt;
        LocalItemComponent item = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(itemID);
        targetHotSpot = data.SecondInt;
        variableSystem.SetIntValue(ReservedVariable.INT_TARGETED_LOCAL_ITEM.ToString(), item.EntityId);
        variableSystem.SetIntValue(ReservedVariable.INT_TARGETED_HOTSPOT.ToString(), targetHotSpot);


        Game.EventManager.QueueEvent(MynosEventType.ON_START_PICK_UP_LOCAL_ITEM);

        // Reset  value
        variableSystem.SetIntValue(ReservedVariable.INT_ACTIVE_LOCAL_ITEM.ToString(), variableEmptyValue);
    }
}
