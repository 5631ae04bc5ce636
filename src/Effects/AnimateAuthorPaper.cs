/*
 * Makes this object and AuthorPaper wobble by growing and shrinking their scales every frame. Each
 * one flips direction on its own timer, so the two fall in and out of step.
 */
using UnityEngine;

public class AnimateAuthorPaper : MonoBehaviour {
	
	float Timer; 
	float TimerPaper;
	
	bool ScaleUp = true;
	bool ScaleUpPaper = true;
	
	public float SwitchingTime = .15f;
	public float SwitchingTimePaper = .25f;
	
	public float ScaleFactor = .05f;
	public float ScaleFactorPaper = .01f;
	
	public GameObject AuthorPaper;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// Steps are applied per frame, not per second, so the amount moved between flips depends
		// on frame rate. The object also shifts 0.0005 along local x as its z changes.
		if (ScaleUp == true)
		{
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z + ScaleFactor);
			transform.localPosition = new Vector3(transform.localPosition.x + 0.0005f, transform.localPosition.y, transform.localPosition.z);
		}
		
		else
		{
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z - ScaleFactor);	
			transform.localPosition = new Vector3(transform.localPosition.x - 0.0005f, transform.localPosition.y, transform.localPosition.z);
		}
		
		
		if (ScaleUpPaper == true)
		{
			// The paper trades x for z: in one phase x shrinks by ScaleFactorPaper while z grows
			// by the same amount, and in the other phase the reverse happens.
			AuthorPaper.transform.localScale = new Vector3(AuthorPaper.transform.localScale.x - ScaleFactorPaper, AuthorPaper.transform.localScale.y, AuthorPaper.transform.localScale.z + ScaleFactorPaper);
		}
		else
		{
			AuthorPaper.transform.localScale = new Vector3(AuthorPaper.transform.localScale.x + ScaleFactorPaper, AuthorPaper.transform.localScale.y, AuthorPaper.transform.localScale.z - ScaleFactorPaper);	
		}
		
		// Timer starts at 0, so the first flip comes once Time.time passes SwitchingTime. With the
		// default 0.15 the direction then flips roughly every 0.15 seconds.
		if (Time.time-Timer>SwitchingTime)
		{
			if (ScaleUp == true)
			{
				ScaleUp= false;
			}
			else
			{
				ScaleUp = true;
			}
			Timer = Time.time;		
		}
		
		
		if (Time.time-TimerPaper>SwitchingTimePaper)
		{
			if (ScaleUpPaper == true)
			{
				ScaleUpPaper= false;
			}
			else
			{
				ScaleUpPaper = true;
			}
			TimerPaper = Time.time;		
		}
	}
}
