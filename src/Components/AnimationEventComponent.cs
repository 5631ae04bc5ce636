/*
 * Forwards animation events to the game's event queue. Start finds the game and the parent's
 * entity ID, and each event string of the form name#frame is parsed and queued as
 * AnimationFrameReached.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;

public class AnimationEventComponent : MonoBehaviour
{
	MynosGame game;
	int playerID = -1;
		
	void Start ()
	{
		game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
		playerID = transform.parent.gameObject.GetComponent<EntityComponent>().EntityId;
	}

	public void OnAnimationEvent(string animAndFrame)
	{
		// The string needs a '#' followed by an integer, otherwise indexing or int.Parse throws.
		string[] splittedString = animAndFrame.Split('#');
		
		SetRandomIntActionData setRandomIntActionData = new SetRandomIntActionData ();
		setRandomIntActionData.VariableName += splittedString [0];
		setRandomIntActionData.MinimumValue = int.Parse(splittedString [1]);
		setRandomIntActionData.MaximumValue = playerID;
		
		game.EventManager.QueueEvent (MynosEventType.AnimationFrameReached, setRandomIntActionData);
	}
}
