using UnityEngine;

public class ActivateDoF : ImageEffectBase {
	
	 
	public float depthFactor;
	
	public float depthFocus;	
	public float depthFocusRange = 0.1f;
	
	// Use this for initialization
	void Start () {
		if (!SystemInfo.supportsImageEffects) {
			enabled= false;
			return;
		}
		
		// An unsupported shader only disables the effect. The depth mode below is still set.
		if (!shader || !shader.isSupported) {
			enabled= false;
		}
		
		// Makes the camera render a depth texture for the shader to read.
		camera.depthTextureMode = DepthTextureMode.Depth;
		
	}
	
	// Update is called once per frame
	void Update () {}
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		
		// Set every frame, so changes made in the inspector show up at once.
		material.SetFloat("_DepthFactor", depthFactor);
		material.SetFloat("_DepthFocus",  depthFocus);
		material.SetFloat("_DepthFocusRange", depthFocusRange);
		
		Graphics.Blit (source, destination, material);
	}
}
