using UnityEngine;
using System.Collections.Generic;

public class LoadingScreenSelection : MonoBehaviour {

    public List<GameObject> loadingScreens;

	// Use this for initialization
	void Start () {
        // The int overload excludes the maximum, so every screen can be picked.
        int selected = Random.Range(0, loadingScreens.Count);
        foreach (GameObject go in loadingScreens) {
            go.SetActive(false);
        }
        loadingScreens[selected].SetActive(true);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
