/*
 * Flickers a light around a base level that changes per picture. At intervals a new base intensity
 * is chosen, every flickeringSpeed seconds a new target is chosen around that base, and each frame
 * the intensity eases toward the current target.
 */
using UnityEngine;

public class TVLightFlickering : MonoBehaviour {

    public Light flickeringLight;
    public float flickeringSpeed;
    public float flickeringRange;
    public float pictureChangeTime;
    public float pictureChangeRange;
    public float pictureFlickeringRange;
    public float smoothSpeed;

    private float startIntensity;
    private float nextPicture;
    private float nextLightTarget;
    private float currentPictureLight;
    private float currentLightTarget;

	// Use this for initialization
	void Start () {
        startIntensity = flickeringLight.intensity;
        // nextLightTarget starts at 0, so a light target is picked on the first frame.
        nextPicture = Time.timeSinceLevelLoad;
	}
	
	// Update is called once per frame
	void Update () {
        if (Time.timeSinceLevelLoad > nextPicture) {
            // Random.value lies in 0 to 1, so its sine lies between 0 and about 0.84. The interval
            // therefore runs from pictureChangeTime to about pictureChangeTime plus 0.84 times
            // pictureChangeRange.
            nextPicture = Time.timeSinceLevelLoad +
                pictureChangeTime +
                pictureChangeRange * Mathf.Sin(Random.value);
            // The same sine makes the base at least startIntensity, up to about 0.84 times
            // pictureFlickeringRange above it.
            currentPictureLight = startIntensity + pictureFlickeringRange * Mathf.Sin(Random.value);
        }
        if (Time.timeSinceLevelLoad > nextLightTarget) {
            nextLightTarget = Time.timeSinceLevelLoad +
                        flickeringSpeed;
            // The sine of a time-scaled random value can be negative, so targets fall on both
            // sides of the picture base.
            currentLightTarget = currentPictureLight +
                            flickeringRange * Mathf.Sin(Time.timeSinceLevelLoad * Random.value);

        }
        // Each frame closes smoothSpeed times deltaTime of the gap. For example, smoothSpeed 5 at
        // 0.02 seconds per frame moves the intensity 10 percent of the way to the target.
        flickeringLight.intensity -= smoothSpeed * (flickeringLight.intensity - currentLightTarget) * Time.deltaTime;
	}
}
