using UnityEngine;
using Zallelia.Mynos;

public class CameraFocusObservable : MonoObservable {

	/// <summary>
	/// This class is used for making the UI camera be able to zoom towards the cameras mousclick position
	/// Needed because the UI camera has the same field of view as the 3D camera.
	/// In that way "special effects" are able on gui elements.
	/// 
	/// On Devices having a wide aspect ratio (WXGA) this class needed too, 
	/// because the 3D camera has horizontal axis an other view range than the gui camera.
	/// </summary>
	private MynosGame game;
	public Camera mainSetMainCam;

	private int updateCounter = 0;

	private bool isDialogueRunning = false;

	/// <summary>
	/// Class to update the gui zoom position in special situations.
	/// </summary>
	void Start() {
		game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
		if(game != null) {
			game.EventManager.RegisterListener(MynosEventType.LeftMouseClick, UpdateOnEvent);
			game.EventManager.RegisterListener(MynosEventType.InteractionInfoUpdated, UpdateOnEvent);
			game.EventManager.RegisterListener(MynosEventType.DialogueStarted, OnDialogueStarted);
			game.EventManager.RegisterListener(MynosEventType.DialogueEnded, OnDialogueEnded);
		}
		// Seeded here so the first changed position is detected against the start position.
		lastFramePosition = this.transform.position;
	}

	private Vector3 lastFramePosition = new Vector3();

	/// <summary>
	/// Update this instance.
	/// Update event of 3d mouse position is produced here.
	/// Updated at every frame!
	/// </summary>
	void Update() {
		//always update the ui camera with the new focus of the cam (new clicked position)
		Vector3 camPosition = Input.mousePosition;
		// ScreenToWorldPoint needs a depth. The mouse z is 0, so the point lands 50 units in front
		// of the main camera.
		camPosition.z += 50;
		this.transform.position = mainSetMainCam.ScreenToWorldPoint(camPosition);
		
		
		//do some fancy updates (e.g. 5 times after a click produce a updates on new click position)

		if(updateCounter < 5 && !isDialogueRunning) {
			NotifyObservers(this.transform.position);
			updateCounter++;
		}
		else if(!lastFramePosition.Equals(this.transform.position) && !isDialogueRunning) {
			NotifyObservers(this.transform.position);
			// lastFramePosition is updated only here, so the first frame after the forced updates
			// may notify once more.
			lastFramePosition = this.transform.position;
		}
	}

	/// <summary>
	/// Removes all observer objects.
	/// De-register ui camera position updates.
	/// </summary>
	void OnDestroy() {
		//cleanup observers
		if(observers != null) {
			observers.Clear();
		}
		if(game != null) {
			game.EventManager.RemoveListener(MynosEventType.LeftMouseClick, UpdateOnEvent);
			game.EventManager.RemoveListener(MynosEventType.InteractionInfoUpdated, UpdateOnEvent);
			game.EventManager.RemoveListener(MynosEventType.DialogueStarted, OnDialogueStarted);
			game.EventManager.RemoveListener(MynosEventType.DialogueEnded, OnDialogueEnded);
		}
	}

	private void UpdateOnEvent(MynosEvent e) {
		// Restarts the five forced updates.
		updateCounter = 0;
	}

	private void OnDialogueStarted(MynosEvent e) {
		isDialogueRunning = true;
	}

	private void OnDialogueEnded(MynosEvent e) {
		isDialogueRunning = false;
	}
}
