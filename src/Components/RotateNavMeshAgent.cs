using UnityEngine;

/// <summary>
/// NavMesh agent rotating script, to rotate a character on 3D NavMeshes with terrains and steep rocks
/// </summary>
public class RotateNavMeshAgent : MonoBehaviour {
	public bool rotateOnNavMesh = false;
	public bool invertXRotation = false;
	public bool invertZRotation = false;
	public bool resetRotationByOnEnable = true;
	public string childName = "Visualization";

	private Collider navMeshCollider;

    private Vector3 initialRotation = new Vector3();
    private Vector3 startUpVector;

	void Start () {
		//get only the rotation of the character got from alcatraz by resetting the rest to identity
		float yRotation = transform.rotation.eulerAngles.y;
		// Turning back by the heading, reading the angles and turning forward again leaves the
		// transform unchanged but captures only its x and z tilt.
		transform.Rotate(0,-yRotation,0);
		initialRotation = transform.rotation.eulerAngles;
		transform.Rotate(0, yRotation, 0);

		
		// The NavMesh object and every child except the depth check plane get the tag, so the
		// downward raycast in LateUpdate aligns only to them.
		if(GameObject.Find("NavMesh") != null) {
			//automated convention based tag setting by naming convention
			foreach(Transform tf in GameObject.Find("NavMesh").transform) {
				if(tf.name != "Depth Check Plane") {
					tf.tag = "NavMeshTag";
				}
			}
			GameObject.Find("NavMesh").tag = "NavMeshTag";
		}
		
		startUpVector = transform.up.normalized;
	}

	/// <summary>
	/// Unity calls OnEnable before Start on the first enable, so Start's startUpVector overrides
	/// this one then; later enables refresh it only when resetRotationByOnEnable is set.
	/// </summary>
	void OnEnable() {
		//get only the rotation of the character got from alcatraz by resetting the rest to identity
		float yRotation = transform.rotation.eulerAngles.y;
		transform.Rotate(0, -yRotation, 0);
		initialRotation = transform.rotation.eulerAngles;
		transform.Rotate(0, yRotation, 0);
		
		if(GameObject.Find("NavMesh") != null) {
			//automated convention based tag setting by naming convention
			foreach(Transform tf in GameObject.Find("NavMesh").transform) {
				if(tf.name != "Depth Check Plane") {
					tf.tag = "NavMeshTag";
				}
			}
			GameObject.Find("NavMesh").tag = "NavMeshTag";
		}

		if(resetRotationByOnEnable) {
			startUpVector = transform.up.normalized;
		}
	}

	void LateUpdate () {
		if(rotateOnNavMesh) {
			RaycastHit[] hits;
			Ray ray = new Ray(transform.position, (new Vector3(0,-1,0)));
			// Every tagged hit calls SetRotation, so when several surfaces lie below, the last hit
			// in the array decides.
			hits = Physics.RaycastAll(ray, Mathf.Infinity);
			foreach(RaycastHit hit in hits) {
				if(hit.transform.tag == "NavMeshTag") {
					//apply rotation by normal on own y rotation
					if(hit.normal.y != 0) {
						// Only upward normals whose y is at least |x| and |z| pass, which keeps
						// both ratios within [-1, 1] for Asin. Example: normal (0.5, 0.866, 0)
						// gives asin(0.577), about 35.3 degrees around z.
						if(hit.normal.y >= Mathf.Abs(hit.normal.z)) {
							if(hit.normal.y >= Mathf.Abs(hit.normal.x)) {
								Vector3 calculateRotation = new Vector3(Mathf.Asin(hit.normal.z / hit.normal.y), 0, Mathf.Asin(hit.normal.x / hit.normal.y));
								if(invertXRotation) {
									calculateRotation.x *= -1;
								}
								if(invertZRotation) {
									calculateRotation.z *= -1;
								}
								SetRotation(calculateRotation * Mathf.Rad2Deg);
							}
						}
					}
				}
			}
		}
		else {
			// The double cross product projects the parent's forward onto the plane normal to
			// startUpVector, so the child turns with the heading but stays upright.
			getVisTransform().rotation = Quaternion.LookRotation(Vector3.Cross(startUpVector, Vector3.Cross(this.transform.forward.normalized, startUpVector)), startUpVector);
		}
	}

	/// <summary>
	/// Needs at least one child, since GetChild(0) is the fallback; if several names contain
	/// childName, the last one wins.
	/// </summary>
	private Transform getVisTransform() {
		if(childName == string.Empty) {
			childName = "Visualization";
		}

		//if none of the implicitCharacters per convention is used, then use the top (0) element as child 
		Transform childTransform = transform.GetChild(0);
		
		foreach(Transform t in transform) {
			if(t.name.Contains(childName)) {
				childTransform =  t;
			}
		}

        return childTransform;
	}
	private void SetRotation(Vector3 rotation) {

		if(childName == string.Empty) {
			childName = "Visualization";
		}

		//if none of the implicitCharacters per convention is used, then use the top (0) element as child 
		Transform childTransform = transform.GetChild(0);

        foreach(Transform t in transform) {
            if(t.name.Contains(childName)) {
                childTransform =  t;
            }
        }

		// The parent's heading is removed first so the tilt applies along world-aligned x and z,
		// then the heading goes back on top.
		childTransform.localRotation = Quaternion.Euler(0, -transform.rotation.eulerAngles.y, 0);
		childTransform.Rotate(rotation);
		childTransform.Rotate(0, transform.rotation.eulerAngles.y, 0);
	}
}
