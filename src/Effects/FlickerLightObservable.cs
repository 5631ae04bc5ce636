/*
 * Switches this object's light between onIntensity and offIntensity after random delays, and sends
 * each new on/off state to observers as a bool.
 */
using UnityEngine;

public class FlickerLightObservable : MonoObservable
{

	public float maxSecsOn = 2.0f;
	public float minSecsOn = 0.0f;
	public float maxSecsOff = 2.0f;
	public float minSecsOff = 0.0f;
	
	public float onIntensity = 1.0f;
	
	public float offIntensity = 0.5f;
	
	private float timePassed;
	
	private bool on;

	void Start ()
	{
		// timePassed starts at zero, so the first Update flips this to false and the light begins
		// in its off phase.
		on = true;
	}

	void Update ()
	{
		timePassed -= Time.deltaTime;
		
		if(timePassed <= 0)
		{
			on = !on;
			if(on)
			{
				// Picks a delay between the minimum and maximum; for example, Random.value 0.5
				// with 0 and 2 gives 1 second.
				timePassed = Random.value * (maxSecsOn - minSecsOn) + minSecsOn;
				light.intensity = onIntensity;
			}
			else
			{
				timePassed = Random.value * (maxSecsOff - minSecsOff) + minSecsOff;
				light.intensity = offIntensity;
			}
			NotifyObservers(on);
		}
	}
}
