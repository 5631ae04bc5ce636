using UnityEngine;

public class SetRotation : MonoBehaviour {

    public Vector3 rotation = new Vector3();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // Runs in LateUpdate so it overrides rotations set during Update.
        transform.rotation = Quaternion.Euler(rotation);
	}
}
