/*
 * Turns action-area notifications into queued game events: entering sends the area id and entity
 * id as an IntIntData payload, and leaving sends a bare event with no data.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class ActionAreaSystem : MynosSystem {

    //Constructors
    public ActionAreaSystem()
        : base() {
    }

    //Methods
    public void ActionAreaEntered( int actionAreaId, int entityId ) {
        IntIntData data = new IntIntData( actionAreaId, entityId );
        Game.EventManager.QueueEvent( MynosEventType.ActionAreaEntered, data );
    }


    public void ActionAreaLeaved() {
        Game.EventManager.QueueEvent( MynosEventType.ActionAreaLeaved );
    }



}
