/*
 * Shifts the horizontal screen-percent position of this object's GuiHelper while the parent
 * GuiButton is active or hovered. Otherwise it returns the position to the value read at Start.
 */
using UnityEngine;

public class MoveGuiHelperOnHover : MonoBehaviour, MonoObserver
{
	public float hoverMovement = 10;
	public float activeMovement = 5;
	
	private GuiButton buttonBeloningTo;
	
	private float basePosition;
	private GuiHelper helper;
	
	public void ObserverUpdate(MonoObservable sender, object data)
	{
		if (sender.gameObject.GetComponent<GuiButton>() != null)
		{
			GuiButton sendingButton = sender.gameObject.GetComponent<GuiButton>();
			
			// With the defaults and a base of 20, an active button gives 25, a hovered one gives
			// 30, and neither gives 20.
			if(sendingButton.IsActive())
			{
				helper.xPosInScreenPercent = basePosition + activeMovement;
			}
			else if(sendingButton.IsHovered())
			{
				helper.xPosInScreenPercent = basePosition + hoverMovement;
			}
			else
			{
				helper.xPosInScreenPercent = basePosition;
			}
		}
	}
	
	
	void Start()
	{
		helper = GetComponent<GuiHelper>();
		// The base is read only once, so other changes to xPosInScreenPercent are overwritten by
		// the next notification.
		basePosition = helper.xPosInScreenPercent;
		
		buttonBeloningTo = transform.parent.gameObject.GetComponent<GuiButton>();
		if(buttonBeloningTo != null)
			buttonBeloningTo.AddObserver(this);
		else
			Debug.LogError("ERROR: Put a ButtonGuiHelperMover on non-button-GuiHelper: " + transform.gameObject.name);
	}
}
