/*
 * On each enable, raises fadeObject's _MasterTransparency linearly from 0 toward 1 over fadeTime
 * seconds. After that it deactivates fadeObject and disables itself.
 */
using UnityEngine;

public class ShaderFadeOut : MonoBehaviour 
{
	public GameObject fadeObject = null;
	public float fadeTime = 4f;
    private float fadeOutStartTime;
	

	// Use this for initialization

	void Start () {
				
	}
	
    void OnEnable() {
        fadeOutStartTime = Time.time;
    }
	
	// Update is called once per frame
	void Update () {
		
		// With fadeTime 4, the value is 0.75 at 3 seconds. At 4 seconds the object is switched off
		// instead of being written.
		if(Time.time >= fadeOutStartTime + fadeTime)
		{
            enabled = false;
            fadeObject.SetActive(false);
				
		}
		else
            fadeObject.renderer.material.SetFloat("_MasterTransparency", (Time.time - fadeOutStartTime) / fadeTime);
		
		
	}
}
