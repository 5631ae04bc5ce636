/*
 * Copies the on/off states sent by a FlickerLightObservable onto this object's own light, using
 * its own two intensities.
 */
using UnityEngine;

public class FlickerLightObserver : MonoBehaviour, MonoObserver
{
	public FlickerLightObservable ObjectToReactTo;
	public float onIntensity = 1.0f;
	public float offIntensity = 0.5f;
	
	void Start ()
	{
		// ObjectToReactTo must be assigned before Start, or this call throws.
		ObjectToReactTo.AddObserver (this);
	}
	
	public void ObserverUpdate (MonoObservable sender, object data)
	{
		
		// Data that is not a bool is ignored.
		if (data is bool) {
			bool state = (bool)data;
			if(state)
			{
				light.intensity = onIntensity;
			}
			else
			{
				light.intensity = offIntensity;
			}
		}

	}
}
