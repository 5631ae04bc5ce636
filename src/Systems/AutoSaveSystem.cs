/*
 * Triggers a save every ten minutes of counted play time. While counting, UpdateSystem adds up
 * frame time and, when it reaches the limit, queues SaveGame and TakeScreenshot actions under a
 * timestamp name. Counting starts on a new game or a loaded savegame and follows the PauseGame
 * flag. After each new autosave, the deletion of the one before it is queued, and the new name is
 * stored in PlayerPrefs.
 */
using System;
using System.Globalization;

using UnityEngine;

using Zallelia.Mynos;

public class AutoSaveSystem : MynosSystem
{
	/// <summary>
	/// Minutes; UpdateSystem multiplies by 60, so a save fires after 600 seconds of dt.
	/// </summary>
	private const float minutesToSave = 10.0f;
	
	private float timeSinceLastSave = 0.0f;
	
	private bool counting = false;
	
	private const string autoSaveStateKey = "LastSavedAutoSaveName";
	
	public AutoSaveSystem()
	{ }
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		
		Game.EventManager.RegisterListener(MynosEventType.NewGameStarted, 					new EventManager.EventDelegate(OnStartTimer));
		Game.EventManager.RegisterListener(MynosEventType.SavegameLoaded, 			new EventManager.EventDelegate(OnStartTimer));
		// Both handlers listen to PauseGame: data true stops the count, false resumes it.
		Game.EventManager.RegisterListener(MynosActionType.PauseGame, 		new EventManager.EventDelegate(OnPauseTimer));
		Game.EventManager.RegisterListener(MynosActionType.PauseGame, 		new EventManager.EventDelegate(OnContinueTimer));
	}
	
	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		
		if(counting)
		{
			timeSinceLastSave += dt;
			if(timeSinceLastSave >= minutesToSave * 60)
			{
				// Reset to zero rather than reduced by 600, so any overshoot past the limit is
				// dropped.
				timeSinceLastSave = 0.0f;
				SaveGame(string.Empty);
			}
		}
	}
	
	private void OnStartTimer(MynosEvent e)
	{
		timeSinceLastSave = 0.0f;
		counting = true;
	}
	
	private void OnPauseTimer(MynosEvent e)
	{
		if((bool)e.EventData)
			counting = false;
	}
	
	private void OnContinueTimer(MynosEvent e)
	{
		if(!(bool)e.EventData)
			counting = true;	
	}
	
	private void SaveGame(string savegameName)
	{
		// The argument is replaced by a 14-digit local timestamp; the invariant culture keeps the
		// digits the same in every locale.
		savegameName = DateTime.Now.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
		Game.EventManager.QueueEvent(MynosActionType.SaveGame, savegameName, "AutoSaveSystem.SaveGame");

		// The screenshot sits next to the savegame and shares its name, with ".png".
		string screenshotFilename = SavegameSystem.PathToSavegames + savegameName + ".png";
		Game.EventManager.QueueEvent(MynosActionType.TakeScreenshot, screenshotFilename, "AutoSaveSystem.SaveGame");
		
		// When no earlier autosave name is stored, nothing is deleted.
		string prevSaveName = PlayerPrefs.GetString(autoSaveStateKey);
		if(!prevSaveName.Equals(string.Empty))
		{
			DeleteGame(prevSaveName);
		}
		
		PlayerPrefs.SetString(autoSaveStateKey, savegameName);
	}

	private void DeleteGame(string savegameName)
	{
		Game.EventManager.QueueEvent(MynosActionType.DeleteSavegame, savegameName, "AutoSaveSystem.DeleteGame");
	}
}
