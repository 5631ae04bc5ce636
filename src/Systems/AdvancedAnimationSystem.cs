/*
 * Drives legacy Animation clips and body turning for the AdvancedAnimationComponent characters in
 * the scene. Start checks each component, registers its clips and lists the valid ones. Update
 * plays the clip for the CurrentState that AdvancedMovementSystem writes, and LateUpdate turns the
 * body and the upper-body bone toward the NavMeshAgent's desired velocity. OnPlayAnimation maps
 * generic idle and walk names to each character's own clips, and IsTurningOnSpot lets the movement
 * system hold back moves during on-spot turns.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvancedAnimationSystem : AnimationSystem {
    
    //fields
    private List<AdvancedAnimationComponent> componentsInScene = new List<AdvancedAnimationComponent>();
    
    public enum MoveAnimationState {
        goingToIdle,
        idle,
        turnOnSpotLeft90,
        turnOnSpotRight90,
        turnOnSpotLeft180,
        turnOnSpotRight180,
        walk,
        hardTurn,
        lightTurnInWalk
    }

    public AdvancedAnimationSystem()
    {
    }
    
    public override void InitSystem(Zallelia.Mynos.IGame game) {
        base.InitSystem(game);
    }
    
    /// <summary>
    /// Each enabled component needs an upper-body bone, a root bone and the required clips, or it
    /// is disabled and left out of componentsInScene; components that are already disabled are
    /// skipped without being checked.
    /// </summary>
    private void Start (){

        foreach (AdvancedAnimationComponent script in FindObjectsOfType(typeof(AdvancedAnimationComponent)))
        {
            if (!script.enabled)
            {
                continue;
            }
            if (script.UpperBodyBone == null)
            {
                Debug.LogError("Please assign upper body bone to Animation Component - Component has been disabled");
                script.enabled = false;
                continue;
            }
            if (script.RootBone == null)
            {
                Debug.LogError("Please assign root bone to Animation Component - Component hast been disabled");
                script.enabled = false;
                continue;
            }
            // Seeds these values before the first LateUpdate overwrites them.
            script.LastRootForward = script.RootBone.forward;
            script.LastUpperBodyForward = script.UpperBodyBone.forward;
            if (!InitializeAnimations(script))
            {
                script.enabled = false;
                continue;
            }
            componentsInScene.Add(script);
        }
    }

    /// <summary>
    /// Skipped events never reach the base handler. When the entity or one of its children has an
    /// AdvancedAnimationComponent, the generic idle and walk names are replaced by that character's
    /// clip names; any other name passes through unchanged.
    /// </summary>
    protected override void OnPlayAnimation(Zallelia.Mynos.MynosEvent e)
    {       
        if(!e.GetSkipped())
        {
            Zallelia.Mynos.EventData.AnimationData data = e.EventData as Zallelia.Mynos.EventData.AnimationData;

            GameObject entity = Game.EntitySystem.GetEntity(data.EntityId);
            AdvancedAnimationComponent character = entity == null ? null : entity.GetComponent<AdvancedAnimationComponent>();

            if(character == null && entity != null)
            {
                character = entity.GetComponentInChildren<AdvancedAnimationComponent>();
            }


            if (character != null)
            {
                if(data.AnimationName == AnimationNameIdle)
                {
                    data.AnimationName = character.IdleAni.name;
                } else if(data.AnimationName == AnimationNameWalk)
                {
                    data.AnimationName = character.WalkAni.name;
                }
                e.EventData = data;
            }
            
            base.OnPlayAnimation(e);
        }
   }

    /// <summary>
    /// Clips are registered under their own names, which are the keys that
    /// CrossfadeAnimationIfNotPlaying and IsTurningOnSpot later look up. Idle, walk and both 90°
    /// on-spot turns are required, and a missing one returns false so that Start disables the
    /// component, though clips added before that point stay registered.
    /// </summary>
    private bool InitializeAnimations(AdvancedAnimationComponent component)
    {
        //legacy animation instance is now on an other template -> because of animator in the godogi test character
        UnityEngine.Animation animation = component.GetComponent<UnityEngine.Animation>();
        if(animation == null)
        {
            animation = component.transform.GetComponentInChildren<UnityEngine.Animation>();
        }

        Debug.LogWarning("unity animation system is: " + animation);

        //get and configurate animation
        if (component.IdleAni != null)
        {
            
            animation.AddClip(component.IdleAni, component.IdleAni.name);
            animation[component.IdleAni.name].wrapMode = WrapMode.Loop; //animation.WrapModel was obsolete
        }
        else
        {
            Debug.LogError("You need to assign an idle animation clip");
            return false;
        }
        if (component.WalkAni != null)
        {
            animation.AddClip(component.WalkAni, component.WalkAni.name);
            animation[component.WalkAni.name].wrapMode = WrapMode.Loop;
        }
        else
        {
            Debug.LogError("You need to assign a walk animation clip");
            return false;
        }
        if (component.TurnOnSpotLeft90Ani != null)
        {
            animation.AddClip(component.TurnOnSpotLeft90Ani, component.TurnOnSpotLeft90Ani.name);
            animation[component.TurnOnSpotLeft90Ani.name].wrapMode = WrapMode.Once;
        }
        else
        {
            Debug.LogError("You need to assign a 90° in idle left turn animation clip");
            return false;
        }
        if (component.TurnOnSpotRight90Ani != null)
        {
            animation.AddClip(component.TurnOnSpotRight90Ani, component.TurnOnSpotRight90Ani.name);
            animation[component.TurnOnSpotRight90Ani.name].wrapMode = WrapMode.Once;
        }
        else
        {
            Debug.LogError("Yout need to assign a 90° in idle right turn animation clip");
            return false;
        }
        // A missing 180° on-spot turn reuses the matching 90° clip, which is already registered,
        // together with its speed, so later code always finds a clip.
        if (component.TurnOnSpotRight180Ani != null)
        {
            animation.AddClip(component.TurnOnSpotRight180Ani, component.TurnOnSpotRight180Ani.name);
        }
        else
        {
            component.TurnOnSpotRight180Ani = component.TurnOnSpotRight90Ani;
            component.InIdleTurnRight180AnimationSpeed = component.InIdleTurnRightAnimationSpeed;
        }
        if (component.TurnOnSpotLeft180Ani != null)
        {
            animation.AddClip(component.TurnOnSpotLeft180Ani, component.TurnOnSpotLeft180Ani.name);
        }
        else
        {
            component.TurnOnSpotLeft180Ani = component.TurnOnSpotLeft90Ani;
            component.InIdleTurnLeft180AnimationSpeed = component.InIdleTurnLeftAnimationSpeed;
        }
        // The XOR is true when exactly one 180° walk turn is assigned; that clip is registered and
        // copied to the other side, so with only a left clip a right hard turn plays the left
        // clip. When both are assigned, both are registered, and when neither is assigned,
        // initialization fails.
        if ((component.WalkTurn180LeftAni != null) ^ (component.WalkTurn180RightAni != null))
        {
            if (component.WalkTurn180LeftAni != null)
            {
                animation.AddClip(component.WalkTurn180LeftAni, component.WalkTurn180LeftAni.name);
                animation[component.WalkTurn180LeftAni.name].wrapMode = WrapMode.Once;
                component.WalkTurn180RightAni = component.WalkTurn180LeftAni;
            }
            else if (component.WalkTurn180RightAni != null)
            {
                animation.AddClip(component.WalkTurn180RightAni, component.WalkTurn180RightAni.name);
                animation[component.WalkTurn180RightAni.name].wrapMode = WrapMode.Once;
                component.WalkTurn180LeftAni = component.WalkTurn180RightAni;
            }
        }
        else if (component.WalkTurn180LeftAni != null && component.WalkTurn180RightAni != null)
        {
            animation.AddClip(component.WalkTurn180LeftAni, component.WalkTurn180LeftAni.name);
            animation[component.WalkTurn180LeftAni.name].wrapMode = WrapMode.Once;
            animation.AddClip(component.WalkTurn180RightAni, component.WalkTurn180RightAni.name);
            animation[component.WalkTurn180RightAni.name].wrapMode = WrapMode.Once;
        }
        else
        {
            Debug.LogError("you must assign at least one of the 180° in walk turn");
            return false;
        }
        return true;
    }
    

    /// <summary>
    /// Time.timeScale is global, so with several components the last one in the list decides
    /// between 0.05 and 1.
    /// </summary>
    void Update()
    {
        foreach (AdvancedAnimationComponent component in componentsInScene)
        {
            ControlAnimations(component.CurrentState, component);
            if (component.SlowMotion)
            {
                Time.timeScale = 0.05f;
            }
            else
            {
                Time.timeScale = 1;
            }

        }
    }
    /// <summary>
    /// Runs after every Update of the frame, so turning follows this frame's state and clip.
    /// Pressing S flips SlowMotion on every listed component, and the next Update applies it.
    /// </summary>
    void LateUpdate()
    {
        foreach (AdvancedAnimationComponent component in componentsInScene)
        {
            UpdateRotation(component.Agent.desiredVelocity, component);
            if (Input.GetKeyDown(KeyCode.S))
            {
                component.SlowMotion = !component.SlowMotion;
            }
        }
    }
    public void ControlAnimations(AdvancedAnimationSystem.MoveAnimationState state, AdvancedAnimationComponent component)
    {
        // The flag is set on every call, before UpdateRotation runs in LateUpdate, so the
        // upper-body correction runs each frame even after UpdateRotation cleared the flag within
        // 1° of the look direction.
        component.RotateUpperBody = true;
        float deltaAngle = GetXZAngleBetween(component.transform, component.Agent.desiredVelocity, true);
        float deltaAngleFull = GetXZAngleBetween(component.transform, component.Agent.desiredVelocity);
        switch (state)
        {
            case MoveAnimationState.walk:
                CrossfadeAnimationIfNotPlaying(component, component.WalkAni);
                break;
            case MoveAnimationState.goingToIdle:
                CrossfadeAnimationIfNotPlaying(component, component.IdleAni);
                break;
            case MoveAnimationState.idle:
                // The third argument is the playback speed, so idle starts at 0.2 of normal speed
                // rather than with a 0.2-second fade.
                CrossfadeAnimationIfNotPlaying(component, component.IdleAni, 0.2f);
                break;
            case MoveAnimationState.turnOnSpotLeft90:
                CrossfadeAnimationIfNotPlaying(component, component.TurnOnSpotLeft90Ani, component.InIdleTurnLeftAnimationSpeed);
                component.RotateUpperBody = true;
                break;
            case MoveAnimationState.turnOnSpotLeft180:
                CrossfadeAnimationIfNotPlaying(component, component.TurnOnSpotLeft180Ani, component.InIdleTurnLeft180AnimationSpeed);
                component.RotateUpperBody = true;
                break;
            case MoveAnimationState.turnOnSpotRight90:
                CrossfadeAnimationIfNotPlaying(component, component.TurnOnSpotRight90Ani, component.InIdleTurnRightAnimationSpeed);
                component.RotateUpperBody = true;
                break;
            case MoveAnimationState.turnOnSpotRight180:
                CrossfadeAnimationIfNotPlaying(component, component.TurnOnSpotRight180Ani, component.InIdleTurnRight180AnimationSpeed);
                component.RotateUpperBody = true;
                break;
            case MoveAnimationState.hardTurn:
                // Atan2 is positive when the desired velocity points to the character's local
                // right; for example, local (1, 0, -1) gives 135°, so the right hard-turn clip
                // plays.
                if (deltaAngleFull > 0)
                {
                    CrossfadeAnimationIfNotPlaying(component, component.WalkTurn180RightAni, component.HardTurnRightAnimationSpeed);
                }
                else
                {
                    CrossfadeAnimationIfNotPlaying(component, component.WalkTurn180LeftAni, component.HardTurnLeftAnimationSpeed);
                }
                break;
            case MoveAnimationState.lightTurnInWalk:
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Speed is set and the crossfade started only when the clip is not already playing, so the
    /// per-frame calls neither restart a running clip nor change its speed. The clip must already
    /// be registered, because it is looked up by name.
    /// </summary>
    private void CrossfadeAnimationIfNotPlaying(AdvancedAnimationComponent component, AnimationClip clip, float speed = 1)
    {
        UnityEngine.Animation animation = component.GetComponent<UnityEngine.Animation>();
        if (animation == null)
        {
            animation = component.GetComponentInChildren<UnityEngine.Animation>();
        }
        if (!animation.IsPlaying(clip.name))
        {
            animation[clip.name].speed = speed;
            animation.CrossFade(clip.name);
        }
    }


    //return the full available XZ-Angle (-180 to 180)
    public float GetXZAngleBetween(Transform source, Vector3 direction, bool absoluteValue = false)
    {
        // In the source's local space, Atan2(x, z) is a signed yaw that ignores height: 0 straight
        // ahead, +90 to the right, -90 to the left and 180 behind, as local (0, 0, -1) gives; a
        // zero vector gives 0.
        Vector3 localTarget = source.InverseTransformDirection(direction);
        float xZAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
        if (absoluteValue)
            xZAngle = Mathf.Abs(xZAngle);
        return xZAngle;
    }

    /// <summary>
    /// Turns the upper-body bone about world up toward the character's forward by a share of the
    /// remaining angle. UpperbodyRotationSpeed is a percentage, so 20 with a 30° offset turns 6°
    /// per call, regardless of deltaTime.
    /// </summary>
    public void DoRotateUpperBody(AdvancedAnimationComponent component)
    {
        float speed = component.UpperbodyRotationSpeed / 100;
        float angle = GetXZAngleBetween(component.UpperBodyBone, component.transform.forward);
        float rootBoneAngle = GetXZAngleBetween(component.RootBone, component.Agent.desiredVelocity, true);
        angle = angle * speed;
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);
        component.UpperBodyBone.rotation = q * component.UpperBodyBone.rotation;
    }

    /// <summary>
    /// Turns only about the up axis. The forward is lerped toward lookDirection with t = deltaTime
    /// × turnSpeed (for example 0.02 × 5 = 0.1), and the body yaws to that intermediate direction.
    /// lookDirection is the agent's unnormalized desired velocity, so its length changes the step,
    /// and a zero vector gives no turn.
    /// </summary>
    public void UpdateRotation(Vector3 lookDirection, AdvancedAnimationComponent component)
    {
        float turnSpeed = component.RotationSpeed;
        if (component.CurrentState == MoveAnimationState.hardTurn)
        {
            turnSpeed = turnSpeed * 1.3f;
        }
        Vector3 newDirection = Vector3.Lerp(component.transform.forward, lookDirection, Time.deltaTime * turnSpeed);
        float angle = GetXZAngleBetween(component.transform, newDirection);
        float absoluteAngle = GetXZAngleBetween(component.transform, lookDirection);
        // When the target lies more than 110° to either side, the step is doubled.
        if (Mathf.Abs(absoluteAngle) > 110)
        {
            angle = angle * 2;
        }
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);
        component.transform.rotation = q * component.transform.rotation;
        if (component.RotateUpperBody)
        {
            DoRotateUpperBody(component);
        }
        // ControlAnimations sets this flag again on the next Update.
        if (GetXZAngleBetween(component.UpperBodyBone, lookDirection, true) < 1)
        {
            component.RotateUpperBody = false;
        }

        // These are stored after turning, so they hold this frame's final bone directions.
        component.LastRootForward = component.RootBone.forward;
        component.LastUpperBodyForward = component.UpperBodyBone.forward;
    }

    /// <summary>
    /// Moves this system's own transform, covering deltaTime × 5 of the remaining distance on each
    /// call.
    /// </summary>
    public void SlideCharacterToPosition(Vector3 pos, float angle, bool doMove = true, bool doRotate = true)
    {
        float speed = 5;

        if (doMove)
        {
            this.transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * speed);
        }
        if (doRotate)
        {
            this.transform.RotateAroundLocal(Vector3.up, angle);
        }
    }

    /// <summary>
    /// MoveValue grows by speed / 100 per second while it is below 1 and scales the angle, so the
    /// root turn eases in.
    /// </summary>
    private void RotateRootAroundY(float angle, float speed, AdvancedAnimationComponent component)
    {
        if (component.MoveValue < 1)
        {
            component.MoveValue += speed / 100 * Time.deltaTime;
        }
        component.RootBone.RotateAround(Vector3.up, angle * component.MoveValue * Mathf.Deg2Rad);
    }

    private float GetRootBoneDeltaRotation(Vector3 lastForward, AdvancedAnimationComponent component)
    {
        //we will need to get the last rotation ajustment = hard turn etc.
        float deltaAngle = GetXZAngleBetween(component.RootBone, lastForward);
        return deltaAngle;
    }

    /// <summary>
    /// Checking all four names also covers 180° turns that reuse the 90° clips; each of these clips
    /// must be assigned, because its name is read.
    /// </summary>
    public static bool IsTurningOnSpot(AdvancedAnimationComponent component)
    {
        UnityEngine.Animation animation = component.GetComponent<UnityEngine.Animation>();
        
        if (animation == null)
        {
            animation = component.GetComponentInChildren<UnityEngine.Animation>();
        }
        


        if (animation.IsPlaying(component.TurnOnSpotLeft90Ani.name) || animation.IsPlaying(component.TurnOnSpotRight90Ani.name)
            || animation.IsPlaying(component.TurnOnSpotLeft180Ani.name) || animation.IsPlaying(component.TurnOnSpotRight180Ani.name))
        {
            return true;
        }
        return false;
    }
}
