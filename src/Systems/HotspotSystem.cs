/*
 * Links hotspot components to walk-to-point components and sets whether a hotspot is reachable, in
 * response to the events registered in InitSystem. Each handler looks the components up by the
 * entity ids carried in the event payload.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class HotspotSystem : MynosSystem
{
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(MynosActionType.SetWalkToPoint, OnSetWalkToPoint);
        Game.EventManager.RegisterListener(MynosActionType.SetHotspotReachable , OnSetHotspotReachable);
    }

    private void OnSetWalkToPoint(MynosEvent e)
    {
        // FirstInt identifies the hotspot entity and SecondInt the walk-to-point entity.
        var data = (IntIntData)e.EventData;
        var hotspot = Game.EntitySystem.GetMynosComponent<HotspotComponent>(data.FirstInt);
        var walkToPoint = Game.EntitySystem.GetMynosComponent<WalkToPointComponent>(data.SecondInt);
        hotspot.WalkToPoint = walkToPoint;
    }

    private void OnSetHotspotReachable(MynosEvent e)
    {
        var data = (IntBoolData)e.EventData;
        var hotspot = Game.EntitySystem.GetMynosComponent<HotspotComponent>(data.Int);
        hotspot.ReachAbleHotspot = data.Bool;
    }
}
