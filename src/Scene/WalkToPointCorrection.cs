using UnityEngine;

/// <summary>
/// WalkToPoint corrections on the 3D-NavMesh for not hitting point correctly
/// </summary>
public class WalkToPointCorrection : MonoBehaviour {

	public bool autoPositionToNavMesh = true;
	public GameObject navMesh = null;
	private Vector3 navMeshStartPosition;

	/// <summary>
	/// Should be attached to the event prefab of walk to point event.
	/// As it is not the height-axis aligned x-z-coordinate system navmesh 
	/// is, the navmesh has to be taken as root node system for Y-values
	/// directly (raycast) or indirectly (manually dragged in position) to adjust the pointed height
	/// </summary>
	private Vector3 ownStartPosition;
	
	void Start() {
		if (navMesh == null) {
			navMesh = GameObject.Find("NavMesh");
		}
		if(navMesh != null) {
			navMeshStartPosition = navMesh.transform.position;
		}
		// Rays always start from this first position, so the 0.8 drop never accumulates across
		// frames.
		ownStartPosition = transform.position;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void LateUpdate() {
		// The navmesh is searched by name every frame until one exists.
		if(navMesh == null) {
			navMesh = GameObject.Find("NavMesh");
			if(navMesh != null) {
				navMeshStartPosition = navMesh.transform.position;
			}
		}

		if(navMesh != null) {

			//adjust collider meshes to avoid bugs
			if(autoPositionToNavMesh) { 
				// Collider.Raycast needs a collider on the navmesh.
				if(navMesh.collider == null) {
					navMesh.AddComponent<MeshCollider>();
				}
				
				//rotation into depth and to the walkable mesh
				RaycastHit hit;
				hit = new RaycastHit();
				// First cast upward from one unit below; if the surface is not above, cast
				// downward from one unit above.
				Ray ray = new Ray(ownStartPosition - new Vector3(0,1,0), new Vector3(0,1,0));
				
				if(navMesh.collider.Raycast(ray, out hit, Mathf.Infinity)) {
					transform.position = hit.point - new Vector3(0, .8f, 0);
				}
				else {
					ray = new Ray(ownStartPosition + new Vector3(0,1,0), new Vector3(0,-1,0));
					if(navMesh.collider.Raycast(ray, out hit, Mathf.Infinity)) {
						transform.position = hit.point - new Vector3(0, .8f, 0);
					}
				}
			}
			else {
				// Without raycasting, follow how far the navmesh has moved since it was found.
				transform.position = ownStartPosition + (navMesh.transform.position - navMeshStartPosition);
			}
		}
	}
}
