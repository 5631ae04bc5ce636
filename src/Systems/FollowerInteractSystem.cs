/*
 * Lets the player pick up the current follower with the mouse, carry it along the cursor ray and
 * then drop it back. OnFollow chooses the follower, OnPickUp toggles carrying, UpdateSystem moves
 * the follower while it is carried, and OnHotspotHovered reports hovers as FollowerHit during that
 * time.
 */
using UnityEngine;

using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class FollowerInteractSystem : MynosSystem 
{
	private const int PositionFromCamera = 10;
	private FollowerComponent follower;

	private Vector3  lastFollowerPosition;
	private bool followerPickedUp;
	private EntityComponent followerPersecutee;

	public FollowerInteractSystem () 
	{
	}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		Game.EventManager.RegisterListener(MynosActionType.Follow, OnFollow);
		Game.EventManager.RegisterListener(MynosEventType.LocalItemPickedUp, OnPickUp);
		Game.EventManager.RegisterListener(MynosEventType.HotspotHovered, OnHotspotHovered);
	}

	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		if (followerPickedUp)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Places the follower 10 world units from the main camera along the ray through the
			// mouse.
			follower.transform.position = ray.GetPoint(PositionFromCamera);
		}
	}

	private void OnFollow(MynosEvent e)
	{
		IntIntData data = (IntIntData)e.EventData;
		follower = Game.EntitySystem.GetEntity(data.FirstInt).GetComponent<FollowerComponent>();
	}

	private void OnPickUp(MynosEvent e)
	{
		if (follower != null)
		{
			if (followerPickedUp)
			{
				// Dropping restores the saved position, collider and target, then queues Follow
				// with both entity IDs so the pairing is set again through the event manager.
				followerPickedUp = false;
				follower.collider.enabled = true;
				follower.Persecutee = followerPersecutee;
				follower.transform.position = lastFollowerPosition;
				IntIntData intData = new IntIntData(follower.EntityId, follower.Persecutee.EntityId);
				Game.EventManager.QueueEvent(MynosActionType.Follow, intData);
				Game.EventManager.QueueEvent(MynosActionType.ResetActiveItem, null);
			}
			else
			{
				// Picking up saves the position and target, and clears the target while the
				// follower is carried.
				followerPickedUp = true;
				follower.collider.enabled = false;
				lastFollowerPosition = follower.transform.position;
				followerPersecutee = follower.Persecutee;
				follower.Persecutee = null;
				Game.EventManager.QueueEvent(MynosActionType.ResetActiveItem, null);
			}
		}
	}

	private void OnHotspotHovered(MynosEvent e)
	{
		if(followerPickedUp)
			Game.EventManager.QueueEvent(MynosEventType.FollowerHit, e.EventData);
	}
}
