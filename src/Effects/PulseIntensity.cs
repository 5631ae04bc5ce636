/*
 * Pulses the light between intensity 0.5 and 1, completing one cycle every 10 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class PulseIntensity : MonoBehaviour {

	void Update () 
	{
		light.intensity = 0.5f + Mathf.PingPong(Time.time*0.1f, 0.5f);
	}
}
