using UnityEngine;

/// <summary>
/// A character's bones, locomotion clips and turn speeds for AdvancedAnimationSystem and AdvancedMovementSystem,
/// and its current locomotion state.
/// </summary>
public class AdvancedAnimationComponent : MonoBehaviour
{
    public Transform RootBone;
    public Transform UpperBodyBone;
    public Transform HeadBone;
    public Transform LeftShoulderBone;
    public Transform RightShoulderBone;

    public AnimationClip IdleAni;
    public AnimationClip WalkAni;
    public AnimationClip TurnOnSpotLeft90Ani;
    public AnimationClip TurnOnSpotRight90Ani;
    public AnimationClip TurnOnSpotLeft180Ani;
    public AnimationClip TurnOnSpotRight180Ani;
    public AnimationClip WalkTurn180LeftAni;
    public AnimationClip WalkTurn180RightAni;

    public float InIdleTurnLeftAnimationSpeed = 1f;
    public float InIdleTurnRightAnimationSpeed = 1f;
    public float InIdleTurnLeft180AnimationSpeed = 1f;
    public float InIdleTurnRight180AnimationSpeed = 1f;
    public float HardTurnLeftAnimationSpeed = 1f;
    public float HardTurnRightAnimationSpeed = 1f;
    // percent of the remaining upper body angle turned per frame
    public float UpperbodyRotationSpeed = 10f;
    public float RotationSpeed = 5f;
    public float MoveValue;

    /// <summary>
    /// Starts idle.
    /// </summary>
    public AdvancedAnimationSystem.MoveAnimationState CurrentState = AdvancedAnimationSystem.MoveAnimationState.idle;
    public bool SlowMotion;
    public bool RotateUpperBody;
    public bool DestinationSet;
    public NavMeshAgent Agent;

    /// <summary>
    /// These stay zero until first set, and a zero vector has no direction.
    /// </summary>
    public Vector3 LastRootForward;
    public Vector3 LastUpperBodyForward;
}
