/*
 * Clears the game's HotspotReached flag when this object starts and sets it again when the object
 * is destroyed.
 */
using UnityEngine;

public class HotspotReachedDeactivator : MonoBehaviour {

    private MynosGame game;
    
    // Use this for initialization
	void Start () {

        game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
        game.HotspotReached = false;

	}

    void OnDestroy() {
        game.HotspotReached = true;
    }


}
