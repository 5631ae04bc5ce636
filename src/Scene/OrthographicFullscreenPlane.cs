using UnityEngine;

/// <summary>
/// Plane used to make arbitrary game objects from user interface camera shine
/// </summary>
public class OrthographicFullscreenPlane : MonoBehaviour {

	public Camera cameraBelongingTo;

	void Start() {
		// The width below uses 16:9, the same ratio CameraAtAspectRatioKeeper forces on cameras.
		float screenHeight = (cameraBelongingTo.orthographicSize * 0.2f );
		//width has the same length as the full sceen width as the first person camera has:
		float screenWidth = (screenHeight * 1.7777778f);
		
		//add 0.1f for correction of detection (plane has to be 0.1f bigger at all sides)
		this.transform.localScale = new Vector3(screenWidth + 0.1f, 1f, screenHeight + 0.1f);
		this.transform.position = cameraBelongingTo.transform.position;
		this.transform.rotation = cameraBelongingTo.transform.rotation;
		// Placed 0.1 beyond the near clip plane so the camera does not clip the plane.
		this.transform.Translate(0, 0, cameraBelongingTo.camera.near + 0.1f);
		this.transform.Rotate(-90, 0, 0);
		this.transform.Rotate(0, 180, 0);
	}
}
