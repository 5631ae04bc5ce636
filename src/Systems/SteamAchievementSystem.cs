using UnityEngine;
using Zallelia.Ecosystems.Steam;
using Zallelia.Utilities;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

/// <summary>
/// Forwards achievement events to Steam. If Steam cannot be initialised at startup, the application
/// quits instead of running without it.
/// </summary>
public class SteamAchievementSystem : MynosSystem
{

	private static readonly float SteamSyncRetryDelay = 10.0f;

	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		if (!LazySingleton<SteamAPI>.Instance.InitSteam()) {
			Debug.LogError("InitSteam failed => Quit");
			Application.Quit();
		} else {
			
			Debug.Log("Steam Initialized");
			
			StartCoroutine(WaitForSteam());
		}
		
		//Register myself to listen when an achivemnt should be obtained
		Game.EventManager.RegisterListener(MynosActionType.AddAchievement, OnAchievementObtained);
		Game.EventManager.RegisterListener(MynosActionType.ClearAchievements, OnClearAchievements);
	}

	public override void UpdateSystem(float dt)
	{
	}

	/// <summary>
	/// Runs as a coroutine so startup is not blocked. It polls every SteamSyncRetryDelay seconds
	/// (10 s) and ends once Steam reports achievements.
	/// </summary>
	System.Collections.IEnumerator WaitForSteam()
	{
		while (true) {
			// Wait state until steam is ready:

			// if Steam is connected and we're getting achievements, we are done
			if (LazySingleton<SteamAPI>.Instance.HasAchievements()) {
				yield break;
			}
			
			// Reconnect to Steam and pull in the player's achievement data. 
			// This is needed to init the engine and sync any potential discrepancies between the engine and Steam
			// If Steam is uninitialized in the first place, try periodically since the we may be behind on
			// patches and do not know where to find the bleeding-edge steam lib
			if (!LazySingleton<SteamAPI>.Instance.RequestStats()) {
			}
			
			yield return new WaitForSeconds(SteamSyncRetryDelay);
		}
	}

	private void OnAchievementObtained(MynosEvent e)
	{
		// The payload may be an AchievementData or a bare id string. Any other type throws
		// InvalidCastException.
		string achievementID = e.EventData is AchievementData ? ((AchievementData)e.EventData).AchievementId : (string)e.EventData;
		LazySingleton<SteamAPI>.Instance.SetAchievement(achievementID);
	}
	

	private void OnClearAchievements(MynosEvent e)
	{
		
		LazySingleton<SteamAPI>.Instance.ResetAllStats();
		Debug.LogWarning("Steam stuff resetted!");
	}

	/// <summary>
	/// Shuts Steam down when the application quits.
	/// </summary>
	void OnApplicationQuit()
	{
		// Shuts Steam down only if it was initialised, so a failed start does not trigger a
		// shutdown call.
		if (LazySingleton<SteamAPI>.Instance.IsInitialized())
			LazySingleton<SteamAPI>.Instance.ShutdownSteam();
	}
	
}
