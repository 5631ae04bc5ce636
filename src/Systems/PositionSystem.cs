using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;

using UnityEngine;

/// <summary>
/// The position system is is responsible for everything that has todo with the position of an entity.
/// It listens for MynosActionType.SetPosition, MynosActionType.SetPositionByEntity, MynosActionType.Translate,
/// MynosActionType.SetRotation, MynosActionType.LookAt and MynosActionType.SetScale and handles the
/// actions accordingly
/// </summary>
public class PositionSystem : MynosSystem
{
    /// <summary>
    /// Inits the system and registers events
    /// </summary>
    /// <param name='game'>The game instance.</param>
    public override void InitSystem(IGame game)
    {
        // Base initialisation runs first, before any listener can fire.
        base.InitSystem(game);
        game.EventManager.RegisterListener(MynosActionType.SetPosition, OnSetPosition);
        game.EventManager.RegisterListener(MynosActionType.SetPositionByEntity, OnSetPositionByEntity);
        game.EventManager.RegisterListener(MynosActionType.Translate, OnTranslate);
        game.EventManager.RegisterListener(MynosActionType.SetRotation, OnSetRotation);
        game.EventManager.RegisterListener(MynosActionType.LookAt, OnLookAt);
        game.EventManager.RegisterListener(MynosActionType.SetScale, OnSetScale);
    }

    /// <summary>
    /// Lets an entity look at an other entity and returns the rotation in form of euler angles.
    /// </summary>
    /// <param name='game'>The game instance.</param>
    /// <param name='entityId'>The id of the entity that will look.</param>
    /// <param name='entityLookId'>The id of the entity to look at.</param>
    public static Vector3F Looking(MynosGame game, int entityId, int entityLookId)
    {
        Transform trans = game.EntitySystem.GetEntity(entityId).transform;
        Transform other = game.EntitySystem.GetEntity(entityLookId).transform;
        // The looker's own up vector is the up hint, so roll follows the entity rather than world
        // up. If both entities share a position the direction vector is zero.
        Quaternion rot = Quaternion.LookRotation(other.position - trans.position, trans.up);
        // Unity reports these angles in degrees in the 0 to 360 range, which SetRotation feeds
        // straight back into Quaternion.Euler.
        return rot.eulerAngles.ToMynosVector();
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.SetPosition is fired. And causes the entity to teleport to a given position
    /// </summary>
    /// <param name='e'>Event with IntVector3FData.</param>
    private void OnSetPosition(MynosEvent e)
    {
        // The event data must be an IntVector3FData, otherwise the cast throws.
        IntVector3FData data = (IntVector3FData)e.EventData;
        SetPosition(data.Int, data.Vector3F);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.SetPositionByEntity is fired.
    /// </summary>
    /// <param name='e'>Event with IntIntData.</param>
    private void OnSetPositionByEntity(MynosEvent e)
    {
        // FirstInt is the entity to move and SecondInt the entity whose position it takes.
        IntIntData data = (IntIntData)e.EventData;
        // Only the position of the second entity is copied onto the first. Rotation and scale stay
        // unchanged.
        Transform t = Game.EntitySystem.GetEntity(data.SecondInt).transform;
        SetPosition(data.FirstInt, t.position.ToMynosVector());
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.Translate is fired.
    /// </summary>
    /// <param name='e'>Event with IntVector3FData.</param>
    private void OnTranslate(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        Translate(data.Int, data.Vector3F);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.SetRotation is fired.
    /// </summary>
    /// <param name='e'>Event with IntVector3FData.</param>
    private void OnSetRotation(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        SetRotation(data.Int, data.Vector3F);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.LookAt is fired.
    /// </summary>
    /// <param name='e'>Event with IntIntData.</param>
    private void OnLookAt(MynosEvent e)
    {
        IntIntData data = (IntIntData)e.EventData;
        LookAt(data.FirstInt, data.SecondInt);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.SetScale is fired.
    /// </summary>
    /// <param name='e'>Event with IntVector3FData.</param>
    private void OnSetScale(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        SetScale(data.Int, data.Vector3F);
    }

    /// <summary>
    /// Moves an entity to a specified mynos Vector3F position.
    /// </summary>
    /// <param name='entityId'>The entity to move.</param>
    /// <param name='position'>The new position.</param>
    private void SetPosition(int entityId, Vector3F position)
    {
        GameObject entity = Game.EntitySystem.GetEntity(entityId);

// turn off NavMeshAgent if character has one
// to allow character to be teleported
//
        NavMeshAgent agent = entity.GetComponentInChildren<NavMeshAgent>();
        if (agent != null)
        {
            // The path is also reset, so the agent does not resume its old route from the new
            // position.
            agent.Stop(true);
            agent.ResetPath();
            agent.updatePosition = true;
            agent.updateRotation = true;
        }

// set velocity to zero to reset rigid motion
// after teleportation
//
        Rigidbody rb = entity.rigidbody;
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
        }

// get GameObject of character
// and check if it has InScene3DPropCorrection attached
// to modifiy position correctly
//
        GameObject character = Game.EntitySystem.GetEntity(entityId);

        InScene3DPropCorrection corrector = character.GetComponent<InScene3DPropCorrection>();
        // A disabled corrector is treated as absent, and the transform is then written directly.
        if ((corrector != null) && corrector.enabled)
        {
            corrector.SetBasePosition(position.ToUnityVector());
        }
        else
        {
            character.transform.position = position.ToUnityVector();
        }
    }

    /// <summary>
    /// Moves an entity by a specified vector.
    /// </summary>
    /// <param name='entityId'>The entity to move.</param>
    /// <param name='vector'>The translation vector.</param>
    private void Translate(int entityId, Vector3F vector)
    {
        Vector3F entityPosition = Game.EntitySystem.GetEntity(entityId).transform.position.ToMynosVector();
        Vector3F position = entityPosition + vector;

        // Translation goes through SetPosition so that the agent, rigidbody and
        // InScene3DPropCorrection handling applies to moves as well as teleports. The offset is
        // added to the current transform position, so (1,2,3) moved by (0,1,0) becomes (1,3,3).
        Game.EventManager.FireImmediately(
            MynosActionType.SetPosition,
            new IntVector3FData {
                Int = entityId,
                Vector3F = position
            },
            "PositionSystem.Translate"
        );
    }

    /// <summary>
    /// Changes the rotation of an entity.
    /// </summary>
    /// <param name='entityId'>The entity for which to change the rotation.</param>
    /// <param name='rotation'>The new rotation.</param>
    private void SetRotation(int entityId, Vector3F rotation)
    {
        // Sets world rotation with Euler angles in degrees, and any earlier rotation is replaced
        // rather than combined.
        Game.EntitySystem.GetEntity(entityId).transform.rotation = Quaternion.Euler(rotation.ToUnityVector());
    }

    /// <summary>
    /// Rotates an entity to look at specified location.
    /// </summary>
    /// <param name='entityId'>The entity to rotate.</param>
    /// <param name='entityLookId'>The location to look at.</param>
    private void LookAt(int entityId, int entityLookId)
    {
        // Routed through the SetRotation event so that every SetRotation listener, not only this
        // system, sees the computed rotation.
        Game.EventManager.FireImmediately(
            MynosActionType.SetRotation,
            new IntVector3FData {
                Int = entityId,
                Vector3F = PositionSystem.Looking(Game, entityId, entityLookId)
            }
        );

    }

    /// <summary>
    /// Changes the scale of an entity.
    /// </summary>
    /// <param name='entityId'>The entity for which to change the scale.</param>
    /// <param name='vector'>The new scale.</param>
    private void SetScale(int entityId, Vector3F vector)
    {
        GameObject entity = Game.EntitySystem.GetEntity(entityId);

        // Of the handlers here, only scaling checks the entity for null, and an unknown id is
        // ignored.
        if (entity != null)
        {
            // Local scale, so the visible size still depends on the parent's scale.
            entity.transform.localScale = vector.ToUnityVector();
        }
    }
}
