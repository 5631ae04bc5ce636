/// <summary>
/// A system that keeps the default settings and each user's settings.
/// </summary>
public interface ISettingsSystem {

	MynosGameSettings GetDefaultSettings();

	/// <summary>
	/// InputSystem falls back to GetDefaultSettings when this returns null for a user.
	/// </summary>
	T GetUserSettings<T>(string user) where T : MynosGameSettings;

	void SetUserSettings<T>(string user, T settingData) where T : MynosGameSettings;
}
