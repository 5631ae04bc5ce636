using UnityEngine;

public class SetUpVector : MonoBehaviour {
    private Vector3 startUpVector;

	// Use this for initialization
	void Start () {
        startUpVector = transform.up.normalized;
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // Keeps the start up axis; forward is flattened onto the plane perpendicular to it.
        transform.rotation = Quaternion.LookRotation(Vector3.Cross(startUpVector, Vector3.Cross(transform.forward.normalized, startUpVector)), startUpVector);
	}
}
