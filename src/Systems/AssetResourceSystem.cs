/*
 * Loads assets by name from Unity Resources folders and unloads them again.
 */
using UnityEngine;

public class AssetResourceSystem : MynosSystem, IAssetSystem
{
	public AssetResourceSystem()
	{
	}

	public UnityEngine.Object LoadAssetByName(string name)
	{
		return Resources.Load(name);
	}

	public void FreeAsset(UnityEngine.Object asset)
	{
		Resources.UnloadAsset(asset);
	}
}
