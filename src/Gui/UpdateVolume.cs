/*
 * Whenever the slider's value changes, queues the event named by volumenAction with the new value.
 */
using UnityEngine;
using Zallelia.Mynos;

public class UpdateVolume : MonoBehaviour
{
	public string volumenAction;
	
	MynosGame game;
	
	/// <summary>
	/// Starts at 0, so a slider that starts at 0 queues nothing until it moves.
	/// </summary>
	float oldValue;
	
	// Use this for initialization
	void Start ()
	{
		game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
	}
	
	void Update () {
		float value = GetComponent<GuiSlider>().sliderValue;
		if (value != oldValue)
		{
			// volumenAction must exactly match a MynosActionType name, or Enum.Parse throws.
			game.EventManager.QueueEvent((MynosActionType)System.Enum.Parse(typeof(MynosActionType), volumenAction), value);
			oldValue = value;
		}
	}
}
