using UnityEngine;

public class BorderCleanerCameraComponent : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Keeps this camera alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
        // Checked every frame, so a keeper added later is also removed and the viewport reset to
        // full screen.
        CameraAtAspectRatioKeeper camKeeper = this.gameObject.GetComponent<CameraAtAspectRatioKeeper>();
        if (camKeeper != null)
        {
            Destroy(camKeeper);
        }

        camera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	}
}
