using UnityEngine;

public class BillboardParticleEmitter : MonoBehaviour
{	
	float Timer;
	public float TimeBetweenEmits = 9.0f;
	
	// Use this for initialization
	void Start ()
	{
		// Each cycle emits for about the first second. With TimeBetweenEmits 9 it is on for 1 s,
		// then off for 8 s.
		Timer = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Time.time-Timer>1.0f) // This is so the emitter is only active for a short time, draw call creation is slow!
		{
			gameObject.particleEmitter.emit = false;
		}
		
		if (Time.time-Timer>TimeBetweenEmits) // This is so the emitter is only active for a short time, draw call creation is slow!
		{
			gameObject.particleEmitter.emit = true;
			Timer = Time.time;
		}
	}
}
