using UnityEngine;

/// <summary>
/// A foot collider: each time it touches something, FootstepSoundSystem plays its step sound.
/// </summary>
public class FootstepSoundComponent : MonoBehaviour
{
	public AudioClip FootstepSound;

	/// <summary>
	/// Stays -1 until SetEntityId is called.
	/// </summary>
	private int entityId = -1;
	private FootstepSoundSystem footstepSoundSystem;

	public int EntityId
	{
		get { return entityId; }
	}

	public void SetEntityId(int id)
	{
		entityId = id;
	}

	public void OnTriggerEnter(Collider other)
	{
		// The system is looked up on contact and retried on each contact until one exists.
		if (footstepSoundSystem == null)
		{
			footstepSoundSystem = FindObjectOfType(typeof(FootstepSoundSystem)) as FootstepSoundSystem;
		}
		if (footstepSoundSystem != null)
		{
			footstepSoundSystem.FootCollided(this, other);
		}
	}
}
