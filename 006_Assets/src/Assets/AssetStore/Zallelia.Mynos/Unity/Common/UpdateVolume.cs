using UnityEngine;

public class UpdateVolume : MonoBehaviour
{
	public string volumenAction;
	
	MynosGame game;
	
	float oldValue;
	
	// Use this for initialization
	void Start ()
	{
		game = (MynosGame) GameObject.Find("GamePrefab").GetComponent<MynosGame>();
	}
	
	void Update () {
	}
}
