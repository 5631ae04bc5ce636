using UnityEngine;

/// <summary>
/// The menu of the menu entity, as MenuSystem opens and closes it: the main page, the load/save page or the options.
/// </summary>
public abstract class MenuComponent : MonoBehaviour
{
	public abstract void Open();

	public abstract void OpenLoadSave();

	public abstract void OpenOptions();

	/// <summary>
	/// Fades out whichever page was opened last.
	/// </summary>
	public abstract void Close();
}
