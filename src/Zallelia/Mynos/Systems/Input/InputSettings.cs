/*
 * Holds XML-serializable input settings. The constructor stamps the running framework version and
 * starts an empty map from KeyCode to bool.
 */
using Zallelia.Mynos.Collections;
using UnityEngine;
using System.Xml.Serialization;

namespace Zallelia.Mynos.Systems.Input
{
    [XmlRoot(Namespace = "http://www.studio.example/mynos")]
    public class InputSettings
    {
        public InputSettings()
        {
            FrameworkVersion = VersionInfo.FrameworkVersion;
            KeyCodes = new SerializableDictionary<KeyCode, bool>();
        }

        public VersionInfo FrameworkVersion { get; set; }
        public SerializableDictionary<KeyCode, bool> KeyCodes { get; set; }

        /// <summary>
        /// XmlSerializer writes only public instance members, so this static path is not stored in
        /// the serialized file.
        /// </summary>
        public static string PathToInputSettings = Application.dataPath + "/Configs/Input.myn";
    }
}
