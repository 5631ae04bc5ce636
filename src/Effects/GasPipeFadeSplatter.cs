/*
 * Fades every GasPipe material by a watched integer game variable x. The value passed to
 * _MainTranspFade is (VariableMax - x, clamped to 0..VariableMax) / VariableMax, raised to
 * fadePow.
 */
using UnityEngine;
using System.Collections.Generic;

public class GasPipeFadeSplatter : MonoBehaviour {
	
	public List<GameObject> GasPipe;
     public string VariableToWatch;
     public float VariableMax;
     public float fadePow;
	
 	MynosGame mGame;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
 		if(mGame == null)
            mGame = (MynosGame)FindObjectOfType(typeof(MynosGame));
		
        if (mGame != null)
        {
            int currentX = mGame.VariableSystem.GetIntValue(VariableToWatch);
					
 			// For example, VariableMax 10, x 4 and fadePow 2 give (6/10)^2 = 0.36, while any x of
 			// 10 or more gives 0.
 			foreach (GameObject gasPipe in GasPipe)
            	gasPipe.renderer.material.SetFloat("_MainTranspFade", Mathf.Pow((Mathf.Clamp(VariableMax - currentX, 0, VariableMax)) / VariableMax, fadePow));
        }
	}
}
