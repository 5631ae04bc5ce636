/*
 * Crossfades the textures on each listed object's material according to an integer variable from
 * VariableSystem. The VariableSystem lookup is retried each frame until one is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class JoePainFade : MonoBehaviour 
{
    public List<GameObject> joeMaterials;
    public Texture2D JoeFine;
    public Texture2D JoeHurt1;
    public Texture2D JoeHurt2;
    public string VarName;
    
    private VariableSystem varSystem;

	// Use this for initialization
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
	void Update ()
    {
        if (varSystem != null) {
            int varValue = varSystem.GetIntValue(VarName);
            // A value of 4 blends JoeFine into JoeHurt1 at 0.4, and 15 blends JoeHurt1 into
            // JoeHurt2 at 0.5. Values of 20 or more clamp to 1. Negative values take the else
            // branch and clamp to 0, showing JoeHurt1.
            if (varValue >= 0 && varValue < 10) { //fine -> hurt1
                setMaterials(JoeFine, JoeHurt1, Mathf.Clamp(varValue, 0, 10) / 10.0f);
                
            } else { // hurt1 -> hurt2
                setMaterials(JoeHurt1, JoeHurt2, Mathf.Clamp(varValue - 10, 0, 10) / 10.0f);
            }
        } else {
            GetVarSystem();
        }
    }

    /// <summary>
    /// Both textures and the fade amount are written to every listed object each frame, so all of
    /// them stay in the same state.
    /// </summary>
    private void setMaterials(Texture2D tex1, Texture2D tex2, float fadeValue) {
        foreach (GameObject go in joeMaterials) {
            go.renderer.material.SetTexture("_MainTex", tex1);
            go.renderer.material.SetTexture("_SecondTex", tex2);
            go.renderer.material.SetFloat("_MainTranspFade", fadeValue);
        }
    }
}
