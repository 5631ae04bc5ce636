/*
 * Holds one scene's stored actions grouped by kind, so a replay restores the entities' recorded
 * state rather than every event. Add sorts action events into dictionaries keyed by entity id, so
 * each group keeps one event per entity. Events that are not MynosActionType, and action types
 * with no case, are dropped. Once an entity has a DestroyEntity action, later keyed actions for it
 * are ignored, but the destroy event itself stays in the activation group. SceneActions yields the
 * stored events group by group in a fixed order, with item attach actions last in arrival order,
 * and the public properties expose or replace each group.
 */
using System.Collections;
using System.Collections.Generic;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;

namespace Zallelia.Mynos.Systems.Scene
{
    public class SceneHistory
    {
        /// <summary>
        /// Ids that received DestroyEntity through Add; every other keyed case skips these ids.
        /// </summary>
        private HashSet<int> destroyedEntities = new HashSet<int>();
        
        /// <summary>
        /// One group per kind of state, each keyed by entity id so it holds a single event per
        /// entity.
        /// </summary>
        private SerializableDictionary<int, MynosEvent> entityActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> positionActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> rotationActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> hotspotActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> lightActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> cameraActions = new SerializableDictionary<int, MynosEvent>();
        private SerializableDictionary<int, MynosEvent> defaultIdleActions = new SerializableDictionary<int, MynosEvent>();

        /// <summary>
        /// Attach and remove actions are kept in arrival order instead of per entity.
        /// </summary>
        private List<MynosEvent> itemAttachActions = new List<MynosEvent>();
        
        public SerializableDictionary<int, MynosEvent> SerializedEntityActions{ get { return entityActions; } set { entityActions = value; } }
        public SerializableDictionary<int ,MynosEvent> SerializedPositionActions{ get { return positionActions; } set { positionActions = value; } }
        public SerializableDictionary<int ,MynosEvent> SerializedRotationActions{ get { return rotationActions; } set { rotationActions = value; } }
        public SerializableDictionary<int ,MynosEvent> SerializedHotspotActions{ get { return hotspotActions; } set { hotspotActions = value; } }
        public SerializableDictionary<int ,MynosEvent> SerializedLightActions{ get { return lightActions; } set { lightActions = value; } }
        public SerializableDictionary<int ,MynosEvent> SerializedCameraActions{ get { return cameraActions; } set { cameraActions = value; } }
        public SerializableDictionary<int ,MynosEvent> DefaultIdleActions{ get { return defaultIdleActions; } set { defaultIdleActions = value; } }
        public List<MynosEvent> ItemAttachActions{ get { return itemAttachActions; } set { itemAttachActions = value; } }

        /// <summary>
        /// Groups come out in a fixed order, activation first and attach actions last; within a
        /// dictionary group, order follows the dictionary's enumeration.
        /// </summary>
        public IEnumerable SceneActions()
        {
            foreach (MynosEvent e in entityActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in positionActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in rotationActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in hotspotActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in lightActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in cameraActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in defaultIdleActions.Dictionary.Values)
            {
                yield return e;
            }
            foreach (MynosEvent e in itemAttachActions)
            {
                yield return e;
            }
        }

        public void Add(MynosEvent e)
        {
            // Events whose type is not a MynosActionType, and action types without a case below,
            // are ignored.
            if (e.EventType is MynosActionType)
            {
                int entityId; // helper variable
                
                switch ((MynosActionType) e.EventType)
                {
                    case MynosActionType.ActivateEntity:
                    case MynosActionType.DeactivateEntity:
                        // For these cases EventData must be the entity id as a boxed int.
                        entityId = (int)e.EventData;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            entityActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;
                    // DestroyEntity is stored even for an id that is already destroyed, and it
                    // takes that entity's place in the activation group.
                    case MynosActionType.DestroyEntity:
                        entityId = (int) e.EventData;
                        destroyedEntities.Add(entityId);
                        entityActions.Dictionary.AddOrUpdate(entityId, e);
                        break;

                    // SetPosition and MoveTowardsEntity share one group, so an entity keeps only
                    // one of the two.
                    case MynosActionType.SetPosition:
                        entityId = ((IEntityData)e.EventData).EntityId;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            positionActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;
                    
                    case MynosActionType.MoveTowardsEntity:
                        // EventData must be IntIntData, and FirstInt is the entity key.
                        entityId = (e.EventData as IntIntData).FirstInt;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            positionActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

                    case MynosActionType.SetRotation:
                        entityId = ((IEntityData)e.EventData).EntityId;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            rotationActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

                    case MynosActionType.SetWalkToPoint:
                        entityId = ((IntIntData) e.EventData).FirstInt;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            hotspotActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

                    case MynosActionType.SetLight:
                        entityId = ((LightData) e.EventData).EntityId;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            lightActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

                    // ChangeCameraProfile and SnapSmartCamera share the camera group, both keyed
                    // by FirstInt of their IntIntData.
                    case MynosActionType.ChangeCameraProfile:
                        IntIntData profile = (e.EventData as IntIntData);
                        if (!destroyedEntities.Contains(profile.FirstInt))
                        {
                            cameraActions.Dictionary.AddOrUpdate(profile.FirstInt, e);
                        }
                        break;
                    
                    case MynosActionType.SnapSmartCamera:
                        entityId = ((IntIntData) e.EventData).FirstInt;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            cameraActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

// *** actions realized as variables ***                        
                    case MynosActionType.SetIdleAnimation:
                        // The key is the VariableValue of the SetIntActionData; ClearIdleAnimation
                        // shares this group keyed by its int data, so a set and a clear for the
                        // same key keep one entry.
                        entityId = (e.EventData as SetIntActionData).VariableValue;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            defaultIdleActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

                    case MynosActionType.ClearIdleAnimation:
                        entityId = (int)e.EventData;
                        if (!destroyedEntities.Contains(entityId))
                        {
                            defaultIdleActions.Dictionary.AddOrUpdate(entityId, e);
                        }
                        break;

// *** attach and detach from entity ***                        
                        
                    case MynosActionType.AttachItemToEntity:
                    case MynosActionType.RemoveAttachedItems:
                        // An event already in the list is removed before being added, so it moves
                        // to the end instead of appearing twice. This list is not checked against
                        // destroyed entities.
                        if (itemAttachActions.Contains(e))
                        {
                            itemAttachActions.Remove(e);
                        }
                        itemAttachActions.Add(e);
                        break;
                }
            }
        }
    }
}
