/*
 * Eases this object's local rotation and position toward the fixed pose in Rotations and Position,
 * then disables itself. OnDisable resets the progress, so each enable replays the motion.
 */
using UnityEngine;

public class PurseRotation : MonoBehaviour {
	private Vector3 OriginRotations;
	private Vector3 OriginPosition;
	
	private Vector3 Rotations;
	private Vector3 Position;
	
	private float fraction;
	// Use this for initialization
	void Start () {
		fraction = 0.0f;
		
		/* Orginal Rot */
		OriginRotations.x = +5.273211f;
		OriginRotations.y = +4.703967f;
		OriginRotations.z = +10.16532f ;
		
		OriginPosition.x=  -0.1265946f;
		OriginPosition.y=  0.09011897f;
		OriginPosition.z= 0.01471751f;
		
		
		Rotations.x = 16.58327f;
		Rotations.y = +147.7705f;
		Rotations.z = 28.13581f;
		
		Position.x=  +0.1917474f;
		Position.y=  +0.1258491f;
		Position.z= +1.033437f;
		
	}
	
	// Update is called once per frame
	void Update () {
		// Each step lerps from the current pose, not the start pose, and fraction grows by 0.05
		// per frame, so the motion speeds up. It lands exactly on the target once fraction reaches
		// 1.
		transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, Rotations, fraction);
		transform.localPosition = Vector3.Lerp(transform.localPosition, Position, fraction);
		// Starting from 0, fraction needs about twenty frames to reach 1, so the duration depends
		// on frame rate.
		if(fraction < 1.0f)
			fraction += 0.05f;
		else
		{
			this.enabled = false;
		}
	}
	
	void OnDisable()
	{
		fraction = 0.0f;
	}
	
	void OnEnable()
	{
		
	}
	
}
