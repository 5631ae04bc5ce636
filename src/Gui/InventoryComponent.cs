using UnityEngine;

/// <summary>
/// The inventory GUI of the inventory entity: open, close, lock its buttons, swap the mouse buttons.
/// </summary>
public abstract class InventoryComponent : MonoBehaviour
{
	public abstract void Open();

	public abstract void Close();

	public abstract void Lock(bool doLock);

	/// <summary>
	/// InventoryMediator passes reverted to its buttons' mouseInverted flag.
	/// </summary>
	public abstract void InvertMouseInput(bool reverted);
}
