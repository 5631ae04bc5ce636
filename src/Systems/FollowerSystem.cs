/*
 * Drives followers that trail a target entity (their persecutee) over the navigation mesh, keeping
 * each between its minimum and maximum distance. Followers sit in three lists: alert ones whose
 * persecutee is moving, unalert moving ones whose persecutee stopped but which may still be
 * walking, and unalert standing ones. Movement events from other systems shift followers between
 * these lists, and UpdateSystem steers only the alert and unalert moving lists each frame.
 * Retreats go through KeepDistance or SendAway, which queue MoveTo actions and set IsDodging;
 * OnDestinationReached clears that flag so per-frame steering resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Util;
using Zallelia.Mynos.EventData;

public class FollowerSystem : MynosSystem
{
	//---- Fields ----------------------------------------------------------------------------------

	private bool debug = false;
	/// <summary>
	/// Handlers move a follower by adding it to one of these lists and removing it from the one it
	/// left; standing followers are only touched again by events, never by the per-frame steering.
	/// </summary>
	private List<FollowerComponent> alertFollowers = new List<FollowerComponent>();
    private List<FollowerComponent> unalertMovingFollowers = new List<FollowerComponent>();
	private List<FollowerComponent> unalertStandingFollowers = new List<FollowerComponent>();
    /// <summary>
    /// Scratch buffer for followers to take out of a list once a loop over that list has ended,
    /// since a List cannot be changed while a foreach walks it; it is cleared before each use.
    /// </summary>
    private List<FollowerComponent> stoppingFollowers = new List<FollowerComponent>();
    /// <summary>
    /// Passed together with the Debug flag to the MynosMovement ray helpers for their debug
    /// objects.
    /// </summary>
    private float debugObjectLifetime = 3f;
	// Interval between every angular step
	private float keepDistanceAngleInterval = 15f;
	// Amount of steps to left and to the right respectively (counting in units of <keepDistanceAngleInterval>)
	private int keepDistanceAngleSteps = 9;
    /// <summary>
    /// Factor applied to the main character's agent speed to get a steered follower's speed, e.g.
    /// 1.2 with a character speed of 5 gives 6; the persecutee's own speed is not used.
    /// </summary>
    private float characterMultiplicator = 1f;

    //---- Properties ------------------------------------------------------------------------------

    public float CharacterMultiplicator
    {
        get { return characterMultiplicator; }
        set { characterMultiplicator = value; }
    }

    public int AlertFollowersCount
    {
        get { return alertFollowers.Count; }
    }

	public int UnalertMovingFollowersCount
	{
        get { return unalertMovingFollowers.Count; }
	}

	public int UnalertStandingFollowersCount
	{
        get { return unalertStandingFollowers.Count; }
	}

	public bool Debug
	{
		get { return debug; }
		set { debug = value; }
	}

    public float DebugObjectLifetime
    {
        get { return debugObjectLifetime; }
        set { debugObjectLifetime = value; }
    }

	//---- Methods ---------------------------------------------------------------------------------

	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		// Register listeners for the events concerning this system
		Game.EventManager.RegisterListener(MynosActionType.Follow, OnFollow);
        Game.EventManager.RegisterListener(MynosActionType.SetMaximumDistance, OnSetMaximumDistance);
        Game.EventManager.RegisterListener(MynosActionType.SetMinimumDistance, OnSetMinimumDistance);
        Game.EventManager.RegisterListener(MynosActionType.Stay, OnStay);
		Game.EventManager.RegisterListener(MynosEventType.DestinationReached, OnDestinationReached);
		Game.EventManager.RegisterListener(MynosEventType.HasStopped, OnHasStopped);
		Game.EventManager.RegisterListener(MynosEventType.IsMoving, OnIsMoving);
		Game.EventManager.RegisterListener(MynosActionType.SetPosition, OnSetPosition);
		Game.EventManager.RegisterListener(MynosEventType.ObstacleDetected, OnObstacleDetected);

        // Seeds each follower already in the scene that has a persecutee: the forced measurement
        // fills RecentlyMeasuredDistance even when neither agent has a path, and the queued Follow
        // action lets OnFollow sort it into a list. Followers without a persecutee end up in no
        // list.
        FollowerComponent[] followers = GameObject.FindObjectsOfType(typeof (FollowerComponent)) as FollowerComponent[];

        foreach (FollowerComponent follower in followers)
        {
            if (follower.HasPersecutee())
            {
                follower.RecentlyMeasuredDistance = GetFollowerDistance(follower, true);

                IntIntData followData = new IntIntData(follower.EntityId, follower.Persecutee.EntityId);

            	Game.EventManager.QueueEvent(MynosActionType.Follow, followData);
            }
        }
	}

	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		
		// Reset so only followers that stop during this frame are removed from the unalert moving
		// list at the end.
		stoppingFollowers.Clear();

		// A copy is iterated because Stay removes entries from alertFollowers during the loop.
		foreach (FollowerComponent follower in alertFollowers.ToArray())
		{
            if (!follower.HasPersecutee())
            {
				Game.LogSystem.Warn(string.Format("Entity {0} has no persecutee attached.", follower.EntityId));
                Stay(follower);
                continue;
            }

            // Skip alerted followers that are still busy evading.
            if (follower.IsDodging)
            {
                continue;
            }

			// This can be the cached value when neither agent has a path; see GetFollowerDistance.
			float followerDistance = GetFollowerDistance(follower);

			CharacterSystem characterSystem = Game.SystemManager.GetSystem<CharacterSystem>();

			GameObject mainChar = Game.EntitySystem.GetEntity(characterSystem.MainCharacterId);
			NavMeshAgent characterAgent = mainChar.GetComponent<NavMeshAgent>();

            NavMeshAgent followerAgent = follower.GetComponentInChildren<NavMeshAgent>();
            NavMeshAgent persecuteeAgent;

            if (!follower.Persecutee.TryGetComponent<NavMeshAgent>(out persecuteeAgent))
            {
                Game.LogSystem.Fatal(string.Format("Entity {0} has no navigation mesh agent attached.",
                    follower.Persecutee.EntityId));
            }
		
			// Once the player is nearer to the persecutor (follower) than must be, that one will run away.
			if (followerDistance < follower.MinimumDistance
                && followerDistance <= follower.RecentlyMeasuredDistance)
			{
				// The second test keeps a follower that is already getting farther away from being
				// sent off again; e.g. with MinimumDistance 2, a distance of 1.5 after 1.8
				// triggers KeepDistance, while 1.5 after 1.2 does not.
				KeepDistance(follower);
			}

			// Once the player is too far away from it, the follower comes on again.
			if (followerDistance > follower.MaximumDistance
                && followerDistance >= follower.RecentlyMeasuredDistance)
			{
                // Head back to the persecutee and stop where the gap between the agents' edges
                // equals MinimumDistance; e.g. minimum 2 and radii 0.5 each give a stopping
                // distance of 3. This only fires while the distance is not shrinking, and
                // distances between minimum and maximum leave the agent alone.
                followerAgent.stoppingDistance = follower.MinimumDistance + followerAgent.GetRadius() + persecuteeAgent.GetRadius();
                followerAgent.destination = follower.Persecutee.transform.position;
			}

			// Stored after both tests so the next frame compares against this frame's value.
			follower.RecentlyMeasuredDistance = followerDistance;

            followerAgent.speed = CharacterMultiplicator*characterAgent.speed;
		}

        // Unalert moving followers only refresh their recorded distance while their agent still
        // has a path; once it has none they either stand down within MaximumDistance or head back
        // to the persecutee.
        foreach (FollowerComponent unalertMovingFollower in unalertMovingFollowers)
        {
            if (!unalertMovingFollower.HasPersecutee())
            {
				Game.LogSystem.Warn(string.Format("Entity {0} has no persecutee attached.", unalertMovingFollower.EntityId));
                Stay(unalertMovingFollower);
                continue;
            }

			CharacterSystem characterSystem = Game.SystemManager.GetSystem<CharacterSystem>();

			GameObject mainChar = Game.EntitySystem.GetEntity(characterSystem.MainCharacterId);
			NavMeshAgent characterAgent = mainChar.GetComponent<NavMeshAgent>();

            var followerAgent = unalertMovingFollower.GetComponentInChildren<NavMeshAgent>();
            NavMeshAgent persecuteeAgent;

            if (!unalertMovingFollower.Persecutee.TryGetComponent<NavMeshAgent>(out persecuteeAgent))
            {
                Game.LogSystem.Fatal(string.Format("Entity {0} has no navigation mesh agent attached.",
                    unalertMovingFollower.Persecutee.EntityId));
            }

            if (followerAgent.hasPath)
            {
                unalertMovingFollower.RecentlyMeasuredDistance = GetFollowerDistance(unalertMovingFollower);
            }
			else
			{
				if (GetFollowerDistance(unalertMovingFollower) <= unalertMovingFollower.MaximumDistance)
				{
					// Added to the standing list now but removed from the moving list only after
					// the loop, through stoppingFollowers.
					unalertStandingFollowers.Add(unalertMovingFollower);
					stoppingFollowers.Add(unalertMovingFollower);
				}
				else
				{
                	followerAgent.stoppingDistance = unalertMovingFollower.MinimumDistance
	                    + followerAgent.GetRadius() + persecuteeAgent.GetRadius();
					followerAgent.destination = unalertMovingFollower.Persecutee.transform.position;
				}

            	followerAgent.speed = CharacterMultiplicator*characterAgent.speed;
			}
        }

        // Deferred removal, done once the foreach over unalertMovingFollowers has ended.
        foreach (FollowerComponent stopper in stoppingFollowers)
        {   
            unalertMovingFollowers.Remove(stopper);
        }
	}

	private void OnSetPosition(MynosEvent e)
	{
        // Int is the entity that was placed, Vector3F its new position.
        IntVector3FData data = (IntVector3FData) e.EventData;

        SetPosition(data.Int, data.Vector3F);
	}

    private void OnDestinationReached(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData) e.EventData;

        // Only the dodging flag changes; the follower stays in whatever list it is in, and
        // entities without a follower component are ignored.
        FollowerComponent follower = Game.EntitySystem.GetMynosComponent<FollowerComponent>(data.Int);

        if (follower != null && follower.IsDodging)
        {
            follower.IsDodging = false;
        }
    }

	private void OnFollow(MynosEvent e)
	{
        // FirstInt is the follower, SecondInt the entity it should follow.
        IntIntData data = (IntIntData) e.EventData;

        FollowerComponent followerComponent = Game.EntitySystem.GetMynosComponent<FollowerComponent>(data.FirstInt);
        EntityComponent persecutee = Game.EntitySystem.GetMynosComponent<EntityComponent>(data.SecondInt);

		if (followerComponent == null)
		{
			Game.LogSystem.Error(string.Format("Entity {0} has no follower component attached.", data.FirstInt));
			return;
		}
		
		// A missing target turns the request into Stay, which clears the persecutee.
		if (persecutee == null)
		{
			Stay(followerComponent);
			return;
		}

        followerComponent.Persecutee = persecutee;

        IMovementSystem movementSystem = Game.SystemManager.GetSystemDerivedFrom<IMovementSystem>();
		
        // The list is picked from the persecutee's current movement state; without a movement
        // system the follower is treated as standing.
        if (movementSystem != null && movementSystem.IsMoving(persecutee.Id))
        {
            alertFollowers.Add(followerComponent);
            unalertMovingFollowers.Remove(followerComponent);
            unalertStandingFollowers.Remove(followerComponent);
        }
        else
        {
            alertFollowers.Remove(followerComponent);
            unalertMovingFollowers.Remove(followerComponent);
            unalertStandingFollowers.Add(followerComponent);
		}
	}

	private void OnHasStopped(MynosEvent e)
	{
		// This is the id of the entity that has just stopped walking.
		int stoppingEntity = (int) e.EventData;

		// Matching followers are copied to the unalert moving list first and removed from the
		// alert list afterwards with the same test, because alertFollowers cannot change during
		// this foreach. They do not go straight to standing since their agents may still be
		// walking; UpdateSystem moves them there once their path ends.
		foreach (FollowerComponent follower in alertFollowers)
		{
            if (follower.HasPersecutee() && follower.Persecutee.EntityId == stoppingEntity)
            {
                unalertMovingFollowers.Add(follower);
            }
		}

		alertFollowers.RemoveAll(
			delegate (FollowerComponent f) { return f.HasPersecutee() && f.Persecutee.EntityId == stoppingEntity; });
	}

	private void OnIsMoving(MynosEvent e)
	{
		// This is the id of the entity that has just been ordered to start moving.
		int movingEntity = (int) e.EventData;

		// Followers of the moving entity are gathered from both unalert lists, then removed from
		// them with the same predicate after both loops.
		foreach (FollowerComponent follower in unalertMovingFollowers)
		{
            if (follower.HasPersecutee() && follower.Persecutee.EntityId == movingEntity)
            {
                alertFollowers.Add(follower);
            }
		}

		foreach (FollowerComponent follower in unalertStandingFollowers)
		{
            if (follower.HasPersecutee() && follower.Persecutee.EntityId == movingEntity)
            {
                alertFollowers.Add(follower);
            }
		}

		unalertMovingFollowers.RemoveAll(
			delegate (FollowerComponent f) { return f.HasPersecutee() && f.Persecutee.EntityId == movingEntity; });

		unalertStandingFollowers.RemoveAll(
			delegate (FollowerComponent f) { return f.HasPersecutee() && f.Persecutee.EntityId == movingEntity; });
	}

    private void OnObstacleDetected(MynosEvent e)
    {
        IntIntIntVector3FArrayData data = (IntIntIntVector3FArrayData) e.EventData;

        // SecondInt is the follower and FirstInt must be its current persecutee, otherwise the
        // event is ignored; the corner array drives SendAway with a detection mesh size of 0.5.
        FollowerComponent followerComponent = Game.EntitySystem.GetMynosComponent<FollowerComponent>(data.SecondInt);

        if (followerComponent != null && followerComponent.HasPersecutee()
            && followerComponent.Persecutee.EntityId == data.FirstInt)
        {
            SendAway(followerComponent, data.Vector3FArray, data.ThirdInt, 0.5f);
        }
    }

    private void OnSetMaximumDistance(MynosEvent e)
    {
        IntFloatData data = (IntFloatData) e.EventData;

        FollowerComponent followerComponent = Game.EntitySystem.GetMynosComponent<FollowerComponent>(data.Int);

		if (followerComponent == null)
		{
			Game.LogSystem.Error(string.Format("Entity {0} has no follower component attached.", data.Int));
			return;
		}

        // Takes effect on the next UpdateSystem pass as the distance beyond which a follower heads
        // back to its persecutee.
        followerComponent.MaximumDistance = data.Float;
    }

    private void OnSetMinimumDistance(MynosEvent e)
    {
        IntFloatData data = (IntFloatData) e.EventData;

        FollowerComponent followerComponent = Game.EntitySystem.GetMynosComponent<FollowerComponent>(data.Int);

		if (followerComponent == null)
		{
			Game.LogSystem.Error(string.Format("Entity {0} has no follower component attached.", data.Int));
			return;
		}

        // Used on the next pass as the retreat threshold and, plus both agent radii, as the
        // stopping distance and the retreat circle's radius.
        followerComponent.MinimumDistance = data.Float;
    }

    private void OnStay(MynosEvent e)
    {
        int followerId = (int) e.EventData;

        FollowerComponent followerComponent = Game.EntitySystem.GetMynosComponent<FollowerComponent>(followerId);

		if (followerComponent == null)
		{
			Game.LogSystem.Error(string.Format("Entity {0} has no follower component attached.", followerId));
			return;
		}

        Stay(followerComponent);
    }

    private void SetPosition(int entityId, Vector3F position)
    {
		// Only a placement of the main character matters: all unalert moving and alert followers
		// are moved to the standing list, then every standing follower, whatever its persecutee,
		// loses its path and is put at the given position.
		CharacterSystem characterSystem = Game.SystemManager.GetSystem<CharacterSystem>();

        if (characterSystem.MainCharacterId == entityId)
        {
            // stoppingFollowers serves twice here as the removal buffer, so it is cleared before
            // each pass.
            stoppingFollowers.Clear();

            foreach (FollowerComponent follower in unalertMovingFollowers)
            {
                stoppingFollowers.Add(follower);
                unalertStandingFollowers.Add(follower);
            }

            foreach (FollowerComponent stopper in stoppingFollowers)
            {   
                unalertMovingFollowers.Remove(stopper);
            }

            stoppingFollowers.Clear();

            foreach (FollowerComponent follower in alertFollowers)
            {
                stoppingFollowers.Add(follower);
                unalertStandingFollowers.Add(follower);
            }

            foreach (FollowerComponent stopper in stoppingFollowers)
            {   
                alertFollowers.Remove(stopper);
            }

            foreach (FollowerComponent follower in unalertStandingFollowers)
            {
                var followerAgent = follower.GetComponentInChildren<NavMeshAgent>();
                NavMeshAgent persecuteeAgent;

                if (!follower.Persecutee.TryGetComponent<NavMeshAgent>(out persecuteeAgent))
                {
                    Game.LogSystem.Fatal(string.Format("Entity {0} has no navigation mesh agent attached.",
                        follower.Persecutee.EntityId));
                }

                // The path is cleared before the transform is moved, so no old destination remains
                // after the jump.
                followerAgent.ResetPath();

                Game.EntitySystem.GetEntity(follower.EntityId).transform.position
                    = position.ToUnityVector();
            }
        }
    }

    /// <summary>
    /// Non-forced overload used every frame, so it may return the cached value.
    /// </summary>
    private float GetFollowerDistance(FollowerComponent follower)
    {
        return GetFollowerDistance(follower, false);
    }

	/// <summary>
	/// Returns 0 when there is no persecutee or the persecutee has no NavMeshAgent, logging which
	/// one is missing. Otherwise it measures agent to agent only if either agent has a path or
	/// force is set; two agents at rest keep the last recorded value, which is why InitSystem
	/// forces the first measurement.
	/// </summary>
	private float GetFollowerDistance(FollowerComponent follower, bool force)
	{
        var followerAgent = follower.GetComponentInChildren<NavMeshAgent>();
        NavMeshAgent persecuteeAgent;

        if (!follower.HasPersecutee() || !follower.Persecutee.TryGetComponent<NavMeshAgent>(out persecuteeAgent))
        {
            if (!follower.HasPersecutee())
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no persecutee attached.", follower.EntityId));
            }
            else if (!follower.Persecutee.HasComponent<NavMeshAgent>())
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no navigation mesh agent attached.",
                    follower.Persecutee.EntityId));
            }

            return 0f;
        }

		if (followerAgent.hasPath || persecuteeAgent.hasPath || force)
		{
			return followerAgent.GetDistanceTo(persecuteeAgent);
		}

        return follower.RecentlyMeasuredDistance;
	}

	/// <summary>
	/// Two cases: if the persecutee has a path whose rays, checked with "Follower", hit this
	/// persecutor, the persecutor is marked dodging and the persecutee's current destination is
	/// queued again as a MoveTo for the persecutee. Otherwise the persecutor looks for a free spot
	/// on a circle around the persecutee.
	/// </summary>
	private void KeepDistance(FollowerComponent persecutor)
	{	
        var persecutorAgent = persecutor.GetComponentInChildren<NavMeshAgent>();
        var persecuteeAgent = persecutor.Persecutee.GetComponentInChildren<NavMeshAgent>();

        Dictionary<int, List<GameObject>> obstacles;
        
		if (persecuteeAgent.hasPath && MynosMovement.DetectObstaclesWithRays(
			persecuteeAgent, persecuteeAgent.path.corners,
			"Follower", 0.5f, out obstacles, Debug, DebugObjectLifetime))
		{
            // Any path segment whose hits include this persecutor is enough; if none does, nothing
            // is queued and the circle search below is skipped.
            foreach (int index in obstacles.Keys)
            {
                if (obstacles[index].Contains(persecutor.gameObject))
                {
                    persecutor.IsDodging = true;

                    Vector3F destination = persecuteeAgent.destination.ToMynosVector();
                    IntVector3FData data = new IntVector3FData(persecutor.Persecutee.EntityId, destination);
                    MynosEvent motionEvent = new MynosEvent(MynosActionType.MoveTo, data);

                    Game.EventManager.QueueEvent(motionEvent);

                    break;
                }
            }
		}
		else
		{
		    Vector3 positionPersecutor = persecutor.transform.position;
		    Vector3 positionPersecutee = persecutor.Persecutee.transform.position;
			
		    // Candidates are measured from the direction persecutee to persecutor; if both stand
		    // on the same point, Unity's Normalize yields a zero vector and every candidate
		    // collapses onto the persecutee.
		    Vector3 directionVector = positionPersecutor - positionPersecutee;
		    Vector3 normDirectionVector = Vector3.Normalize(directionVector);

            // Radius of the circle: gap plus both radii, e.g. 2 + 0.5 + 0.5 = 3.
            Vector3 forwardVector = normDirectionVector
                                  * (persecutor.MinimumDistance + persecutorAgent.GetRadius() + persecuteeAgent.GetRadius());
		    
		    // With 9 steps of 15 degrees this tries 19 angles in the order 0, +15, -15, +30, -30
		    // up to +135, -135; e.g. i=3 gives sign +1 and integer (3+1)/2 = 2, so 30 degrees, and
		    // i=0 gives 0.
		    for (int i = 0; i < 1 + 2*keepDistanceAngleSteps; i++)
		    {
		        // Measure angle from movement course of the persecutee according to the position of agent of persecutor
                float rotationAngle = ((i % 2 == 0) ? -1 : 1)*keepDistanceAngleInterval*((i + 1)/2);

                // Calculate rotation wrt y-Axis of the movement course
                Quaternion rotation = Quaternion.AngleAxis(rotationAngle, Vector3.up);
		        
		        // Calculate vector according to the fixed distance using the rotation of above
                Vector3 vectorTowardsNextAgentPosition = positionPersecutee + rotation*forwardVector;

                List<GameObject> obstruction;
		        
                // The first candidate whose ray from the persecutee is clear on "Default" becomes
                // the MoveTo target; if all 19 are blocked nothing is queued, IsDodging stays
                // false and a later frame may try again.
                if (!MynosMovement.DetectObstaclesWithRays(
                    persecutorAgent, positionPersecutee, vectorTowardsNextAgentPosition, "Default",
                    0.5f, out obstruction, Debug, DebugObjectLifetime))
                {
                    persecutor.IsDodging = true;

		            Vector3F nextAgentPosition = vectorTowardsNextAgentPosition.ToMynosVector();
                    IntVector3FData data = new IntVector3FData(persecutor.EntityId, nextAgentPosition);
                    MynosEvent motionEvent = new MynosEvent(MynosActionType.MoveTo, data);
		            
                    Game.EventManager.QueueEvent(motionEvent);

                    break;
                }
		    }
		}
	}

	/// <summary>
	/// Looks for a fallback spot along the given corners, segment by segment, and queues a MoveTo
	/// for the follower to the first one found. IsDodging is cleared up front and set again only on
	/// success, and the stopping distance is set to 0 so the agent does not stop short of that
	/// spot.
	/// </summary>
	private void SendAway(FollowerComponent follower, Vector3F[] corners, int pathPortionIndex,
	                      float detectionMeshSize)
	{
        var followerAgent = follower.GetComponentInChildren<NavMeshAgent>();
        NavMeshAgent persecuteeAgent;

        if (!follower.HasPersecutee() || !follower.Persecutee.TryGetComponent<NavMeshAgent>(out persecuteeAgent))
        {
            if (!follower.HasPersecutee())
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no persecutee attached.", follower.EntityId));
            }
            else if (!follower.Persecutee.HasComponent<NavMeshAgent>())
            {
                Game.LogSystem.Error(string.Format("Entity {0} has no navigation mesh agent attached.",
                    follower.Persecutee.EntityId));
            }

            return;
        }

		follower.IsDodging = false;

		followerAgent.stoppingDistance = 0f;

	    Vector3 nextAgentPosition;

        Vector3 nextInitialPos = followerAgent.transform.position;
        Vector3 nextInitialTarget = persecuteeAgent.transform.position;

	    // With fewer than two corners there is no segment, so nothing is queued and the follower
	    // is left not dodging with a stopping distance of 0.
	    if (corners.Length >= 2)
	    {
	        for (int i = 0; i < corners.Length - 1; i++)
	        {
                // Check whether current interation step handles last corner (important for concaving walls)
                bool isLast = (i + 2) == corners.Length;
                
                // isLast is true only on the final segment, e.g. for 3 corners at i=1 since 1 + 2
                // = 3.
                bool isPositionFound = MynosMovement.TryGetFallbackPosition(
	                followerAgent, persecuteeAgent, nextInitialPos, nextInitialTarget, corners[i + 1].ToUnityVector(),
	                follower.MinimumDistance, detectionMeshSize, out nextAgentPosition, isLast, Debug,
	                DebugObjectLifetime);
	            
	            if (isPositionFound)
	            {
	                follower.IsDodging = true;
	                Vector3F fallbackPosition = nextAgentPosition.ToMynosVector();
	                IntVector3FData data = new IntVector3FData(follower.EntityId, fallbackPosition);
	                MynosEvent motionEvent = new MynosEvent(MynosActionType.MoveTo, data);

	                Game.EventManager.QueueEvent(motionEvent);
		            
	                break;
	            }

	            // On failure the next segment starts from corner i+1, used as both start position
	            // and target.
	            nextInitialPos = corners[i + 1].ToUnityVector();
	            nextInitialTarget = corners[i + 1].ToUnityVector();
	        }
	    }
	}

    /// <summary>
    /// The follower is taken out of the alert and standing lists and its persecutee is cleared, so
    /// later passes see HasPersecutee as false; the unalert moving list is not changed here.
    /// </summary>
    private void Stay(FollowerComponent follower)
    {
        follower.Persecutee = null;

        alertFollowers.Remove(follower);
        unalertStandingFollowers.Remove(follower);
    }
}
