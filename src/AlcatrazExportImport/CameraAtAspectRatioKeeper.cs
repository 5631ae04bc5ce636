using UnityEngine;

/// <summary>
/// CameraAtAspectRatioKeeper hold all cameras always at the same aspect ratio shown.
/// Pillar boxing or letter boxing will be used to keep the fov.
/// </summary>
public class CameraAtAspectRatioKeeper : MonoBehaviour {

	void Awake() {
		float windowaspect = Screen.width / (float) Screen.height;
		float targetAspect = 16 / (float) 9;
		float scaleheight = targetAspect / windowaspect;


		if(windowaspect < targetAspect) {
			// A 4:3 window gives scaleheight 1.333: viewport height 0.75 at y 0.125, letterboxed.
			camera.rect = new Rect(0, (1f - (1 / scaleheight)) * 0.5f, 1, 1/scaleheight);
		}
		else if (windowaspect > targetAspect) {
			// Pillarboxing: the viewport width shrinks to scaleheight and is centred horizontally.
			camera.rect = new Rect((1f - scaleheight) * 0.5f, 0, scaleheight, 1);
		}
	}
}
