/// <summary>
/// A system that loads assets by name and frees them again.
/// </summary>
public interface IAssetSystem
{
	UnityEngine.Object LoadAssetByName(string name);

	/// <summary>
	/// Counterpart of LoadAssetByName, for assets it returned.
	/// </summary>
	void FreeAsset(UnityEngine.Object asset);
}
