/*
 * Jitters this object in local Y. Every 0.05 to 0.1 seconds it steps MovementDistance up twice and
 * then down twice, so it moves between its starting height and two steps above it.
 */
using UnityEngine;

public class HiFiArmMovement : MonoBehaviour
{
	private float Timer = 0.0f;
	public float MovementDistance = 0.003f;
	public float MovementTiming = 0.1f;
	private int UpCount = 0;
	private bool MoveUp = true;
	// Use this for initialization
	void Start () {
		Timer = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		
		// The interval is re-randomised every frame, so any value set in the Inspector is
		// overwritten.
		MovementTiming = Random.Range(0.05f,0.1f);
		
		if(UpCount <= 0)
		{
			MoveUp = true;
		}
		
		
		// The counter turns the direction around at 2 going up and at 0 going down.
		if(UpCount >= 2)
		{
			MoveUp = false;
		}
		
		if(MoveUp == true)
		{
		if( (Time.time - Timer) > MovementTiming )
		{
			transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y+MovementDistance,transform.localPosition.z);
			Timer = Time.time;
			UpCount++;
		}
		}
		else
		{
		if( (Time.time - Timer) > MovementTiming )
		{
			transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y-MovementDistance,transform.localPosition.z);
			Timer = Time.time;
			UpCount--;
		}			
		}
	}
}
