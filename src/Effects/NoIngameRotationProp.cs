/*
 * Keeps the first child at the world rotation it had at start, however this object turns. Start
 * also moves this object's scale onto the child.
 */
using UnityEngine;

public class NoIngameRotationProp : MonoBehaviour {

	private Vector3 startRotationChild = new Vector3(0,0,0);

	// Use this for initialization
	void Start () {
		startRotationChild = gameObject.transform.GetChild(0).rotation.eulerAngles;
		
		// The child's world scale is copied before the parent's local scale is reset to one,
		// because the child's lossyScale still includes the parent's scale at that point.
		gameObject.transform.GetChild(0).localScale = gameObject.transform.GetChild(0).lossyScale;
		gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		gameObject.transform.GetChild(0).rotation = Quaternion.Euler(startRotationChild);
	}
}
