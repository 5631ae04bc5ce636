/*
 * Drives entities along Unity's NavMesh for the movement events that MovementBasicSystem handles,
 * and keeps the ids of entities currently walking by navmesh in movingNavmeshEntities.
 * MoveToByNavmesh finds a reachable destination, starts the agent and adds the id. UpdateSystem
 * then polls each agent every frame; once an agent has arrived, it drops the id and queues idle
 * animation, DestinationReached and HasStopped events. Stop, teleport, skip and scene-end handlers
 * remove ids early, and the skip handlers snap entities to their targets instead of letting them
 * walk. While the game is paused, agents are halted and their accelerations are kept in
 * agentAccelerations until the game resumes.
 */
using UnityEngine;
using System.Collections.Generic;

using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Util;

public class MovementNavmeshSystem : MovementBasicSystem
{
    private bool debug = false;
    /// <summary>
    /// Ids whose movement this class controls. MoveToByNavmesh adds an id only if it is absent, so
    /// each id appears at most once and a single Remove clears it.
    /// </summary>
    private List<int> movingNavmeshEntities = new List<int>();
    /// <summary>
    /// Passed, together with Debug, to the obstacle ray check as the lifetime of its debug objects.
    /// </summary>
    private float debugObjectLifetime = 3;
    /// <summary>
    /// Ray distance passed to MynosMovement.DetectObstaclesWithRays when it looks for obstacles
    /// along a new path.
    /// </summary>
    private float distance = 0.5f;
    /// <summary>
    /// Accelerations saved at pause, keyed by entity id. A non-empty map also marks that the pause
    /// has already been applied.
    /// </summary>
    Dictionary<int, float> agentAccelerations = new Dictionary<int, float>();
    

    public MovementNavmeshSystem()
    {
    }

    public bool Debug
    {
        get{return this.debug;}
        set{this.debug = value;}
    }

    public float DebugObjectLifetime
    {
        get{return debugObjectLifetime;}
        set{debugObjectLifetime = value;}
    }

    public float Distance
    {
        get{return distance;}
        set{distance = value;}
    }

    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.PauseGame, OnPauseGame);
    }

    private void OnPauseGame(Zallelia.Mynos.MynosEvent e)
    {
        // The event data is a bool: true pauses and false resumes.
        bool pause = (bool) e.EventData;
        if (pause)
        {
            // A second pause event while already paused is ignored, so the saved accelerations are
            // not overwritten by the raised value of 100.
            if (agentAccelerations.Count == 0)
            {
                foreach (int movingEntity in movingNavmeshEntities)
                {
                    NavMeshAgent agent = Game.EntitySystem.GetEntity(movingEntity).GetComponentInChildren<NavMeshAgent>();
                    agentAccelerations.Add(movingEntity, agent.acceleration);
                    agent.acceleration = 100;
                    agent.Stop();
                }
            }
        }
        else
        {
            // Only entities with a saved value get their acceleration back. Any entity that began
            // moving during the pause is just resumed.
            foreach (int movingEntity in movingNavmeshEntities)
            {
                NavMeshAgent agent = Game.EntitySystem.GetEntity(movingEntity).GetComponentInChildren<NavMeshAgent>();
                if (agentAccelerations.ContainsKey(movingEntity))
                {
                    agent.acceleration = agentAccelerations[movingEntity];
                }
                agent.Resume();
            }
            // Clearing the map re-arms the pause branch for the next pause.
            agentAccelerations.Clear();
        }
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        // The base update still runs while the game is paused; the navmesh arrival checks below do
        // not.
        if (Game.Pause) return;

        // Arrived ids are gathered here and removed after the loop, so the indexes used by the for
        // loop stay valid.
        List<int> removables = new List<int>();

        for (int i = 0; i < movingNavmeshEntities.Count; i++)
        {
            int entityId = movingNavmeshEntities[i];

            NavMeshAgent agent = null;
            // Any exception while looking up the entity or its agent drops the id. The i-- makes
            // the next pass read the element that shifted into this slot.
            try
            {
                agent = Game.EntitySystem.GetEntity(entityId).GetComponentInChildren<NavMeshAgent>();
            }
            catch
            {
                movingNavmeshEntities.Remove(entityId);
                i--;
                continue;
            }

            if (agent == null)
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no navigation mesh agent attached.", entityId));
                movingNavmeshEntities.RemoveAt(i);
                i--;
                continue;
            }
            // An entity counts as arrived once no path is being computed and it either has no path
            // or is within stopping distance, for example remainingDistance 0.3 with
            // stoppingDistance 0.5.
            if (agent.pathPending) continue;
            if (agent.hasPath && agent.remainingDistance > agent.stoppingDistance) continue;

            removables.Add(entityId);
            IntVector3FData data = new IntVector3FData(entityId, agent.destination.ToMynosVector());
            // A run is turned back into a walk on arrival; any other speed is left as it is.
            if (agent.speed == RunSpeed)
            {
                agent.speed = WalkSpeed;
            }
            // The three events are queued, not fired, so their listeners run after this update has
            // finished.
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.PlayAnimationIdle, entityId, "MovementNavmeshSystem.UpdateSystem");
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.DestinationReached, data, "MovementNavmeshSystem.UpdateSystem");
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HasStopped, entityId, "MovementNavmeshSystem.UpdateSystem");
        }

        foreach (int entityId in removables)
        {
            movingNavmeshEntities.Remove(entityId);
        }
    }

    public override bool IsMoving(int entityId)
    {
        // Navmesh movement is checked first; the base class answers for every other entity.
        bool isMoving = this.movingNavmeshEntities.Contains(entityId);
        if (!isMoving)
        {
            isMoving = base.IsMoving(entityId);
        }
        return isMoving;
    }

    protected override void OnMoveTo(Zallelia.Mynos.MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        int id = data.Int;
        GameObject entity = Game.EntitySystem.GetEntity(id);
        // An entity with no agent on itself or its children is not moved; the case is only logged.
        NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
        if (agent != null)
        {
            MoveToByNavmesh(id, data.Vector3F.ToUnityVector(), 0, agent);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Not able to move object " + id + ", no NavMeshAgent found.");
        }
    }

    protected override void OnMoveTowardsEntity(Zallelia.Mynos.MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        // The target's position is read once, so the mover heads for where the target stood when
        // the event arrived and does not follow it.
        Vector3 pos = Game.EntitySystem.GetEntity(data.SecondInt).transform.position;
        int id = data.FirstInt;
        GameObject entity = Game.EntitySystem.GetEntity(id);
        NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
        if (agent != null)
        {
            MoveToByNavmesh(id, pos, 0, agent);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Not able to move object " + id + ", no NavMeshAgent found.");
        }
    }

    protected override void OnSetPosition(Zallelia.Mynos.MynosEvent e)
    {
        // After the base class has placed the entity, its agent's path is cleared so it does not
        // walk on from the new spot.
        base.OnSetPosition(e);
        IntVector3FData data = (IntVector3FData)e.EventData;
        StopMovingEntityNavmesh(data.Int);
    }

    protected override void OnSetPositionByEntity(Zallelia.Mynos.MynosEvent e)
    {
        base.OnSetPositionByEntity(e);
        IntIntData data = (IntIntData)e.EventData;
        StopMovingEntityNavmesh(data.FirstInt);
    }

    protected override void OnStopEntityMovement(Zallelia.Mynos.MynosEvent e)
    {
        base.OnStopEntityMovement(e);
        int id = (int) e.EventData;
        StopMovingEntityNavmesh(id);
    }

    private void StopMovingEntityNavmesh(int entityId)
    {
        // The id leaves the moving list even when the entity no longer exists. The idle animation
        // is fired at once, and only for an existing entity.
        GameObject entity = Game.EntitySystem.GetEntity(entityId);
        if (entity != null)
        {
            NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
            if (agent != null)
            {
                agent.ResetPath();
                agent.Stop();
            }

            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosActionType.PlayAnimationIdle, entityId,
                "MovementNavmeshSystem.StopMovingEntity");
        }
        if (movingNavmeshEntities.Contains(entityId))
        {
            movingNavmeshEntities.Remove(entityId);
        }
    }

    protected override void OnSkipCutscene(Zallelia.Mynos.MynosEvent e)
    {
        base.OnSkipCutscene(e);

        // The loop runs over a copy so that the list can change while the immediately fired
        // SetPosition events are handled.
        foreach (int entityId in movingNavmeshEntities.ToArray())
        {
            GameObject entity = Game.EntitySystem.GetEntity(entityId);
            NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
            if (agent != null)
            {
                // Each walking entity is placed at its agent's destination. Unlike the skip-move
                // handlers, this raises no DestinationReached or HasStopped event.
                IntVector3FData data = new IntVector3FData(entityId, agent.destination.ToMynosVector());
                Game.EventManager.FireImmediately(Zallelia.Mynos.MynosActionType.SetPosition, data,
                    "MovementNavmeshSystem.OnSkipCutscene");
            } else
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no navigation mesh agent attached.", entityId));
            }
        }

        movingNavmeshEntities.Clear();
    }

    protected override void OnSceneEnded(Zallelia.Mynos.MynosEvent e)
    {
        base.OnSceneEnded(e);

        // Agents are only halted here; no idle animation or stop events are raised before the list
        // is emptied.
        foreach (int entityId in movingNavmeshEntities)
        {
            GameObject entity = Game.EntitySystem.GetEntity(entityId);
            if (entity != null)
            {
                NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
                agent.Stop();
            }
        }

        movingNavmeshEntities.Clear();
    }


    protected override void OnSkipMoveTo(Zallelia.Mynos.MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        // Only entities walking by navmesh are handled here; all others go to the base class.
        if (movingNavmeshEntities.Contains(data.Int))
        {
            // The id leaves the list before the events fire, so IsMoving no longer reports the
            // entity through this class while listeners run.
            movingNavmeshEntities.Remove(data.Int);
            // The entity is placed at the target carried by the event, not at the agent's
            // corrected destination.
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosActionType.SetPosition, data,
                "MovementNavmeshSystem.OnSkipMoveTo");
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosEventType.DestinationReached, data,
                "MovementNavmeshSystem.OnSkipMoveTo");
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosEventType.HasStopped, data.Int,
                "MovementNavmeshSystem.OnSkipMoveTo");
        }
        else
        {
            base.OnSkipMoveTo(e);
        }
    }

    protected override void OnSkipMoveTowardsEntity(Zallelia.Mynos.MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        if (movingNavmeshEntities.Contains(data.FirstInt))
        {
            movingNavmeshEntities.Remove(data.FirstInt);
            Zallelia.Mynos.EventData.IntVector3FData movementData = new Zallelia.Mynos.EventData.IntVector3FData();
            movementData.Int = data.FirstInt;
            // The target entity's current position becomes the placement point.
            Vector3 pos = Game.EntitySystem.GetEntity(data.SecondInt).transform.position;
            movementData.Vector3F = new Zallelia.Mynos.Math.Vector3F(pos.x, pos.y, pos.z);
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosActionType.SetPosition, movementData,
                "MovementNavmeshSystem.OnSkipMoveTowardsEntity");
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosEventType.DestinationReached, movementData,
                "MovementNavmeshSystem.OnSkipMoveTowardsEntity");
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosEventType.HasStopped, movementData.Int,
                "MovementNavmeshSystem.OnSkipMoveTowardsEntity");
        }
        else
        {
            base.OnSkipMoveTowardsEntity(e);
        }
    }

    /// <summary>
    /// Finds a reachable point near the destination, points the agent at it when it is far enough
    /// away, and registers the id both here and in the base class's moved entities.
    /// </summary>
    protected void MoveToByNavmesh(int entityId, Vector3 destination, float speed, NavMeshAgent agent)
    {
        NavMeshPath path = new NavMeshPath();
        agent.enabled = false;
        agent.enabled = true;
        // If no path to the exact point can be calculated, the nearest navmesh point within 100
        // units is tried next, and after that points stepped around it.
        if (!agent.CalculatePath(destination, path))
        {
            NavMeshHit hit;
            NavMesh.SamplePosition(destination, out hit, 100, -1); // -1: all nav mesh areas
            destination = hit.position;
            float angle = 0;
            // Each failed try moves the point one unit in the direction given by angle, which
            // Mathf.Cos and Mathf.Sin read as radians, so the steps are 5 radians apart. After the
            // 73rd failure (angle 360), angle becomes 365 and the search ends with a warning, and
            // the code goes on with the last point tried.
            while (!agent.CalculatePath(destination, path))
            {
                destination.x += Mathf.Cos(angle);
                destination.z += Mathf.Sin(angle);
                angle += 5;
                if (angle >= 361)
                {
                    UnityEngine.Debug.LogWarning("Not able to move character " + entityId + ", invalid poisition data " + destination + ".");
                    break;
                }
            }
        }

        // Speed is reset to WalkSpeed for every new move.
        agent.speed = WalkSpeed;

        Vector3 charPos = agent.gameObject.transform.position;
        // Distance is measured on the ground plane only: from (0,0,0) to (3,5,4) it is 5, because
        // the height of 5 is ignored.
        float flatDist = (new Vector2(charPos.x, charPos.z) - new Vector2(destination.x, destination.z)).magnitude;

        // Only a target at least stoppingDistance away, and at a finite distance, starts the agent
        // and the obstacle check. A closer target still joins the moving list, and UpdateSystem
        // decides on arrival from the agent's own state.
        if (flatDist >= agent.stoppingDistance && flatDist < float.MaxValue)
        {
            Game.EventManager.FireImmediately(Zallelia.Mynos.MynosEventType.IsMoving,
                    entityId, "MovementNavmeshSystem.MoveToByNavmesh");
            agent.destination = destination;
            // Obstacles are looked for along the corners of the path calculated above.
            DetectObstacles(entityId, path.corners, agent);
        }

        if (!movingNavmeshEntities.Contains(entityId))
        {
            movingNavmeshEntities.Add(entityId);
        }

        // The id is also recorded, once, in the base class's moved entities.
        if (!MovedEntities().Contains(entityId))
        {
            MovedEntities().Add(entityId);
        }
    }

    // Tells of each entity on the "Follower" layer that stands in the way of the path (FollowerSystem sends it away).
    private void DetectObstacles(int entityId, Vector3[] corners, NavMeshAgent agent)
    {
        // When the ray check finds nothing, no event is raised.
        Dictionary<int, List<GameObject>> obstacles;
        if (!MynosMovement.DetectObstaclesWithRays(agent, corners, "Follower", Distance, out obstacles, Debug, DebugObjectLifetime))
        {
            return;
        }
        // The path is converted once and shared by all events.
        Zallelia.Mynos.Math.Vector3F[] path = System.Array.ConvertAll(corners, corner => corner.ToMynosVector());
        foreach (KeyValuePair<int, List<GameObject>> portion in obstacles)
        {
            foreach (GameObject obstacle in portion.Value)
            {
                EntityComponent entity = obstacle.GetComponentAtParents<EntityComponent>();
                // The moving entity itself is never reported. An obstacle found in several
                // portions gives one queued event per portion, each carrying that portion's key.
                if (entity != null && entity.EntityId != entityId)
                {
                    Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.ObstacleDetected, new IntIntIntVector3FArrayData(entityId, entity.EntityId, portion.Key, path),
                        "MovementNavmeshSystem.DetectObstacles");
                }
            }
        }
    }
}
