using UnityEngine;

public class BlinkingHalo : MonoBehaviour {
		
	public GameObject rotatingObject;
	public Light lightWithHalo;
	
	public float maxIntenseAngle = 100;
	public float angleRange = 100f;
	public float intensityMax = 1f;
	public float intensityMinSmooth = 0.2f; // Light bleed
	public float rangeMax = 20f; // The lights actual range
	public float pow = 3f; // Finetune
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// eulerAngles.y lies in [0, 360). The difference is taken as is, without wrapping.
		var angleDist = Mathf.Abs(maxIntenseAngle - rotatingObject.transform.localRotation.eulerAngles.y);
		float range = angleRange/2f;
		// Outside the range the light keeps whatever intensity and range it last had.
		if(angleDist <= range) { // Inside Range (y-axis)
		
			// With angleRange 100 and angleDist 25: t = 0.5 and 0.5³ = 0.125. Intensity is 0.125 ×
			// 0.8 + 0.5 × 0.2 = 0.2, and range is 0.125 × 20 = 2.5.
			var normAngleDist = Mathf.Pow(1f - (angleDist / range), pow);
			lightWithHalo.intensity = normAngleDist * (intensityMax - intensityMinSmooth) + (1f - (angleDist / range)) * intensityMinSmooth;
			lightWithHalo.range = normAngleDist * rangeMax;
			
			
		} 
	}
}
