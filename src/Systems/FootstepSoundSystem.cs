/*
 * Plays footstep sounds by tying each footstep sound component to the nearest entity above it in
 * the transform hierarchy. This binding runs at init and again on every scene change, and
 * FootCollided then queues a one-shot effect sound attached to that entity or, if none was found,
 * placed at the foot's world position.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using UnityEngine;

[AddComponentMenu("Mynos/Systems/FootstepSoundSystem")]
public class FootstepSoundSystem : MynosSystem
{
    #region public methods
    public FootstepSoundSystem()
    {
    }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
            
        SetupFootstepSoundComponents();

        // register eventlistener
        game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);
    }

    /// <summary>
    /// Does nothing when no clip is assigned; otherwise the event carries the clip's name, volume 1
    /// and no looping.
    /// </summary>
    public void FootCollided(FootstepSoundComponent footstepSoundComponent, Collider other)
    {
        if (footstepSoundComponent.FootstepSound != null)
        {
            // attach sound to characters
            SoundActionData soundData = new SoundActionData()
            {
                ClipName = footstepSoundComponent.FootstepSound.name,

                // always use sample sounds
                SoundType = MynosSoundType.Effect,

                Volume = 1.0f,
                Loop = false
            };

            // -1 is the marker SetupFootstepSoundComponents stores when no ancestor has an
            // EntityComponent.
            if (footstepSoundComponent.EntityId > -1)
            {
                soundData.EntityId = footstepSoundComponent.EntityId;
                Game.EventManager.QueueEvent(MynosActionType.PlaySoundAtEntity, soundData);
            }
            else
            {
                // The position is read at collision time, so the sound plays where the foot is
                // now.
                soundData.Position = footstepSoundComponent.gameObject.transform.position.ToMynosVector();
                Game.EventManager.QueueEvent(MynosActionType.PlaySoundAtPosition, soundData);
            }
            
        } 

    }

    private void OnSceneChanged(MynosEvent e)
    {
        SetupFootstepSoundComponents();
    }

    private void SetupFootstepSoundComponents()
    {
        // find all footstep sound components in the scene
        // and determine the character they belong to by checking the parents - using Mynos EntityComponentSystem
        FootstepSoundComponent[] components = FindObjectsOfType(typeof (FootstepSoundComponent)) as FootstepSoundComponent[];

        foreach (FootstepSoundComponent component in components)
        {
            Transform currentTransform = component.transform;
            EntityComponent entity = null;

            // Walks from the component's own transform up through its parents and stops at the
            // first EntityComponent, so the nearest one wins; reaching the root without one leaves
            // entity null and the id becomes -1.
            while (currentTransform != null && entity == null)
            {
                entity = currentTransform.GetComponent<EntityComponent>();
                currentTransform = currentTransform.parent;
            }

            component.SetEntityId(entity != null ? entity.Id : -1);
        }
    }

    #endregion
}
