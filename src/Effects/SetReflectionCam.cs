/*
 * Places ReflectionCam as the mirror image of MainCam across WaterPlane, both in play mode and in
 * the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetReflectionCam : MonoBehaviour {

    public Camera MainCam;
    public Camera ReflectionCam;
    public GameObject WaterPlane;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        Ray planeRay = new Ray(MainCam.transform.position, -WaterPlane.transform.up);

        RaycastHit hitPoint;
        hitPoint = new RaycastHit();
        // The ray runs from the main camera along the plane's downward normal, so its hit is the
        // point on the plane straight below the camera. Doubling the offset to that point mirrors
        // the camera position. If nothing is hit, the previous position is kept.
        if (WaterPlane.GetComponent<MeshCollider>().collider.Raycast(planeRay, out hitPoint, Mathf.Infinity))
        {
            ReflectionCam.transform.position = MainCam.transform.position + (hitPoint.point - MainCam.transform.position) * 2;
        }
        // The view direction is mirrored about the plane normal on every frame, whether or not the
        // ray hit.
        ReflectionCam.transform.forward = Vector3.Reflect(MainCam.transform.forward, WaterPlane.transform.up);

	}
}
