/*
 * Turns characterToRotate toward targetRotation at rotationSpeed degrees per second, then disables
 * itself once within 0.01 degrees.
 */
using UnityEngine;

public class CED_rotateChar : MonoBehaviour {
	
	public GameObject characterToRotate;
	public Vector3 targetRotation;
	public float rotationSpeed = 60.0f;		  // in degrees
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Both angles are mapped into -180..180 so the delta takes the short way. For example, 350
		// becomes -10, giving a delta of -10 against a target of 0 rather than 350.
		Vector3 delta = NormalizeAngle(characterToRotate.transform.rotation.eulerAngles) - NormalizeAngle(targetRotation);
		characterToRotate.transform.rotation = Quaternion.Euler(	characterToRotate.transform.rotation.eulerAngles 
		                                                        	- delta.normalized * Mathf.Min(rotationSpeed * Time.deltaTime, delta.magnitude));		
		
		if (delta.magnitude <= 0.01f)
		{
			this.enabled = false;
		}		

	}
	
	Vector3 NormalizeAngle(Vector3 toNormalize) 
	{
		for(int i = 0; i < 3; i++) 
		{
			while(toNormalize[i] > 180) 
			{
				toNormalize[i] -= 360.0f;
			}
			while(toNormalize[i] < -180) 
			{
				toNormalize[i] += 360.0f;
			}
		}	
		return toNormalize;
	}
}
