using UnityEngine;

/// <summary>
/// Camera aspect ratio script adder for all cameras of a level
/// </summary>
public class CameraAspectRatioScriptAdder : MonoBehaviour {

	void OnLevelWasLoaded(int level) {
		Object[] cams = Object.FindObjectsOfType(typeof(Camera));
		foreach(Object o in cams) {
			Camera cam = o as Camera;
			// Only cameras whose object name lacks "bg" and "reflection", ignoring case, get the
			// keeper.
			if(!cam.gameObject.name.ToLower().Contains("bg") && !cam.gameObject.name.ToLower().Contains("reflection")) {
				cam.gameObject.AddComponent<CameraAtAspectRatioKeeper>();
			}
		}
	}
}
