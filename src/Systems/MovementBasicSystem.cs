/*
 * Moves and turns game entities over time in response to actions on the event manager. A move
 * request records the start position, picks a speed and stores the destination in movingEntities,
 * then queues a RotateTo toward the destination; that RotateTo fills rotatingEntities. Each
 * UpdateSystem tick steps entities that have no rotation entry toward their destination, then
 * steps every pending rotation, and removes finished entries after both loops. While an entity has
 * a rotation entry, its travel is held. Arrival queues idle, DestinationReached and HasStopped
 * events, while stop, set-position, skip and scene-end events drop the tracked state.
 */
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using UnityEngine;

/// <summary>
/// This system controls automatic movement of entities using the IMovementSystem interface.
/// It allows automatic movement and rotation of entities over time and creates barebone events as animations.
/// </summary>
public class MovementBasicSystem : MynosSystem, IMovementSystem
{
    /// <summary>
    /// Read-only views of the speed settings for subclasses; the values change through the
    /// SetCharacter* and EnableRunningMovement handlers.
    /// </summary>
    protected float WalkSpeed
    {
        get { return walkSpeed; }
    }

    protected float RunSpeed
    {
        get { return runSpeed; }
    }

    protected float MinimumDistanceToRun
    {
        get { return minimumDistanceToRun; }
    }

    protected bool RunningEnabled
    {
        get { return runningEnabled; }
    }

	public MovementBasicSystem()
    {
    }

	/// <summary>
	/// Per-entity turn state, in degrees of yaw. Difference is the signed shortest turn.
	/// RemainingAngle starts at its absolute value and is counted down by each step's size until
	/// the turn snaps to FinalRotation.
	/// </summary>
	private class RotatingEntityData
    {
        public float CurrentRotation { get; set; }

        public float FinalRotation { get; set; }

        public float Difference { get; set; }

        public float Speed { get; set; }

        public float RemainingAngle { get; set; }
    }

	/// <summary>
	/// Ids of entities given a move since the last scene end, without duplicates, in the order of
	/// their first move.
	/// </summary>
	private List<int> movedEntities = new List<int>();

	/// <summary>
	/// Entity id mapped to (id, speed, destination); an entity counts as moving exactly while it
	/// has an entry here.
	/// </summary>
	private Dictionary<int, IntFloatVector3FData> movingEntities = new Dictionary<int, IntFloatVector3FData>();
	/// <summary>
	/// Start position of each move. While an entry exists, OnRotateToFinished leaves the walk or
	/// run animation alone instead of switching to idle.
	/// </summary>
	private Dictionary<int, Vector3F> movingEntitiesStartPositions = new Dictionary<int, Vector3F>();

	private Dictionary<int, RotatingEntityData> rotatingEntities = new Dictionary<int, RotatingEntityData>();

	/// <summary>
	/// Speeds are distance per unit of dt, because each tick moves by normalized direction * dt *
	/// speed.
	/// </summary>
	private float walkSpeed = 5f;
	private float runSpeed = 10f;
	/// <summary>
	/// Straight-line distance at or above which an automatic-speed move uses runSpeed instead of
	/// walkSpeed.
	/// </summary>
	private float minimumDistanceToRun = 100f;

	/// <summary>
	/// <para>Running can be disabled, for example if the next scene in a cutscene doesn't support
	///running.</para>
	/// </summary>
	private bool runningEnabled = true;

	/// <summary>
	/// Fallback turn speed for requests with speed &lt;= 0. A step is Difference * dt * speed, so a
	/// turn lasts about 1 / speed time units whatever its angle: 3 gives roughly 0.33.
	/// </summary>
	private float rotateSpeed = 3.0f;

	/// <summary>
	/// Returns the live list rather than a copy, so callers see later additions and the clear on
	/// scene end.
	/// </summary>
	public List<int> MovedEntities()
    {
        return movedEntities;
    }

	public float RotateSpeed
    {
        get { return rotateSpeed; }
        set { rotateSpeed = value; }
    }

    /// <summary>
    /// Hooks every handler to its action or event type; until this runs, no move or rotate request
    /// reaches the system.
    /// </summary>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        Game.EventManager.RegisterListener(MynosActionType.MoveTo, OnMoveTo);
        Game.EventManager.RegisterListener(MynosActionType.MoveToWithoutNav, OnMoveToWithoutNav);
        Game.EventManager.RegisterListener(MynosActionType.MoveTowardsEntity, OnMoveTowardsEntity);
        Game.EventManager.RegisterListener(MynosActionType.MoveTowardsEntityWithoutNav, OnMoveTowardsEntityWithoutNav);
        Game.EventManager.RegisterListener(MynosActionType.RotateTo, OnRotateTo);
        Game.EventManager.RegisterListener(MynosActionType.RotateToId, OnRotateToId);
        Game.EventManager.RegisterListener(MynosActionType.RotateTheSameAsId, OnRotateTheSameAsId);
        Game.EventManager.RegisterListener(MynosEventType.RotateToFinished, OnRotateToFinished);
        Game.EventManager.RegisterListener(MynosActionType.SetPosition, OnSetPosition);
        Game.EventManager.RegisterListener(MynosActionType.SetPositionByEntity, OnSetPositionByEntity);
        Game.EventManager.RegisterListener(MynosActionType.StopEntityMovement, OnStopEntityMovement);
        Game.EventManager.RegisterListener(MynosEventType.SceneEnded, OnSceneEnded);
        Game.EventManager.RegisterListener(MynosActionType.SkipCutscene, OnSkipCutscene);
        Game.EventManager.RegisterListener(MynosActionType.RootCharacterInPlace, OnRootCharacterInPlace);
        Game.EventManager.RegisterListener(MynosActionType.SetCharacterWalkSpeed, OnSetCharacterWalkSpeed);
        Game.EventManager.RegisterListener(MynosActionType.SetCharacterRunSpeed, OnSetCharacterRunSpeed);
        Game.EventManager.RegisterListener(MynosActionType.SetCharacterRunDistance, OnSetCharacterRunDistance);
        Game.EventManager.RegisterListener(MynosActionType.EnableRunningMovement, OnEnableRunningMovement);
    }

    /// <summary>
    /// Leaving before any state change while paused freezes both movement and turns mid-way.
    /// </summary>
    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        if (Game.Pause)
        {
            return;
        }
        List<int> stoppedEntities;
        {
            // Finished ids are gathered here and stopped after the loops, because removing entries
            // from movingEntities while enumerating its Values would throw.
            stoppedEntities = new List<int>();
            foreach (IntFloatVector3FData movingData in movingEntities.Values)
            {
                var entityId = movingData.Int;
                var speed = movingData.Float;
                var destination = movingData.Vector3F;

                //////lock rotating entity
                bool rotating = rotatingEntities.ContainsKey(entityId);
                // An entity with a pending turn keeps its position this tick, so it faces the
                // destination before moving on.
                if (!rotating)
                {
                    GameObject currentMovingEntity = Game.EntitySystem.GetEntity(entityId);
                    // The entity no longer exists, so its move is dropped at the end of the tick
                    // through StopMovingEntity.
                    if (currentMovingEntity == null)
                    {
                        stoppedEntities.Add(entityId);
                        continue;
                    }
                    Transform currentMovingEntityT = currentMovingEntity.transform;

                    // pos is the remaining offset to the destination, not a position.
                    UnityEngine.Vector3 pos = destination.ToUnityVector() - currentMovingEntityT.position;
                    // Step length is speed * dt. With speed 5 and dt 0.02 the step is 0.1, and
                    // with 0.06 left it is clamped to pos below.
                    UnityEngine.Vector3 delta = pos.normalized * dt * speed;
                    // ^ note: this prevents walking backwards when we have overshot
                    if (delta.magnitude > pos.magnitude)
                    {
                        delta = pos;
                    }
                    UnityEngine.Vector3 newPos = currentMovingEntityT.position + delta;
                    // The step equals the remaining offset when it was clamped, or when the entity
                    // is already on the destination. A zero offset normalizes to zero, which also
                    // matches. The position is still set below, so the entity lands on the
                    // destination in the same tick that the arrival events are queued.
                    if (delta == pos)
                    {
                        stoppedEntities.Add(entityId);
                        Game.EventManager.QueueEvent(MynosActionType.PlayAnimationIdle, entityId, "MovementBasicSystem.UpdateSystem");
                        Game.EventManager.QueueEvent(MynosEventType.DestinationReached, new IntVector3FData(entityId, destination), "MovementBasicSystem.UpdateSystem");
                        Game.EventManager.QueueEvent(MynosEventType.HasStopped, entityId, "MovementBasicSystem.UpdateSystem");
                    }

                    currentMovingEntityT.position = newPos;
                }
            }
            // Finished turns are removed after the loop, for the same enumeration reason as
            // stoppedEntities.
            List<int> rotationToRemove = new List<int>();
            foreach (var item in rotatingEntities)
            {
                var rotatingData = item.Value;
                var id = item.Key;
                GameObject rotatingEntity = Game.EntitySystem.GetEntity(id);
                if (rotatingEntity == null)
                {
                    rotationToRemove.Add(id);
                    continue;
                }
                Transform currentRotatingEntityT = rotatingEntity.transform;
                // The whole current euler rotation is copied so that X and Z are kept and only Y
                // is changed.
                Vector3F rot = new Vector3F(currentRotatingEntityT.rotation.eulerAngles.x, currentRotatingEntityT.rotation.eulerAngles.y, currentRotatingEntityT.rotation.eulerAngles.z);
                float speed = rotatingData.Speed;

                // A target equal to the current yaw finishes at once in the else branch and still
                // reports RotateToFinished.
                if (rotatingData.FinalRotation != rotatingData.CurrentRotation)
                {
                    // Signed step. With Difference 90, dt 0.02 and speed 3 it is 5.4 degrees,
                    // leaving 84.6; after about 17 ticks RemainingAngle reaches zero.
                    float delta = rotatingData.Difference * dt * speed;
                    rot.Y += delta;
                    rotatingData.RemainingAngle -= Mathf.Abs(delta);
                    // Snapping to FinalRotation avoids overshooting by the last partial step.
                    if (rotatingData.RemainingAngle <= 0)
                    {
                        rot.Y = rotatingData.FinalRotation;
                        rotatingEntity.transform.rotation = Quaternion.Euler(rot.ToUnityVector());
                        rotationToRemove.Add(id);
                        Game.EventManager.QueueEvent(MynosEventType.RotateToFinished, id, "MovementBasicSystem.UpdateSystem");
                    }
                    // Y may leave 0-360 here; Quaternion.Euler accepts it, and the next read of
                    // eulerAngles comes back normalized.
                    rotatingData.CurrentRotation = rot.Y;
                }
                else
                {
                    rotationToRemove.Add(id);
                    Game.EventManager.QueueEvent(MynosEventType.RotateToFinished, id, "MovementBasicSystem.UpdateSystem");
                }
                // Applied every tick; on the finishing branch this repeats the snapped value set
                // just above.
                rotatingEntity.transform.rotation = Quaternion.Euler(rot.ToUnityVector());

            }
            // Rotation entries are removed before movement is stopped, so the next tick can move
            // entities that finished turning.
            foreach (var entity in rotationToRemove)
            {
                rotatingEntities.Remove(entity);
            }
            foreach (int id in stoppedEntities)
            {
                StopMovingEntity(id);
            }
        }
    }

    /// <summary>
    /// True from MoveEntity until StopMovingEntity or a scene end removes the entry.
    /// </summary>
    public virtual bool IsMoving(int entityId)
    {
        return movingEntities.ContainsKey(entityId);
    }

    /// <summary>
    /// Passes speed 0 so that MoveEntity chooses walk or run by distance.
    /// </summary>
    protected virtual void OnMoveTo(MynosEvent e)
    {
        IntVector3FData d = (IntVector3FData)e.EventData;
        var id = d.Int;
        Vector3F destination = d.Vector3F;
        UnityEngine.GameObject currentMovingEntity = Game.EntitySystem.GetEntity(id);
        if (currentMovingEntity != null)
        {
            MoveEntity(id, 0, destination);
        }
    }

    /// <summary>
    /// Uses the caller's speed; a value &lt;= 0 still falls back to the automatic walk or run
    /// choice in MoveEntity.
    /// </summary>
    private void OnMoveToWithoutNav(MynosEvent e)
    {
        IntFloatVector3FData d = (IntFloatVector3FData)e.EventData;
        var id = d.Int;
        float speed = d.Float;
        Vector3F destination = d.Vector3F;
        MoveEntity(id, speed, destination);
    }

    /// <summary>
    /// The destination is a snapshot of the target's position when the event is handled; later
    /// motion of the target is not followed. A missing target is ignored.
    /// </summary>
    protected virtual void OnMoveTowardsEntity(MynosEvent e)
    {
        IntIntData d = (IntIntData)e.EventData;
        int entityId = d.FirstInt;
        UnityEngine.GameObject entityToMoveTowards = Game.EntitySystem.GetEntity(d.SecondInt);
        if (entityToMoveTowards != null)
        {
            Vector3F destination = new Vector3F(entityToMoveTowards.transform.position.x, entityToMoveTowards.transform.position.y,
                                                        entityToMoveTowards.transform.position.z);
            MoveEntity(entityId, 0, destination);
        }
    }

    private void OnMoveTowardsEntityWithoutNav(MynosEvent e)
    {
        IntIntFloatData d = (IntIntFloatData)e.EventData;
        int entityId = d.FirstInt;
        UnityEngine.GameObject entityToMoveTowards = Game.EntitySystem.GetEntity(d.SecondInt);
        float speed = d.FloatValue;
        if (entityToMoveTowards != null)
        {
            Vector3F destination = new Vector3F(entityToMoveTowards.transform.position.x, entityToMoveTowards.transform.position.y,
                                                        entityToMoveTowards.transform.position.z);
            MoveEntity(entityId, speed, destination);
        }
    }

    /// <summary>
    /// The payload packs turn speed in X and target yaw in Y, the same layout MoveEntity queues.
    /// </summary>
    private void OnRotateTo(MynosEvent e)
    {
        IntVector3FData idRotSpeedData = (IntVector3FData)e.EventData;
        var id = idRotSpeedData.Int;
        var rotation = idRotSpeedData.Vector3F.Y;
        var speed = idRotSpeedData.Vector3F.X;
        RotateTo(id, rotation, speed);
    }

    private void OnRotateToId(MynosEvent e)
    {
        IntIntVector3FData idVectorData = (IntIntVector3FData)e.EventData;
        var id = idVectorData.FirstInt;
        // Target yaw is the Y of the vector PositionSystem.Looking returns for the two ids; speed
        // still comes from X.
        var rotation = PositionSystem.Looking(Game, idVectorData.FirstInt, idVectorData.SecondInt).Y;
        var speed = idVectorData.Vector3F.X;
        RotateTo(id, rotation, speed);
    }

    private void OnRotateTheSameAsId(MynosEvent e)
    {
        IntIntVector3FData idVectorData = (IntIntVector3FData)e.EventData;
        var id = idVectorData.FirstInt;
        // Copies the second entity's current world yaw as the target.
        var rotation = Game.EntitySystem.GetEntity(idVectorData.SecondInt).transform.rotation.eulerAngles.y;
        var speed = idVectorData.Vector3F.X;
        RotateTo(id, rotation, speed);
    }

    /// <summary>
    /// While the entity has a recorded start position it is mid-move, so its walk or run animation
    /// stays. Otherwise idle plays unless some animation outside idle, run and walk is playing, and
    /// any exception from the check also ends in idle.
    /// </summary>
    private void OnRotateToFinished(MynosEvent e)
    {
        int entityId = (int)e.EventData;
        if (!movingEntitiesStartPositions.ContainsKey(entityId))
        {
            try
            {
                string[] animationNames = { "idle", "run", "walk", "walk", "walk" };
                if (!CheckIfAnimationIsOtherThan(entityId, animationNames))
                {
                    Game.EventManager.FireImmediately(MynosActionType.PlayAnimationIdle,
                                                                    entityId, "MovementBasicSystem.OnRotateToFinished");
                }
            }
            catch
            {
                Game.EventManager.FireImmediately(MynosActionType.PlayAnimationIdle,
                                                                entityId, "MovementBasicSystem.OnRotateToFinished");
            }
        }
    }

    /// <summary>
    /// Drops the entity's tracked move so UpdateSystem does not pull it back toward the old
    /// destination; this handler does not move the entity itself.
    /// </summary>
    protected virtual void OnSetPosition(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        var id = data.Int;
        StopMovingEntity(id);
    }

    protected virtual void OnSetPositionByEntity(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        var id = data.FirstInt;
        StopMovingEntity(id);
    }

    protected virtual void OnStopEntityMovement(MynosEvent e)
    {
        var id = (int)e.EventData;
        StopMovingEntity(id);
    }

    /// <summary>
    /// Forgets all moves without idle events; entries in rotatingEntities are left in place.
    /// </summary>
    protected virtual void OnSceneEnded(MynosEvent e)
    {
        movedEntities.Clear();
        movingEntities.Clear();
        movingEntitiesStartPositions.Clear();
    }

    /// <summary>
    /// The new speed applies to later automatic-speed moves; entities already moving keep their
    /// stored speed.
    /// </summary>
    private void OnSetCharacterWalkSpeed(MynosEvent e)
    {
        var speed = (float)e.EventData;
        walkSpeed = speed;
        Game.EventManager.QueueEvent(MynosEventType.CharacterMovementSpeedChanged, walkSpeed, "MovementBasicSystem.OnSetCharacterWalkSpeed");
    }

    /// <summary>
    /// Queues the same event type as the walk-speed handler, carrying the new run speed.
    /// </summary>
    private void OnSetCharacterRunSpeed(MynosEvent e)
    {
        var speed = (float)e.EventData;
        runSpeed = speed;
        Game.EventManager.QueueEvent(MynosEventType.CharacterMovementSpeedChanged, runSpeed, "MovementBasicSystem.OnSetCharacterRunSpeed");
    }

    /// <summary>
    /// <para>Sets the minimum distance a character has to walk to run.</para>
    /// <para>If set to negative values, they will be made positive.</para>
    /// </summary>
    /// <param name="e"></param>
    private void OnSetCharacterRunDistance(MynosEvent e)
    {
        // Example: -50 is stored as 50. No event is raised for this change.
        var distance = (float)e.EventData;
        if (distance < 0)
        {
            distance = distance * -1;
        }
        minimumDistanceToRun = distance;
    }

	/// <summary>
	/// <para>Enables or disables running for the next cutscene.</para>
	/// </summary>
	private void OnEnableRunningMovement(MynosEvent e)
    {
        // Read by MoveEntity on later automatic-speed moves; moves already under way keep their
        // speed.
        var isRunningEnabled = (bool)e.EventData;
        runningEnabled = isRunningEnabled;
    }

    /// <summary>
    /// Takes one key per pass because the dictionary can't change while it is being enumerated.
    /// Entities stop where they are, with idle, and are not moved to their destinations.
    /// </summary>
    protected virtual void OnSkipCutscene(MynosEvent e)
    {
        while (movingEntities.Count > 0)
        {
            int id = 0;
            foreach (var entityId in movingEntities.Keys)
            {
                id = entityId;
                break;
            }
            StopMovingEntity(id);
            movingEntities.Remove(id);
        }
    }

    private void OnRootCharacterInPlace(MynosEvent e)
    {
        // The main character's id is read from the variable system under its reserved name, and
        // that entity's move is stopped.
        StopMovingEntity((Game.VariableSystem.GetIntValue(ReservedVariable.MainCharacter.ToString())));
    }

    /// <summary>
    /// Acts only for an entity being moved. It fires SetPosition with the payload's destination,
    /// then the arrival events, synchronously and in that order.
    /// </summary>
    protected virtual void OnSkipMoveTo(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        var id = data.Int;
        if (movingEntities.ContainsKey(id))
        {
            Game.EventManager.FireImmediately(MynosActionType.SetPosition, data, "MovementBasicSystem.OnSkipMoveTo");
            Game.EventManager.FireImmediately(MynosEventType.DestinationReached, data, "MovementBasicSystem.OnSkipMoveTo");
            Game.EventManager.FireImmediately(MynosEventType.HasStopped, id, "MovementBasicSystem.OnSkipMoveTo");
        }
    }

    /// <summary>
    /// The destination comes from the stored move, not from the payload.
    /// </summary>
    private void OnSkipMoveToWithoutNav(MynosEvent e)
    {
        IntFloatVector3FData data = (IntFloatVector3FData)e.EventData;
        var id = data.Int;
        if (movingEntities.ContainsKey(id))
        {
            IntVector3FData d = new IntVector3FData();
            d.Int = id;
            d.Vector3F = movingEntities[id].Vector3F;
            Game.EventManager.FireImmediately(MynosActionType.SetPosition, d, "MovementBasicSystem.OnSkipMoveToWithoutNav");
            Game.EventManager.FireImmediately(MynosEventType.DestinationReached, d, "MovementBasicSystem.OnSkipMoveTo");
            Game.EventManager.FireImmediately(MynosEventType.HasStopped, id, "MovementBasicSystem.OnSkipMoveTo");
        }
    }

    /// <summary>
    /// The stored destination is where the target stood when the move began.
    /// </summary>
    protected virtual void OnSkipMoveTowardsEntity(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        var id = data.FirstInt;
        if (movingEntities.ContainsKey(id))
        {
            IntVector3FData d = new IntVector3FData();
            d.Int = id;
            d.Vector3F = movingEntities[id].Vector3F;
            Game.EventManager.FireImmediately(MynosActionType.SetPosition, d, "MovementBasicSystem.OnSkipMoveTowardsEntity");
            Game.EventManager.FireImmediately(MynosEventType.DestinationReached, d, "MovementBasicSystem.OnSkipMoveTowardsEntity");
            Game.EventManager.FireImmediately(MynosEventType.HasStopped, id, "MovementBasicSystem.OnSkipMoveTowardsEntity");
        }
    }

    protected virtual void OnSkipMoveTowardsEntityWithoutNav(MynosEvent e)
    {
        IntIntFloatData data = (IntIntFloatData)e.EventData;
        var id = data.FirstInt;
        if (movingEntities.ContainsKey(id))
        {
            IntVector3FData d = new IntVector3FData();
            d.Int = id;
            d.Vector3F = movingEntities[id].Vector3F;
            Game.EventManager.FireImmediately(MynosActionType.SetPosition, d, "MovementBasicSystem.OnSkipMoveTowardsEntityWithoutNav");
            Game.EventManager.FireImmediately(MynosEventType.DestinationReached, d, "MovementBasicSystem.OnSkipMoveTowardsEntityWithoutNav");
            Game.EventManager.FireImmediately(MynosEventType.HasStopped, id, "MovementBasicSystem.OnSkipMoveTowardsEntityWithoutNav");
        }
    }

    /// <summary>
    /// Records a move for an existing entity and turns it toward the destination. A missing entity
    /// records nothing. A repeated request replaces the start position, speed and destination.
    /// </summary>
    private void MoveEntity(int id, float speed, Vector3F destination)
    {
        Vector3F startPosition = new Vector3F();
        UnityEngine.GameObject currentEntity = Game.EntitySystem.GetEntity(id);
        if (currentEntity != null)
        {
            startPosition.X = currentEntity.transform.position.x;
            startPosition.Y = currentEntity.transform.position.y;
            startPosition.Z = currentEntity.transform.position.z;
        }
        else
        {
            return;
        }
        
        if (movingEntitiesStartPositions.ContainsKey(id))
        {
            movingEntitiesStartPositions[id] = startPosition;
        }
        else
        {
            movingEntitiesStartPositions.Add(id, startPosition);
        }

        // Automatic speed, with walk 5, run 10 and threshold 100: a 150-unit move gets 10, an
        // 80-unit move gets 5, and with running disabled every automatic move gets 5. The distance
        // is measured in 3D.
        if (speed <= 0)
        {
            speed = walkSpeed;
            float distance = (startPosition.ToUnityVector() - destination.ToUnityVector()).magnitude;
            if (runningEnabled && distance >= minimumDistanceToRun)
            {
                speed = runSpeed;
            }
        }

        // The entry is written back into the dictionary, which keeps the update in effect whether
        // the data type is a value type or a reference type.
        if (movingEntities.ContainsKey(id))
        {
            IntFloatVector3FData movingData = movingEntities[id];
            movingData.Float = speed;
            movingData.Vector3F = destination;
            movingEntities[id] = movingData;
            // ^ note: this could be done in the loop over movingEntities,
            // but the current construction allows the use of existing methods
        }
        else
        {
            IntFloatVector3FData movingData = new IntFloatVector3FData(id, speed, destination);
            movingEntities.Add(id, movingData);
        }

        if (!movedEntities.Contains(id))
        {
            movedEntities.Add(id);
        }

        // Horizontal distance on X and Z. A purely vertical move, such as from (0,0,0) to (0,5,0),
        // keeps the current facing and queues no IsMoving.
        float flatDist = (new Vector2(startPosition.X, startPosition.Z) - new Vector2(destination.X, destination.Z)).magnitude;
        Quaternion lookRotation = currentEntity.transform.rotation;
        if (flatDist >= .01f) // no need to play a step animation for something that doesn't move, nor to turn it: there is no direction on the ground
        {
            Game.EventManager.QueueEvent(MynosEventType.IsMoving, id, "MovementBasicSystem.MoveEntity");
            // LookRotation includes the vertical component, but only its yaw is used below.
            lookRotation = Quaternion.LookRotation(destination.ToUnityVector() - currentEntity.transform.position, currentEntity.transform.up);
        }
        var data = new IntVector3FData();
        data.Int = id;
        // X speed, Y rot, Z nothing
        data.Vector3F = new Vector3F(speed, lookRotation.eulerAngles.y, 0);
        // The movement speed doubles as turn speed, so at walk speed 5 the turn takes about 0.2
        // time units, and travel waits for it in UpdateSystem.
        Game.EventManager.QueueEvent(MynosActionType.RotateTo, data, "MovementBasicSystem.MoveEntity");
    }

    /// <summary>
    /// Safe to call repeatedly. Idle fires only if the entity was moving, the entity stays where it
    /// is, and rotation entries are not touched.
    /// </summary>
    private void StopMovingEntity(int id)
    {
        if (movingEntities.ContainsKey(id))
        {
            movingEntities.Remove(id);
            Game.EventManager.FireImmediately(MynosActionType.PlayAnimationIdle, id,
                                                            "MovementBasicSystem.StopMovingEntity");
        }
        if (movingEntitiesStartPositions.ContainsKey(id))
        {
            movingEntitiesStartPositions.Remove(id);
        }
    }
    
    /// <summary>
    /// Normalizes the target into the 0-360 range. 370 becomes 10, and -30 becomes 30 and then 330.
    /// Exactly -360 gives 360, and 360 is kept.
    /// </summary>
    private void RotateTo(int entityId, float rotation, float speed)
    {
        Transform currentRotatingEntityT = Game.EntitySystem.GetEntity(entityId).transform;
        float difference = 0.0f;

        if (rotation > 360)
        {
            rotation = rotation%360;
        }else if(rotation < 0)
        {
            rotation = rotation*-1;
            rotation = rotation%360;
            rotation = 360 - rotation;
        }

        // Picks the shorter direction. From 350 to 10 the raw -340 becomes +20, and from 10 to 350
        // the raw 340 becomes -20.
        if ((rotation - currentRotatingEntityT.rotation.eulerAngles.y) > 180)
        {
            difference = (rotation - currentRotatingEntityT.rotation.eulerAngles.y) - 360;
        }
        else if((rotation - currentRotatingEntityT.rotation.eulerAngles.y) < -180)
        {
            difference = (rotation - currentRotatingEntityT.rotation.eulerAngles.y) + 360;
        }
        else
        {
            difference = rotation - currentRotatingEntityT.rotation.eulerAngles.y;
        }

        if (speed <= 0)
        {
            speed = rotateSpeed;
        }

        var rotationData = new RotatingEntityData();

        rotationData.CurrentRotation = currentRotatingEntityT.rotation.eulerAngles.y;
        rotationData.FinalRotation = rotation;
        rotationData.Difference = difference;
        rotationData.Speed = speed;
        rotationData.RemainingAngle = Mathf.Abs(difference);

        // A new request replaces any turn in progress, starting from the entity's actual current
        // yaw.
        if (rotatingEntities.ContainsKey(entityId))
        {
            rotatingEntities[entityId] = rotationData;
        }
        else
        {
            rotatingEntities.Add(entityId, rotationData);
        }
        
        // A looping walk is queued when no animation outside idle, run and walk is playing and the
        // turn exceeds 0.01 degrees. The check returns false when the entity or its Animation
        // component is missing, so walk is queued then too.
        string[] animationNames = { "idle", "run", "walk" };
        if (!CheckIfAnimationIsOtherThan(entityId, animationNames) && Mathf.Abs(difference) > 0.01f)
        {
            string animationToPlay = "walk";
            if (difference > 0)
            {
                animationToPlay = "walk";
            }

            AnimationData anim = new AnimationData()
            {
                EntityId = entityId,
                AnimationName = animationToPlay,
                Loop = true
            };
            Game.EventManager.QueueEvent(MynosActionType.PlayAnimation, anim, "MovementBasicSystem.RotateTo");
        }
    }

    /// <summary>
    /// Returns true when any playing animation state has a name not in animationNames. With the
    /// list {idle, run, walk}, a playing "wave" gives true and a lone "walk" gives false. It logs
    /// an error and returns false when the entity lookup throws, for example on a missing entity,
    /// or when no Animation component is found.
    /// </summary>
    private bool CheckIfAnimationIsOtherThan(int id, string[] animationNames)
    {
        UnityEngine.Animation animation = null;
        bool otherIsPlaying = false;

        try
        {
            animation = Game.EntitySystem.GetEntity(id).GetComponentInChildren<UnityEngine.Animation>();
            if (animation == null)
            {
                Debug.LogError("No animation component found in entity: " + id);
                return false;
            }
        }
        catch
        {
            Debug.LogError("Entity not found: " + id);
            return false;
        }

        foreach (AnimationState state in animation)
        {
            if (state != null && animation.IsPlaying(state.name))
            {
                bool result = true;
                foreach (var anim in animationNames)
                {
                    result &= (!state.name.Equals(anim));
                }
                otherIsPlaying |= (result);
            }
        }
        return otherIsPlaying;
    }
}
