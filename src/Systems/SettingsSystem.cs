using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos;
using System.IO;
using Zallelia.Mynos.Util;

/// <summary>
/// The settings system stores all user game settings, that are not depended on a running game instance.
/// </summary>
public class SettingsSystem : MynosSystem, ISettingsSystem {

	#region member

	private MynosGameSettings defaultSettings;

	private Dictionary<string, MynosGameSettings> userSettings;

	/// <summary>
	/// Nothing in this class sets this to false. It selects both the "myn"/"xml" extension and the
	/// encoding.
	/// </summary>
	private bool encodeData = true;

	#endregion

	#region construction and init
	
    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsSystem"/> class.
    /// </summary>
	public SettingsSystem(): base() {

	}

	/// <summary>
	/// Inits the settings system.
	/// </summary>
	/// <param name="game">Game.</param>
	public override void InitSystem(IGame game) {
		base.InitSystem(game);

		userSettings = new Dictionary<string, MynosGameSettings>();

		// Defaults are read from the data path and always decoded. A read failure is not caught
		// here and leaves InitSystem.
		defaultSettings = XmlPersistence.ReadXmlFromFile<MynosGameSettings>(Application.dataPath + "/Configs/DefaultSettings.myn", true);
	}

	#endregion

	#region public

	/// <summary>
	/// Retrieves the default settings.
	/// </summary>
	/// <returns>The default settings.</returns>
	public MynosGameSettings GetDefaultSettings() {
		return defaultSettings;
	}	

	/// <summary>
	/// Retrieves the user settings.
	/// </summary>
	/// <returns>The user settings.</returns>
	/// <param name="user">User name.</param>
	/// <typeparam name="T">Type of mynos game settings (xml loads config file containing settings)</typeparam>
	public T GetUserSettings<T>(string user) where T : MynosGameSettings {

		string fileEnding = "myn";
		if(!encodeData) {
			fileEnding = "xml";
		}

		// Settings are cached per user after the first successful read; later calls do not touch
		// the disk.
		if(!userSettings.ContainsKey(user)) {
			try {
				userSettings.Add(user, XmlPersistence.ReadXmlFromFile<T>(Application.persistentDataPath + "/Settings/" + user + "Settings." + fileEnding, encodeData));
			}
			catch {
				Debug.LogWarning("Currently no user settings are avaliable for user \"" + user + "\".");

				return null;
			}
		}

		// Returns null if the cached settings are not of type T.
		return userSettings[user] as T;
	}

	/// <summary>
	/// Sets the user settings and stores them in a file.
	/// </summary>
	/// <param name="user">User.</param>
	/// <param name="settingData">Setting data.</param>
	/// <typeparam name="T">Type of mynos game settings (xml loads config file containing settings)</typeparam>
	public void SetUserSettings<T>(string user, T settingData) where T : MynosGameSettings {
		
		string fileEnding = "myn";
		if(!encodeData) {
			fileEnding = "xml";
		}

		// The cache is updated before the write, so it holds the new data even if writing throws.
		if(!userSettings.ContainsKey(user)) {
			userSettings.Add(user, settingData);
		}
		else {
			userSettings[user] = settingData;
		}

		if(!Directory.Exists(Application.persistentDataPath + "/Settings")) {
			Directory.CreateDirectory(Application.persistentDataPath + "/Settings");
		}

		// The file name is the user plus "Settings", e.g. user "p1" becomes
		// "/Settings/p1Settings.myn".
		XmlPersistence.WriteXmlToFile<T>(Application.persistentDataPath + "/Settings/" + user + "Settings." + fileEnding, settingData, encodeData);
	}

	#endregion

}
