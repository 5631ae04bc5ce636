/*
 * Switches this renderer's shared texture between imageOn and imageOff after random delays, and
 * sends each new on/off state to observers as a bool.
 */
using UnityEngine;

public class FlickerTextureObservable : MonoObservable
{

	public float maxSecsOn = 2.0f;
	public float minSecsOn = 0.0f;
	public float maxSecsOff = 2.0f;
	public float minSecsOff = 0.0f;
	
	public Texture imageOn;
	public Texture imageOff;
	
	private float timePassed;
	
	private bool on;

	void Start ()
	{
		on = true;
		// With no imageOn set, the texture the material had at Start is used, so the on phase
		// brings back the original look.
		if(imageOn == null)
			imageOn = renderer.sharedMaterial.mainTexture;
	}

	void Update ()
	{
		timePassed -= Time.deltaTime;
		
		if(timePassed <= 0)
		{
			on = !on;
			if(on)
			{
				timePassed = Random.value * (maxSecsOn - minSecsOn) + minSecsOn;
				UpdateTexture(imageOn);
			}
			else
			{
				timePassed = Random.value * (maxSecsOff - minSecsOff) + minSecsOff;
				UpdateTexture(imageOff);
			}
			NotifyObservers(on);
		}
	}
	
	/// <summary>
	/// Because this writes to sharedMaterial, every renderer using that material changes. A null
	/// texture hides the renderer instead.
	/// </summary>
	void UpdateTexture(Texture tex)
	{
		if(tex!=null)
		{
			if(!renderer.enabled)
				renderer.enabled = true;
				
			renderer.sharedMaterial.mainTexture = tex;
		}
		else
		{
			renderer.enabled = false;
		}
	}
}
