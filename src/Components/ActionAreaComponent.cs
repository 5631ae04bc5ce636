/*
 * Relays trigger contacts to the ActionAreaSystem looked up once in Start; only colliders carrying
 * an EntityComponent count, and exits pass no ids.
 */
using UnityEngine;

public class ActionAreaComponent: MynosComponent {

	private ActionAreaSystem actionAreaSystem;
	
	public void Start() {
		actionAreaSystem = (ActionAreaSystem) FindObjectOfType(typeof(ActionAreaSystem));
	}

	public void OnTriggerEnter(Collider other) {
		// Without an ActionAreaSystem in the scene at Start, every trigger is ignored.
		if (actionAreaSystem != null) {
			EntityComponent otherEntityComponent = other.GetComponent<EntityComponent>();
			if (otherEntityComponent != null) {
				actionAreaSystem.ActionAreaEntered(this.EntityId, otherEntityComponent.Id);
			}
		}
	}
	
	public void OnTriggerExit(Collider other) {
		if (actionAreaSystem != null) {
			EntityComponent otherEntityComponent = other.GetComponent<EntityComponent>();
			if (otherEntityComponent != null) {
				actionAreaSystem.ActionAreaLeaved();
			}
		}
	}
}
