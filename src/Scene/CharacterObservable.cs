using UnityEngine;
using Zallelia.Mynos;

public class CharacterObservable : MonoObservable {

	//the agent that walks with a link to the main ecosystem
	private NavMeshAgent agent;

	private MynosGame game;
	
	private int updateCounter = 0;

	/// <summary>
	/// The camera focus: used for interpolation between ecosystem updates
	/// on startup and mouseclick
	/// </summary>
	private CameraFocusObservable cameraFocus;

	/// <summary>
	/// The use camera focus object: global variable for smooth clarification 
	/// on which 16:10 Resolutions a ui camera should be used. 
	/// Smooth swaps from one to another value take place in level 01 (swapevent to other level)
	/// </summary>
	private bool useCameraFocusObject = true;

	void Start() {
		float windowAspect = Screen.width / (float)Screen.height;
		// 16:10 is exactly 1.6 and so switches the focus object off; 4:3 (about 1.33) switches it
		// on, 16:9 (about 1.78) off.
		useCameraFocusObject = windowAspect < 1.6f;
		agent = this.gameObject.GetComponentInChildren<NavMeshAgent>();
		// Requires an object named GamePrefab in the scene.
		game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
		if(game != null) {
			game.EventManager.RegisterListener(MynosEventType.LeftMouseClick, UpdateOnEvent);
			game.EventManager.RegisterListener(MynosEventType.InteractionInfoUpdated, UpdateOnEvent);
		}
	}

	void Update() {
		if(updateCounter < 5) {
				NotifyObservers(this.transform.position);
				updateCounter++;
			}
			else {
				NotifyObservers(this.transform.position);
			}
	}

	void OnDestroy() {
		//cleanup observers
		if(observers != null) {
			// The same two listeners added in Start are removed here, so the event manager keeps
			// no callbacks into a destroyed object.
			observers.Clear();
		}
		if(game != null) {
			game.EventManager.RemoveListener(MynosEventType.LeftMouseClick, UpdateOnEvent);
			game.EventManager.RemoveListener(MynosEventType.InteractionInfoUpdated, UpdateOnEvent);
		}
	}

	private void UpdateOnEvent(MynosEvent e) {
		// Restarts the count that Update runs up to 5.
		updateCounter = 0;
	}
}
