/*
 * Changes this GUIText's font to follow the GuiButton on the parent object: activeFont while
 * active, hoverFont while hovered, otherwise the font it had at Start. Start records that font
 * before subscribing, so it is already set when the first notification arrives.
 */
using UnityEngine;

public class ChangeTextColorOnHover : MonoBehaviour, MonoObserver
{
	private GuiButton buttonBeloningTo;
	
	private GuiTextHelper helper;
	private Font baseFont;
	public Font hoverFont;
	public Font activeFont;
	
	public void ObserverUpdate(MonoObservable sender, object data)
	{
		if (sender.gameObject.GetComponent<GuiButton>() != null)
		{
			GuiButton sendingButton = sender.gameObject.GetComponent<GuiButton>();
			
			// Active is checked before hovered, so a pressed button under the cursor shows
			// activeFont.
			if (sendingButton.IsActive())
				gameObject.guiText.font = activeFont;
			else if(sendingButton.IsHovered())
				gameObject.guiText.font = hoverFont;
			else
				gameObject.guiText.font = baseFont;

		}
	}
	
	
	void Start()
	{
		
		helper = GetComponent<GuiTextHelper>();
		// Without a GuiTextHelper the component never subscribes, so the font never changes.
		if(helper == null)
		{
			Debug.LogWarning("Added text color changer to non-text object! " + gameObject.name);
			return;
		}
		baseFont = guiText.font;
		
		// Start throws if this object has no parent.
		buttonBeloningTo = transform.parent.gameObject.GetComponent<GuiButton>();
		if(buttonBeloningTo != null)
			buttonBeloningTo.AddObserver(this);
		else
			Debug.LogError("ERROR: Put a ButtonGuiHelperMover on non-button-GuiTextHelper: " + transform.gameObject.name);
	}
}
