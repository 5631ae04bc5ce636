/*
 * Makes a HeadLookAtMovement look at this component's target every frame, and can hand back the
 * earlier target when this component is disabled.
 */
using UnityEngine;

public class HeadLookSetter : MonoBehaviour {
    public HeadLookAtMovement HeadLookComponent;
    public Transform target;
    public bool resetOnDisable;

    private Transform lastTarget;

	// Use this for initialization
	void Start () {
        lastTarget = HeadLookComponent.objectToLookAt;
	}

    void OnEnable() {
        // The target in force at each enable is kept, so a later disable with resetOnDisable
        // restores that target instead of this one.
        lastTarget = HeadLookComponent.objectToLookAt;
    }

    void OnDisable() {
        if (resetOnDisable) {
            HeadLookComponent.objectToLookAt = lastTarget;
        }
    }
	
	// Update is called once per frame
	void Update () {
        HeadLookComponent.objectToLookAt = target;
	}
}
