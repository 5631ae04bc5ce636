/*
 * Loads Unity asset bundles from files under the game's data folder, stores them by a string key,
 * and answers asset lookups by searching every loaded bundle. A fixed set of global bundles loads
 * at start-up. A ChangeScene action loads the scene's own bundles plus the dependencies listed by
 * AssetOverviewComponent, then queues SceneAssetsLoaded. SceneChanged then unloads bundles kept
 * for the scene before that were not loaded again and are not global, and rotates two key lists
 * that record what each scene loaded. A voice language change drops every bundle whose key
 * contains "Voice" and loads the voice bundles again in the new language.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zallelia.Mynos;


public class AssetBundleSystem : MynosSystem, IAssetSystem
{
	/// <summary>
	/// Bundles by key. LoadBundleDirectly adds a key only once and never replaces a stored bundle,
	/// so a second load under the same key keeps the first bundle.
	/// </summary>
	private Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Keys requested since SceneChanged was last handled. A key is added even when its bundle was
	/// already stored, which marks it as still needed, and the list can hold duplicates.
	/// </summary>
	private List<string> bundlesLoadedInCurrentScene = new List<string>();
	/// <summary>
	/// Keys from the scene before the current one; these are the only ones OnSceneChanged considers
	/// for unloading.
	/// </summary>
	private List<string> bundlesLoadedInPreviousScene = new List<string>();
	
	/// <summary>
	/// Set only in OnSceneChanged. OnChangeScene compares against it, so asking again for the scene
	/// already in place loads nothing.
	/// </summary>
	private string lastSceneToLoad = string.Empty;
	
	public AssetBundleSystem()
	{}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		
		Game.EventManager.RegisterListener(MynosActionType.ChangeScene, new EventManager.EventDelegate(OnChangeScene));
		Game.EventManager.RegisterListener(MynosEventType.SceneChanged, new EventManager.EventDelegate(OnSceneChanged));
		Game.EventManager.RegisterListener(MynosEventType.VoiceLanguageChanged, new EventManager.EventDelegate(this.OnVoiceLanguageChanged));
		
		// Listeners are registered before the global bundles load.
		LoadGlobalBundles();
	}
	
	private void LoadGlobalBundles()
	{
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Inventory/" + Game.VoiceLanguage + ".Unity3d", "InventoryVoiceFiles");
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Voice/INV/" + Game.VoiceLanguage + ".Unity3d", "VoiceINV");
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/SFX/generic.Unity3d", "GenericSFX");
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/SFX/User Interface.Unity3d", "UISFX");
		LoadAssetBundle(Application.dataPath + "/GameData/Textures/Alcatraz/Global.Unity3d", "GlobalTextures");
		
		// Both lists are cleared after the global loads so the global keys never become unload
		// candidates; isGlobalBundle protects them a second time.
		bundlesLoadedInCurrentScene.Clear();
		bundlesLoadedInPreviousScene.Clear();
	}
	
	private void LoadAssetBundle(string path, string bundleKey)
	{
		LoadBundleDirectly(path, bundleKey);
	}

	private void LoadBundleDirectly(string path, string assetBundleKey)
	{
		while(!Caching.ready)
			;
		
		if(!File.Exists(path))
		{
			Debug.LogError("Asset bundle does not exist! " + path);
			return;
		}

		WWW www = new WWW("file://./" + path);
		while(!www.isDone)
			;
		
		if(www.error != null)
		{
			Game.LogSystem.Error("Error in loading asset bundle from " + path + "\n"
			                                                   			+ www.error);
		}
		else
		{
			try
			{
				// If the key is already stored, the bundle just read is not kept, but the key is
				// still recorded for the current scene.
				if(!loadedBundles.ContainsKey(assetBundleKey))
				{
					loadedBundles.Add(assetBundleKey, www.assetBundle);
				}
				
				bundlesLoadedInCurrentScene.Add(assetBundleKey);
				
				Debug.LogWarning("Loading Bundle: " + assetBundleKey);
			}
			catch(Exception e)
			{
				Debug.LogError("Error in loading asset bundle " + path + "\n" + e.ToString());
			}
		}
		
		// Disposed on both the error path and the success path.
		www.Dispose();
	}
	
	/// <summary>
	/// Coroutine form of the load. Path and key come in an object array (index 0, index 1), and it
	/// yields instead of blocking. Unlike LoadBundleDirectly, it replaces a stored bundle under the
	/// same key after calling Unload(true) on it.
	/// </summary>
	private IEnumerator LoadBundle(object[] parameters)
	{
		string path                 = parameters[0] as string;
		string assetBundleKey       = parameters[1] as string;
		
		while(!Caching.ready)
			yield return null;
		
		WWW www = new WWW("file://./" + path);
		yield return www;

		if(www.error != null)
		{
			Game.LogSystem.Error("Error in loading asset bundle from " + path + "\n"
			                                                   			+ www.error);
		}
		else
		{
			if(loadedBundles.ContainsKey(assetBundleKey))
			{
				if(loadedBundles[assetBundleKey] != null)
					loadedBundles[assetBundleKey].Unload(true);
				
				loadedBundles[assetBundleKey] = www.assetBundle;
			}
			else
			{
				loadedBundles.Add(assetBundleKey, www.assetBundle);
			}
			
			Debug.LogWarning("Loading Bundle: " + assetBundleKey);
		}
		
		www.Dispose();
	}
	
	#region IAssetSystem
	public UnityEngine.Object LoadAssetByName(string name)
	{
		// Removes every "<language>/" part so that language-prefixed names match bundle contents;
		// with language "en", "Dialogues/en/line1" becomes "Dialogues/line1".
		name = name.Replace(Game.VoiceLanguage + "/", string.Empty);
		
		Debug.LogWarning("looking up: " + name);
		// Returns from the first bundle that contains the name, in dictionary enumeration order,
		// or null if none does.
		foreach(AssetBundle assetBundle in loadedBundles.Values)
		{
			if(assetBundle != null && assetBundle.Contains(name))
			{
				return assetBundle.Load(name);
			}
		}
		
		return null;
	}
	
	public void FreeAsset(UnityEngine.Object asset)
	{
	}
	#endregion
	
	private void OnChangeScene(MynosEvent e)
	{		
		string sceneName = e.EventData as string;

		if(!lastSceneToLoad.Equals(sceneName))
		{
			LoadSceneStuffWithDependencies(sceneName);
		}

		// Queued even when nothing was loaded because the scene is the same as before.
		Game.EventManager.QueueEvent(MynosEventType.SceneAssetsLoaded, sceneName, "AssetBundleSystem.OnChangeScene");
	}
	
	/// <summary>
	/// The scene's own four bundles load first, then the voice, SFX and music bundles of dependent
	/// scenes. Keys share the kind prefix, so a dependency that names the scene itself hits an
	/// existing key and is not stored again.
	/// </summary>
	private void LoadSceneStuffWithDependencies(string sceneName)
	{
		LoadSceneStuff(sceneName);
		
		AssetOverviewComponent assetOverview = Game.GetComponent<AssetOverviewComponent>();
		// Without the component, only the scene's own bundles load.
		if(assetOverview != null)
		{
			AssetOverviewComponent.SceneAssetDependency sceneDependency = assetOverview.Get(sceneName);
			if(sceneDependency != null)
			{
				foreach(string voiceSceneName in sceneDependency.VoiceAssetScenes)
				{
					LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Voice/" + voiceSceneName + "/" + Game.VoiceLanguage + ".unity3d", "Voice" + voiceSceneName);
				}
				
				foreach(string sfxSceneName in sceneDependency.EffectAssetScenes)
				{
					LoadAssetBundle(Application.dataPath + "/GameData/Sounds/SFX/" + sfxSceneName + ".unity3d", "SFX" + sfxSceneName);
				}
				
				foreach(string musicSceneName in sceneDependency.MusicAssetScenes)
				{
					LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Music/" + musicSceneName + ".unity3d", "Music" + musicSceneName);
				}
			}
		}
	}

	/// <summary>
	/// For scene "CED" the keys are MusicCED, SFXCED, VoiceCED and AnimationsCED. The voice path
	/// also includes the current voice language.
	/// </summary>
	private void LoadSceneStuff(string sceneName)
	{
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Music/" + sceneName + ".unity3d", "Music" + sceneName);
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/SFX/" + sceneName + ".unity3d", "SFX" + sceneName);
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Voice/" + sceneName + "/" + Game.VoiceLanguage + ".unity3d", "Voice" + sceneName);
		LoadAssetBundle(Application.dataPath + "/GameData/Textures/Alcatraz/Local/Animations/" + sceneName + ".unity3d", "Animations" + sceneName);
	}

	private void OnSceneChanged(MynosEvent e)
	{
		string sceneName = e.EventData as string;
		
		// The unload pass and list rotation run once per new scene name.
		if(!lastSceneToLoad.Equals(sceneName))
		{
			foreach(string bundleName in bundlesLoadedInPreviousScene)
			{
				// Example: previous {MusicA, SFXA}, current {MusicB, SFXA}: MusicA is unloaded,
				// SFXA stays.
				if(loadedBundles.ContainsKey(bundleName) && !bundlesLoadedInCurrentScene.Contains(bundleName) && !isGlobalBundle(bundleName))
				{
					if(loadedBundles[bundleName] != null)
					{
						// Unload(false) frees the bundle but leaves assets already loaded from it
						// in memory.
						loadedBundles[bundleName].Unload(false);
					}
					
					loadedBundles.Remove(bundleName);
					
					Debug.LogWarning("Unloading Bundle: " + bundleName);
				}
			}
			
			// Rotation: the current keys become the next unload candidates, and the current list
			// starts empty for the next ChangeScene.
			bundlesLoadedInPreviousScene.Clear();
			bundlesLoadedInPreviousScene.AddRange(bundlesLoadedInCurrentScene);
			
			bundlesLoadedInCurrentScene.Clear();
			
			lastSceneToLoad = sceneName;
		}
		
		// Queued on every SceneChanged, whether or not anything was unloaded.
		Game.EventManager.QueueEvent(MynosEventType.SceneAssetsReleased, null, "AssetBundleSystem.OnSceneChanged");
	}

	private bool isGlobalBundle(string bundleName)
	{
		// These names must match the keys used in LoadGlobalBundles; otherwise a global bundle
		// could be unloaded on a scene change.
		return    bundleName.Equals("InventoryVoiceFiles")
				|| bundleName.Equals("VoiceINV")
				|| bundleName.Equals("GenericSFX")
				|| bundleName.Equals("UISFX")
				|| bundleName.Equals("GlobalTextures");
	}
	
	private void OnVoiceLanguageChanged(MynosEvent e)
	{
		// Keys are collected first and removed in a second loop, because a Dictionary cannot be
		// changed while its keys are enumerated.
		List<string> removedBundles = new List<string>();
		foreach(string bundleName in loadedBundles.Keys)
		{
			// A substring match, so it catches InventoryVoiceFiles, VoiceINV and every per-scene
			// Voice key. Unload(true) also destroys assets loaded from those bundles.
			if(bundleName.Contains("Voice"))
			{
				removedBundles.Add(bundleName);
				
				if(loadedBundles[bundleName] != null)
				{
					loadedBundles[bundleName].Unload(true);
				}
			}
		}
		
		foreach(string bundleName in removedBundles)
		{
			loadedBundles.Remove(bundleName);
			bundlesLoadedInCurrentScene.Remove(bundleName);
			bundlesLoadedInPreviousScene.Remove(bundleName);
		}
		
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Inventory/" + Game.VoiceLanguage + ".Unity3d", "InventoryVoiceFiles");
		LoadAssetBundle(Application.dataPath + "/GameData/Sounds/Voice/INV/" + Game.VoiceLanguage + ".Unity3d", "VoiceINV");
		
		// Reloads the running level's bundles and dependencies; their keys go into the
		// current-scene list.
		LoadSceneStuffWithDependencies(Application.loadedLevelName);
	}
}
