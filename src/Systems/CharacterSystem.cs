/*
 * Turns mouse clicks into character movement and keeps track of which hotspot or local item the
 * main character is walking to, reacting only to events from the game's event manager. A click on
 * a hotspot or local item stores its id and a few flags, then queues a MoveTo toward its walk-to
 * point. When the main character's DestinationReached arrives, OnDestinationReached uses those
 * flags to choose and queue the matching "reached" event. While the character is rooted in place,
 * the reached event is queued at once and no movement happens. Clicks on the ground are resolved
 * against the terrain layer into a walk (single click) or a teleport (double click). InitSystem
 * must run first, because it registers every listener.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using UnityEngine;

public class CharacterSystem : MynosSystem
{
    #region private members

    private bool debug;
    private bool characterRootedInPlace;
    /// <summary>
    /// Set to true only by OnLocalItemClicked. OnDestinationReached checks it after both "with
    /// item" flags, so OnHotspotClickedWithItem can leave it unchanged.
    /// </summary>
    private bool localItemClicked;
    private bool lastHotspotClickWasSecondary;
    private bool lastHotspotWasClickedWithItem;
    /// <summary>
    /// Overwritten by every HandleSpecialItemsClick call and true only when that call's target
    /// event is HotspotReachedWithLocalItem.
    /// </summary>
    private bool lastHotspotWasClickedWithLocalItem;

    /// <summary>
    /// Id of the hotspot the character is heading to, or -1 when none is pending;
    /// OnDestinationReached fires a reached event only while this or clickedLocalItem is not -1.
    /// </summary>
    private int clickedItem = -1;
    /// <summary>
    /// Id of the clicked local item, or -1. It is reset together with clickedItem on arrival, on
    /// any ground click and after a rooted dispatch.
    /// </summary>
    private int clickedLocalItem = -1;

    /// <summary>
    /// While this is empty, a ground click that hit no object only logs a warning and moves
    /// nothing.
    /// </summary>
    private string terrainLayerName = string.Empty;

    private float debugObjectLifetime = 3.0f;

    #endregion private members

    public CharacterSystem() : base()
    {
    }

    #region public properties

    /// <summary>
    /// OnHotspotReached reads this through Game.GetComponent to skip the automatic rotation while
    /// the character is rooted.
    /// </summary>
    public bool CharacterRootedInPlace { get { return this.characterRootedInPlace; } }

    /// <summary>
    /// Entity id of the main character.
    /// </summary>
    public int MainCharacterId { get; set; }

    /// <summary>
    /// Name of the terrain layer. Is required for moving the character onto terrain objects.
    /// </summary>
    public string TerrainLayerName
    {
        get { return terrainLayerName; }
        set { terrainLayerName = value; }
    }

    /// <summary>
    /// True when drawing debug rays is enabled. Will also display debug rays while the game is running.
    /// </summary>
    public bool Debug { get { return this.debug; } set { this.debug = value; } }

    /// <summary>
    /// Time in seconds for how long a debug ray should be shown.
    /// </summary>
    public float DebugObjectLifetime { get { return this.debugObjectLifetime; } set { this.debugObjectLifetime = value; } }

    #endregion public properties

    #region public methods

    /// <summary>
    /// MainCharacterChanged and SetMainCharacter share one handler. All four hotspot "reached"
    /// variants go to OnHotspotReached, including the ones this class queues itself.
    /// </summary>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(MynosEventType.MainCharacterChanged, OnMainCharacterSwitched);
        Game.EventManager.RegisterListener(MynosActionType.SetMainCharacter, OnMainCharacterSwitched);
        Game.EventManager.RegisterListener(MynosEventType.HotspotClicked, OnHotspotClicked);
        Game.EventManager.RegisterListener(MynosEventType.HotspotClickedSecondary, OnHotSpotClickedSecondary);
        Game.EventManager.RegisterListener(MynosEventType.HotspotClickedWithItem, OnHotspotClickedWithItem);
        Game.EventManager.RegisterListener(MynosEventType.HotspotClickedWithLocalItem, OnHotspotClickedWithLocalItem);
        Game.EventManager.RegisterListener(MynosEventType.HotspotReached, OnHotspotReached);
        Game.EventManager.RegisterListener(MynosEventType.HotspotReachedSecondary, OnHotspotReached);
        Game.EventManager.RegisterListener(MynosEventType.HotspotReachedWithItem, OnHotspotReached);
        Game.EventManager.RegisterListener(MynosEventType.HotspotReachedWithLocalItem, OnHotspotReached);

        Game.EventManager.RegisterListener(MynosEventType.LeftMouseClick, OnLeftMouseClick);
        Game.EventManager.RegisterListener(MynosEventType.DoubleLeftMouseClick, OnDoubleLeftMouseClick);
        Game.EventManager.RegisterListener(MynosEventType.LocalItemClicked, OnLocalItemClicked);

        Game.EventManager.RegisterListener(MynosEventType.DestinationReached, OnDestinationReached);

        Game.EventManager.RegisterListener(MynosActionType.RootCharacterInPlace, OnRootCharacterInPlace);
        Game.EventManager.RegisterListener(MynosActionType.UnrootCharacter, OnUnrootCharacter);
        Game.EventManager.RegisterListener(MynosEventType.SavegameLoaded, OnSavegameLoaded);
    }

    /// <summary>
    /// Clears only the pending hotspot id, not the flags or the local item. A later arrival can
    /// still fire a reached event if clickedLocalItem is set.
    /// </summary>
    public void ResetClickedHotspot()
    {
        this.clickedItem = -1;
    }

    public void ResetClickedLocalitem()
    {
        this.clickedLocalItem = -1;
    }

    #endregion public methods

    #region eventlisteners

    /// <summary>
    /// Each click handler sets the flags before HandleSpecialItemsClick, because
    /// OnDestinationReached reads them later to pick the event type.
    /// </summary>
    private void OnHotspotClicked(MynosEvent e)
    {
        this.lastHotspotClickWasSecondary = false;
        lastHotspotWasClickedWithItem = false;
        localItemClicked = false;
        HandleSpecialItemsClick(e, MynosEventType.HotspotReached);
    }

    private void OnLocalItemClicked(MynosEvent e)
    {
        this.lastHotspotClickWasSecondary = false;
        lastHotspotWasClickedWithItem = false;
        localItemClicked = true;
        HandleSpecialItemsClick(e, MynosEventType.LocalItemReached);
    }

    private void OnHotSpotClickedSecondary(MynosEvent e)
    {
        this.lastHotspotClickWasSecondary = true;
        this.lastHotspotWasClickedWithItem = false;
        localItemClicked = false;
        HandleSpecialItemsClick(e, MynosEventType.HotspotReachedSecondary);
    }

    /// <summary>
    /// localItemClicked is left as it was, which has no effect because
    /// lastHotspotWasClickedWithItem is tested before it on arrival.
    /// </summary>
    private void OnHotspotClickedWithItem(MynosEvent e)
    {
        this.lastHotspotClickWasSecondary = false;
        this.lastHotspotWasClickedWithItem = true;
        HandleSpecialItemsClick(e, MynosEventType.HotspotReachedWithItem);
    }

    private void OnHotspotClickedWithLocalItem(MynosEvent e)
    {
        this.lastHotspotClickWasSecondary = false;
        this.lastHotspotWasClickedWithItem = false;
        localItemClicked = false;
        // the event names the local item in use; the hotspot is the one under the mouse
        int hotspotId = Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringHotspot.ToString());
        // The rebuilt event keeps the original type but carries the hotspot id as its data, so the
        // character walks to the hotspot and clickedItem holds the hotspot id.
        HandleSpecialItemsClick(new MynosEvent(e.EventType, hotspotId), MynosEventType.HotspotReachedWithLocalItem);
    }

    /// <summary>
    /// Expects IntIntData where FirstInt is the character and SecondInt is the hotspot entity. It
    /// queues the idle animation when Game.HotspotReached is set. Unless the character is rooted, a
    /// hotspot with AutomaticRotateOnHotspotReached turns the character to match its walk-to point.
    /// A missing walk-to point, or one with Id -1, only logs a warning.
    /// </summary>
    private void OnHotspotReached(MynosEvent e)
    {
        var data = (IntIntData)e.EventData;
        if (Game.HotspotReached)
        {
            Game.EventManager.QueueEvent(MynosActionType.PlayAnimationIdle, null);
        }

        GameObject hotspot = Game.EntitySystem.GetEntity(data.SecondInt);

        if (!Game.GetComponent<CharacterSystem>().CharacterRootedInPlace && hotspot.GetComponent<HotspotComponent>().AutomaticRotateOnHotspotReached)
        {
            if (hotspot.GetComponent<HotspotComponent>().WalkToPoint == null || hotspot.GetComponent<HotspotComponent>().WalkToPoint.Id == -1)
            {
                UnityEngine.Debug.LogWarning("Hotspot has no WalkToPoint attached: " + data.SecondInt);
                return;
            }

            IntIntVector3FData rotatedEvent = new IntIntVector3FData();
            rotatedEvent.FirstInt = data.FirstInt;
            int walkToPointEntityId = hotspot.GetComponent<HotspotComponent>().WalkToPoint.EntityId;
            rotatedEvent.SecondInt = walkToPointEntityId;

            rotatedEvent.Vector3F = new Vector3F(0, 0, 0);
            // Fired immediately rather than queued, so the rotation happens while this reached
            // event is still being handled.
            Game.EventManager.FireImmediately(MynosActionType.RotateTheSameAsId, rotatedEvent, "CharacterSystem.OnHotspotReached");
        }
    }

    /// <summary>
    /// e.EventData must be a boxed int id, stored in clickedLocalItem for LocalItemReached and in
    /// clickedItem otherwise. When rooted, toSend is queued straight away and the stored id is
    /// cleared. Example: main character 3, hotspot 12 gives HotspotReached (3, 12), and clickedItem
    /// goes back to -1. Otherwise it queues a MoveTo to the walk-to point.
    /// </summary>
    private void HandleSpecialItemsClick(MynosEvent e, MynosEventType toSend)
    {
        int id = (int)e.EventData;
        lastHotspotWasClickedWithLocalItem = toSend.Equals(MynosEventType.HotspotReachedWithLocalItem);
        if (toSend.Equals(MynosEventType.LocalItemReached))
        {
            clickedLocalItem = id;
        }
        else
        {
            clickedItem = id;
        }

        if (characterRootedInPlace)
        {
            IntIntData rootedData = null;
            if (!toSend.Equals(MynosEventType.LocalItemReached))
            {
                rootedData = new IntIntData(MainCharacterId, clickedItem);
            }
            else
            {
                rootedData = new IntIntData(MainCharacterId, clickedLocalItem);
            }

            Game.EventManager.QueueEvent(toSend, rootedData, "CharacterSystem.HandleSpecialItemsClick");
            if (toSend.Equals(MynosEventType.LocalItemReached))
            {
                clickedLocalItem = -1;
            }
            else
            {
                clickedItem = -1;
            }
        }
        else
        {
            // Only the entity id is set here; Vector3F is filled in only when there is a walk-to
            // point to move to.
            IntVector3FData data = new IntVector3FData(MainCharacterId);
            HotspotComponent hotspot = Game.EntitySystem.GetMynosComponent<HotspotComponent>(id);
            if (hotspot != null)
            {
                if (hotspot.HasWalkToPoint())
                {
                    data.Vector3F = hotspot.WalkToPoint.transform.position.ToMynosVector();
                    Game.EventManager.QueueEvent(MynosActionType.MoveTo, data, "CharacterSystem.HandleSpecialItemsClick");
                }
                else
                {
                    // A hotspot without a walk-to point gets an immediate DestinationReached, so
                    // OnDestinationReached still fires the reached event without any walking.
                    Game.EventManager.QueueEvent(MynosEventType.DestinationReached, data, "CharacterSystem.HandleSpecialItemsClick");
                }
            }
            else
            {
                // When the id is neither a hotspot nor a local item with a walk-to point, nothing
                // is queued and the id stays stored until the next click or arrival.
                LocalItemComponent itemHotspot = Game.EntitySystem.GetMynosComponent<LocalItemComponent>(id);
                if (itemHotspot != null && itemHotspot.HasWalkToPoint())
                {
                    data.Vector3F = itemHotspot.WalkToPoint.transform.position.ToMynosVector();
                    Game.EventManager.QueueEvent(MynosActionType.MoveTo, data, "CharacterSystem.HandleSpecialItemsClick");
                }
            }
        }
    }

    /// <summary>
    /// Acts only for the main character. The branch order sets the priority: item, local item on a
    /// hotspot, local item click, secondary, then plain. Example: clickedItem 12 after a secondary
    /// click with UseTwoClickCursor queues HotspotReachedSecondary (3, 12). Without the two-click
    /// cursor, the same click falls through to HotspotReached. The local-item-on-hotspot case sends
    /// specialData because clickedItem holds the hotspot id.
    /// </summary>
    private void OnDestinationReached(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;

        IntIntData specialData = new IntIntData(data.EntityId, this.clickedItem);
        IntIntData localItemData = new IntIntData(data.EntityId, this.clickedLocalItem);
        if (data.EntityId == MainCharacterId)
        {
            if (this.clickedItem != -1 || this.clickedLocalItem != -1)
            {
                if (this.lastHotspotWasClickedWithItem)
                {
                    Game.EventManager.QueueEvent(MynosEventType.HotspotReachedWithItem, specialData, "CharacterSystem.OnDestinationReached");
                }
                else if (this.lastHotspotWasClickedWithLocalItem)
                {
                    Game.EventManager.QueueEvent(MynosEventType.HotspotReachedWithLocalItem, specialData, "CharacterSystem.OnDestinationReached");
                }
                else if (localItemClicked)
                {
                    // The variable is set before queueing so listeners of LocalItemReached can
                    // read which item was reached.
                    Game.GetComponent<VariableSystem>().SetIntValue(ReservedVariable.LocalItemReached.ToString(), this.clickedLocalItem);
                    Game.EventManager.QueueEvent(MynosEventType.LocalItemReached, localItemData);
                }
                else if (Game.UseTwoClickCursor && this.lastHotspotClickWasSecondary)
                {
                    Game.EventManager.QueueEvent(MynosEventType.HotspotReachedSecondary, specialData, "CharacterSystem.OnDestinationReached");
                }
                else
                {
                    Game.EventManager.QueueEvent(MynosEventType.HotspotReached, specialData, "CharacterSystem.OnDestinationReached");
                }
                //reset the current hotspot at entity
                this.clickedItem = -1;
                // Both ids are cleared so a later arrival from a ground click does not fire the
                // reached event again.
                this.clickedLocalItem = -1;

                Game.EventManager.QueueEvent(MynosActionType.RestartAnimationStateNodeSetup, null, "CharacterSystem.OnDestinationReached");
            }
            else
            {
                //Check if the character events haven't been canceled
                int currentEntity = Game.GetComponent<VariableSystem>().GetIntValue(ReservedVariable.CurrentEntity.ToString());
                // -1 means no entity target is pending. Both variables are reset to -1 before
                // DestinationForEntityReached is queued, so it fires once per target.
                if (currentEntity != -1)
                {
                    int currentItem = Game.GetComponent<VariableSystem>().GetIntValue(ReservedVariable.CurrentItem.ToString());
                    var currentData = new IntIntData(currentEntity, currentItem);
                    Game.GetComponent<VariableSystem>().SetIntValue(ReservedVariable.CurrentEntity.ToString(), -1);
                    Game.GetComponent<VariableSystem>().SetIntValue(ReservedVariable.CurrentItem.ToString(), -1);
                    Game.EventManager.QueueEvent(MynosEventType.DestinationForEntityReached, currentData);
                }
            }
        }
    }

    private void OnLeftMouseClick(MynosEvent e)
    {
        ProcessMovementEvent(e, false);
    }

    private void OnDoubleLeftMouseClick(MynosEvent e)
    {
        ProcessMovementEvent(e, true);
    }

    /// <summary>
    /// Pending ids are cleared before the rooted check, so a ground click cancels a pending hotspot
    /// even when the character cannot move.
    /// </summary>
    private void ProcessMovementEvent(MynosEvent e, bool moveCharacterInstant)
    {
        this.clickedItem = -1;
        this.clickedLocalItem = -1;
        if (this.characterRootedInPlace)
        {
            return;
        }

        MouseClickData data = (MouseClickData)e.EventData;

        Camera uCamera = UnityEngine.Camera.main;
        GameObject character = Game.EntitySystem.GetEntity(this.MainCharacterId);

        Vector3 screenPoint = uCamera.WorldToScreenPoint(character.transform.position);
        Vector2 pixelPosition = new Vector2(screenPoint.x, screenPoint.y);

        // For a click that hit no object, the code samples screen points from the click toward the
        // character's screen position and takes the first terrain hit that has no HotspotComponent
        // on it or its parents. Example: character at (400,300) and click at (100,300) give dirX
        // 300 and innerSteps 300. Step 1 samples x 101 and step 299 samples x 399; the click and
        // character points themselves are not sampled.
        if (data.ClickedObject == null)
        {
            if (TerrainLayerName == string.Empty)
            {
                Game.LogSystem.Warn("There is no terrain layer name specified.");
                return;
            }

            Vector2 screenPosition = new Vector2(data.ScreenPosition.X, data.ScreenPosition.Y);
            int dirX = (int)pixelPosition.x - (int)screenPosition.x;
            int dirY = (int)pixelPosition.y - (int)screenPosition.y;
            int innerSteps = (int)Vector2.Distance(pixelPosition, screenPosition);

            // If the two points are less than 2 pixels apart, the loop does not run and no target
            // is found.
            for (int step = 1; step < innerSteps; ++step)
            {
                int x = (int)screenPosition.x + (step * dirX / innerSteps);
                int y = (int)screenPosition.y + (step * dirY / innerSteps);
                Ray ray = uCamera.ScreenPointToRay(new Vector3(x, y, 0));

                if (Debug)
                {
                    // The ray is drawn to the camera's far distance and kept for 3 seconds.
                    UnityEngine.Debug.DrawRay(ray.origin, ray.direction * uCamera.far, Color.red, 3);
                }

                RaycastHit clickHit;
                if (Physics.Raycast(ray, out clickHit, uCamera.far, 1 << LayerMask.NameToLayer(TerrainLayerName)))
                {
                    //Check if it is a hotspot
                    HotspotComponent hotspot = clickHit.collider.gameObject.GetComponentAtParents<HotspotComponent>();
                    if (hotspot == null)
                    {
                        data.WorldPosition = clickHit.point.ToMynosVector();
                        data.ClickedObject = clickHit.collider.gameObject;
                        break;
                    }
                }
            }
        }

        // If nothing was found, ClickedObject stays null and the character does not move. A double
        // click teleports with SetPosition, and a single click walks with MoveTo.
        if (data.ClickedObject != null)
        {
            var movement = new IntVector3FData(MainCharacterId, data.WorldPosition);
            if (moveCharacterInstant)
            {
                Game.EventManager.QueueEvent(MynosActionType.SetPosition, movement, "CharacterSystem.ProcessMovementEvent");
            }
            else
            {
                Game.EventManager.QueueEvent(MynosActionType.MoveTo, movement, "CharacterSystem.ProcessMovementEvent");
            }
        }
    }

    /// <summary>
    /// EventData must be a boxed int character id.
    /// </summary>
    private void OnMainCharacterSwitched(MynosEvent e)
    {
        var newCharacterId = (int)e.EventData;
        if (newCharacterId != MainCharacterId)
        {
            MainCharacterId = newCharacterId;
        }
    }

    private void OnRootCharacterInPlace(MynosEvent e)
    {
        this.characterRootedInPlace = true;

        // The variable mirrors the field because OnSavegameLoaded restores the rooted state from
        // it.
        Game.VariableSystem.SetBoolValue(ReservedVariable.CharacterRooted.ToString(), true);
    }

    private void OnUnrootCharacter(MynosEvent e)
    {
        this.characterRootedInPlace = false;

        Game.VariableSystem.SetBoolValue(ReservedVariable.CharacterRooted.ToString(), false);
    }

    private void OnSavegameLoaded(MynosEvent e)
    {
        this.characterRootedInPlace = Game.VariableSystem.GetBoolValue(ReservedVariable.CharacterRooted.ToString());
    }
    #endregion eventlisteners
}
