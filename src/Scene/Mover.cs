using UnityEngine;

/// <summary>
/// Mover class, moves the object by keyboard input and notifies observers of its position.
/// </summary>
public class Mover : MonoObservable {

	void Start() {

	}

	/// <summary>
	/// Each step is 0.5 units per frame in local space, independent of frame time.
	/// </summary>
	void Update () {
		if(Input.GetKey(KeyCode.RightArrow)) {
			transform.Translate(new Vector3(0.5f, 0, 0));
		}
		if(Input.GetKey(KeyCode.LeftArrow)) {
			transform.Translate(new Vector3(-0.5f, 0, 0));
		}
		if(Input.GetKey(KeyCode.UpArrow)) {
			transform.Translate(new Vector3(0, 0, 0.5f));
		}
		if(Input.GetKey(KeyCode.DownArrow)) {
			transform.Translate(new Vector3(0, 0, -0.5f));
		}
		if(Input.GetKey(KeyCode.RightControl)) {
			transform.Translate(new Vector3(0, -0.5f, 0));
		}
		if(Input.GetKey(KeyCode.RightShift)) {
			transform.Translate(new Vector3(0, 0.5f, 0));
		}
		// Sent every frame, also without input.
		NotifyObservers(transform.position);
	}
}
