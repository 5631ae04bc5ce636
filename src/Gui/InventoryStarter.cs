using UnityEngine;

/// <summary>
/// Script for the inventory to implement a [PreExecutionOrder] as it is not
/// possible to set the preexecution order of non-MainThread MonoBehaviours as of now.
/// </summary>
public class InventoryStarter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GameObject inventoryObj = GameObject.Find("Inventory");
		
		// Throws if no active GameObject named Inventory exists or it has no InventoryMediator.
		inventoryObj.GetComponent<InventoryMediator>().Initialize();
	}
	
	void Update ()
	{
		// Skips frames while no instance exists.
		if(InventoryMediator.getInstance() != null)
		{
			InventoryMediator.getInstance().OnUpdate();
		}
	}
}
