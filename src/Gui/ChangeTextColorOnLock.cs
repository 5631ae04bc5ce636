/*
 * Checks the parent GuiButton's IsLocked every frame. It shows LockFont while locked and the font
 * captured at Start otherwise.
 */
using UnityEngine;

class ChangeTextColorOnLock : MonoBehaviour
{
	public UnityEngine.Font LockFont;

	private UnityEngine.Font standardFont;

	private bool currenLockState;

	private GuiButton button;

	void Start()
	{
		standardFont = this.guiText.font;
		button = transform.parent.gameObject.GetComponent<GuiButton>();
	}

	public void Update()
	{
		// The font is only written when the state changes. currenLockState starts false, so a
		// button that starts unlocked causes no write.
		if(currenLockState != button.IsLocked)
		{
			currenLockState = button.IsLocked;
			if(currenLockState)
			{
				this.guiText.font = LockFont;
			}
			else
			{
				this.guiText.font = standardFont;
			}
		}
	}

}
