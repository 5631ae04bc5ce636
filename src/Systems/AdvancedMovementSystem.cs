/*
 * Moves AdvancedAnimationComponent characters with their NavMeshAgent and chooses each character's
 * animation state. InitSystem keeps the components that have an enabled agent and hands turning
 * over to AdvancedAnimationSystem. Each UpdateSystem call runs ControlNavMovement, which reads the
 * signed angle to the agent's desired velocity, writes CurrentState, and pauses the agent's
 * position updates while the character turns on the spot or is close enough to its destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvancedMovementSystem : MovementNavmeshSystem
{
    //fields
    private List<AdvancedAnimationComponent> componentsInScene = new List<AdvancedAnimationComponent>();

    public AdvancedMovementSystem()
    {
    }
    
    /// <summary>
    /// The Agent set here is the one AdvancedAnimationSystem reads; components without an enabled
    /// agent on their own GameObject are disabled.
    /// </summary>
    public override void InitSystem(Zallelia.Mynos.IGame game) {
        base.InitSystem(game);

        foreach (AdvancedAnimationComponent script in FindObjectsOfType(typeof(AdvancedAnimationComponent)))
        {
            script.Agent = (script.gameObject.GetComponent<NavMeshAgent>());
            if (script.Agent == null)
            {
                UnityEngine.Debug.LogError("Please assign a nav mesh agent component to the GameObject " + script.transform.name + " for the advanced animation system to work properly");
                script.enabled = false;
                continue;
            }
            if(!script.Agent.enabled)
            {
                UnityEngine.Debug.LogWarning("The Nav Mesh Agent Component has to be enabled for this system to work");
                script.enabled = false;
                continue;
            }
            // The agent keeps steering, but AdvancedAnimationSystem.UpdateRotation turns the body.
            script.Agent.updateRotation = false;
            componentsInScene.Add(script);
        }
    }
    
    public override void UpdateSystem(float dt)
    {
        // The base navmesh update runs before each listed character's state is recomputed.
        base.UpdateSystem(dt);

        foreach (AdvancedAnimationComponent component in componentsInScene)
        {
            ControlNavMovement(component);
        }
    }

    /// <summary>
    /// Move commands are dropped while an on-spot turn clip plays; the component must sit on the
    /// entity's root object.
    /// </summary>
    protected void MoveTo(int entityId, Vector3 destination, float speed)
    {
        AdvancedAnimationComponent component = Game.EntitySystem.GetEntity(entityId).GetComponent<AdvancedAnimationComponent>();
        if (AdvancedAnimationSystem.IsTurningOnSpot(component))
        {
            //ignore the move commands as long as the game is doing some turning
        } else {
            //deligate the called move to normal move system
            MoveToByNavmesh(entityId, destination, speed, component.GetComponentInChildren<NavMeshAgent>());
        }
    }

    public void ControlNavMovement(AdvancedAnimationComponent component)
    {
        // also do a distance check to near clicks while being idle, also if somebody clicks the ground immediately it
        // lets the agent stop if he is near (means we assign the destination to the current position)
        bool isNearClickWhileIdle = IsNearClickWhileIdle(component);
        bool isTurningOnSpot = AdvancedAnimationSystem.IsTurningOnSpot(component);
        float currentRotationAngle = GetCurrentRotationAngle(component);

        // do moveControl depending on the animations
        if (Mathf.Abs(currentRotationAngle) > 30)
        {
            // we assume the agent should rotate a little so that character does not have to walk very slowly
            if (component.CurrentState == AdvancedAnimationSystem.MoveAnimationState.idle)
            {
                // An idle character that is more than 30° off stops following the agent and picks
                // an on-spot turn by side and size: +120° gives turnOnSpotRight180, and -45° gives
                // turnOnSpotLeft90.
                component.Agent.updatePosition = false;
                component.Agent.velocity = Vector3.one * 0.1f;
                if (currentRotationAngle > 0)  // right
                {
                    if (currentRotationAngle > 90)
                    {
                        component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.turnOnSpotRight180;
                    }
                    else
                    {
                        component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.turnOnSpotRight90;
                    }
                }
                else // left
                {
                    if (currentRotationAngle < -90)
                    {
                        component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.turnOnSpotLeft180;
                    }
                    else
                    {
                        component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.turnOnSpotLeft90;
                    }
                }
            }
            else if (component.CurrentState == AdvancedAnimationSystem.MoveAnimationState.walk && Mathf.Abs(currentRotationAngle) > 140)
            {
                // A walking character switches to hardTurn only above 140°; other states stay as
                // they are.
                component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.hardTurn;
            }
        }
        else
        {
            // Within 30° the agent moves the character again. Zero velocity means idle; being
            // within three stopping distances (1.5 for a stopping distance of 0.5) and not turning
            // means goingToIdle; otherwise the state becomes walk unless a near click is pending.
            component.Agent.updatePosition = true;
            if (component.Agent.velocity == Vector3.zero)
            {
                component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.idle;
            }
            else if (component.Agent.remainingDistance <= component.Agent.stoppingDistance * 3 && !isTurningOnSpot )
            {
                component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.goingToIdle;
            }
            else if (!isNearClickWhileIdle)
            {
                component.CurrentState = AdvancedAnimationSystem.MoveAnimationState.walk;
            }
        }

        // set the agent to not move if we have to turn first - or in the case of a near click while being idle
        float distanceToDestination = component.Agent.remainingDistance;
        // remainingDistance can be Infinity while it is unknown, so only a complete path counts.
        // This check runs last and can override the true value set above.
        bool isCloseEnoughToTheDestination = (distanceToDestination != Mathf.Infinity && component.Agent.pathStatus == NavMeshPathStatus.PathComplete && component.Agent.remainingDistance < component.Agent.stoppingDistance);
        if (isNearClickWhileIdle || isCloseEnoughToTheDestination)
        {
            component.Agent.updatePosition = false;
        }
    }


    /// <summary>
    /// Treats the destination as a local point. It is true when the character is not walking, the
    /// destination is more than 10° off its facing, and it is already within stopping distance,
    /// which withholds walk and holds the position.
    /// </summary>
    public bool IsNearClickWhileIdle(AdvancedAnimationComponent component)
    {
        Vector3 localTarget = component.transform.InverseTransformPoint(component.Agent.destination);
        float angle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
        if (component.CurrentState != AdvancedAnimationSystem.MoveAnimationState.walk && Mathf.Abs(angle) > 10 && component.Agent.remainingDistance <= component.Agent.stoppingDistance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the signed yaw to the desired velocity, positive to the right and in the range -180
    /// to 180, using the same formula as GetXZAngleBetween.
    /// </summary>
    public float GetCurrentRotationAngle(AdvancedAnimationComponent component)
    {
        Vector3 localTarget = component.transform.InverseTransformDirection(component.Agent.desiredVelocity);
        float angle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
        return angle;
    }

    //obsolete
    private void SetDestination()
    {
        // Sends every listed character to the point under the mouse, found by a ray cast from the
        // main camera.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit raycastHitInfo = new RaycastHit();
        if (Physics.Raycast(ray, out raycastHitInfo))
        {
            Quaternion rayRotation = new Quaternion();
            rayRotation.SetLookRotation(raycastHitInfo.normal, Vector3.forward);

            foreach (AdvancedAnimationComponent component in componentsInScene)
            {
                component.Agent.destination = raycastHitInfo.point;
                component.DestinationSet = true;
            }
        }
    }

}
