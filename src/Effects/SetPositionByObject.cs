using UnityEngine;

public class SetPositionByObject : MonoBehaviour {
	public GameObject toFollow;
	private Vector3 Diff;
    
	// Use this for initialization
	void Start () {
		Diff = transform.position - toFollow.transform.position;
	}
    
    /// <summary>
    /// Recaptures the offset on each enable, so following resumes from the current position.
    /// </summary>
    void OnEnable() {
        Diff = transform.position - toFollow.transform.position;
    }

	
	// Update is called once per frame
	void Update () {
			transform.position = toFollow.transform.position + Diff;
	}
}
