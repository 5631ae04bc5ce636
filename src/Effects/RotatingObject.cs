using UnityEngine;

public class RotatingObject : MonoBehaviour {
	
    public GameObject rotatingObject;
    public Vector3 rotationSpeed;
    public bool useLocalCoordSystem;
    
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // rotationSpeed is in degrees per second; Self turns about local axes, World about global
        // ones.
        if (useLocalCoordSystem)
            rotatingObject.transform.Rotate(rotationSpeed * Time.deltaTime, Space.Self);
        else
            rotatingObject.transform.Rotate(rotationSpeed * Time.deltaTime, Space.World);
	}
	
}
