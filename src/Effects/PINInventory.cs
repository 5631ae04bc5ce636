/*
 * Mirrors a boolean from VariableSystem onto a list of objects every frame. Until a VariableSystem
 * is found, nothing is changed and the lookup is retried each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class PINInventory : MonoBehaviour {

    public List<GameObject> gObjectList;
    public string VarName;
    public bool activateOnTrue = true;
    private VariableSystem varSystem;

	void Start () {
        GetVarSystem();
         
	}
	
	private void GetVarSystem() {
        Object found = FindObjectOfType(typeof(VariableSystem));
        if (found != null) {
            varSystem = (VariableSystem)found;
        }
    }
	
	// Update is called once per frame
	void Update () {
		if (varSystem != null) {
            // When the variable is true, each object is set active to activateOnTrue, otherwise to
            // the opposite. With activateOnTrue false and the variable true, all the objects are
            // hidden.
            if (varSystem.GetBoolValue(VarName)) {
                foreach (GameObject go in gObjectList) {
                    go.SetActive(activateOnTrue);
                }
            } else {
                foreach (GameObject go in gObjectList) {
                    go.SetActive(!activateOnTrue);
                }
            }
        } else {
            GetVarSystem();
        }
	}
}
