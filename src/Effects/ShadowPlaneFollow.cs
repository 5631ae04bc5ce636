using UnityEngine;

public class ShadowPlaneFollow : MonoBehaviour {

    public Transform ObjectToFollow;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Follows only horizontally; the plane keeps its own height.
        transform.position = new Vector3(ObjectToFollow.position.x, transform.position.y, ObjectToFollow.position.z);
	}
}
