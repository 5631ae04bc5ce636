/*
 * On each enable, sets fadeObject's _MasterTransparency to 1 and lowers it linearly toward 0 over
 * fadeTime seconds, then disables itself. With fadeTime 4, the value is 0.75 after 1 second.
 */
using UnityEngine;

public class ShaderFadeIn : MonoBehaviour {

    public GameObject fadeObject = null;
    public float fadeTime = 4.0f;
    private float fadeOutStartTime;

	// Use this for initialization
	void Start () {
	}
    void OnEnable() {
        fadeOutStartTime = Time.time;
        fadeObject.renderer.material.SetFloat("_MasterTransparency", 1.0f);
    }
	
	// Update is called once per frame
	void Update () {
        if (Time.time >= fadeOutStartTime + fadeTime) {
            enabled = false;
        } else {
            fadeObject.renderer.material.SetFloat("_MasterTransparency", 1 - ((Time.time - fadeOutStartTime) / fadeTime));
        }
	}
}
