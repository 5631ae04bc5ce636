/*
 * Moves this object's local x and y away from a base position according to the GuiButton's state:
 * the active offset, the hover offset, or no offset; z is kept. Each frame, Update works out the
 * base again from the current position minus the offset now applied. If something else moves the
 * object, the offsets follow it instead of snapping it back.
 */
using UnityEngine;

public class MoveGameObjectOnHover : MonoBehaviour, MonoObserver
{
	public float hoverMovementX = 10;
	public float hoverMovementY;
	public float activeMovementX = 5;
	public float activeMovementY;
	/// <summary>
	/// Must be assigned before Start, which subscribes to it.
	/// </summary>
	public GuiButton buttonBeloningTo;
	
	private Vector2 basePosition;
	private bool isHovered;
	private bool isActive;

	
	public void ObserverUpdate(MonoObservable sender, object data)
	{
		if (sender.gameObject.GetComponent<GuiButton>() != null)
		{
			GuiButton sendingButton = sender.gameObject.GetComponent<GuiButton>();
			
			float z = transform.localPosition.z;

			if(sendingButton.IsActive())
			{
				transform.localPosition = new Vector3(
					basePosition.x + activeMovementX, 
					basePosition.y + activeMovementY,
					z);
				// These flags record which offset is applied, so Update can subtract it.
				isHovered = false;
				isActive = true;
			}
			else if(sendingButton.IsHovered())
			{
				transform.localPosition = new Vector3(
					basePosition.x + hoverMovementX, 
					basePosition.y + hoverMovementY,
					z);
				isHovered = true;
				isActive = false;
			}
			else
			{
				transform.localPosition = new Vector3(
					basePosition.x,
					basePosition.y,
					z);
				isHovered = false;
				isActive = false;
			}
		}
	}
	
	
	void Start()
	{
		Vector3 location = transform.localPosition;
		basePosition = new Vector2(location.x, location.y);
		
		
		buttonBeloningTo.AddObserver(this);

	}

	void Update()
	{
		Vector3 location = transform.localPosition;
		if(!isHovered && !isActive)
		{
			// For example, at x 110 while hovered with hoverMovementX 10, the base becomes 100, so
			// un-hovering returns the object to 100.
			basePosition = new Vector2(location.x, location.y);
		}else if(isHovered)
		{
			basePosition = new Vector2(location.x- hoverMovementX, location.y- hoverMovementY);
		}
		else if(isActive)
		{
			basePosition = new Vector2(location.x- activeMovementX, location.y- activeMovementY);
		}
	}
}
