/*
 * Plays one radial blur and brightness pulse on this renderer's material over fadeTime seconds,
 * then disables itself. HealthEffect writes nothing to the material while this component is
 * enabled.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
	public Shader shader = null;
	
	public float fadeTime = 2f;
	public float maxBlur = 0.1f;
	public float minBlur = 0f;
	
	
	public float minBright = 1.0f;
	public float maxBright = 3f;
	
	
	private float runnedTime = 0;
	private float blurDelta;
	private float currentBlur;
	
	private float brightDelta;
	private float currentBright;
	
	

	// Use this for initialization
	void Start () {
        runnedTime = 0f;
        blurDelta = maxBlur - minBlur;
        brightDelta = maxBright - minBright;

	}
	
	// Update is called once per frame
	void Update () {
        
        runnedTime += Time.deltaTime;
        
        // The first half climbs to halfway between min and max. With the defaults, blur is 0.05
        // and bright 2 at 1 second. The second half subtracts from those stored values at the same
        // rate, reaching the minimum at fadeTime.
        if (runnedTime < fadeTime / 2) {
            currentBlur = minBlur + blurDelta * (runnedTime / fadeTime);
            currentBright = minBright + brightDelta * (runnedTime / fadeTime);
            renderer.material.SetFloat("radial_blur", currentBlur);
            renderer.material.SetFloat("radial_bright", currentBright);
        } else {
            renderer.material.SetFloat("radial_blur", currentBlur -  blurDelta * ((runnedTime - fadeTime / 2) / fadeTime));
            renderer.material.SetFloat("radial_bright", currentBright - brightDelta * ((runnedTime - fadeTime / 2) / fadeTime));
        }
        // Resetting the timer before disabling means that each later enable replays the pulse from
        // its start.
        if (runnedTime > fadeTime) {
            renderer.material.SetFloat("radial_blur", minBlur);
            renderer.material.SetFloat("radial_bright", minBright);
                runnedTime = 0;
            this.enabled = false;
        }
		
	}
}
