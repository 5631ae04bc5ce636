/*
 * Each frame, raises this object's light intensity by 0.02 while it is below 2, and lowers
 * LightPlane's _MasterTransparency from 0.8 by 0.01. Once the alpha reaches zero the component
 * disables itself, which also stops the light from rising.
 */
using UnityEngine;

public class IncreaseProjectorLight : MonoBehaviour {
	
	public GameObject LightPlane = null;
	public float CurrentAlpha = 0.8f;
	
	// Use this for initialization
	void Start () {
		light.intensity = 0.3f;
		LightPlane.renderer.material.SetFloat("_MasterTransparency",0.8f);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(light.intensity < 2)
		{
			light.intensity += 0.02f;
		}
		
		if(CurrentAlpha > 0)
		{
			CurrentAlpha -= 0.01f;
		}
		else
		{
			this.enabled = false;
		}

		LightPlane.renderer.material.SetFloat("_MasterTransparency",CurrentAlpha);

	}
}
