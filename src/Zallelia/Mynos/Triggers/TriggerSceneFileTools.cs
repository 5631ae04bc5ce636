/*
 * Converts a trigger's scene list between forms. One method writes the list as _Scenes.xml in a
 * folder, one reads such a file back as text, and two convert between a list and a comma-separated
 * string.
 */
using System;
using System.Collections.Generic;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Triggers
{
    /// <summary>
    /// Provides functions and constants to save and load scene names of triggers in trigger scene files.
    /// </summary>
    public class TriggerSceneFileTools
    {
        public const string TriggerSceneFileName = "_Scenes";

        public static void CreateTriggerSceneFile(string folderPath, List<string> sceneList)
        {
            // Adds a "/" separator only when folderPath has no trailing slash or backslash, so
            // both "data" and "data/" give "data/_Scenes.xml".
            string subFolder = "/";
            if (folderPath.EndsWith("\\") || folderPath.EndsWith("/"))
                subFolder = string.Empty;
            XmlPersistence.WriteXmlToFile<List<string>>(folderPath + subFolder + TriggerSceneFileName + ".xml", sceneList, false);
        }

        public static List<string> SplitStringToScenes(string sceneString)
        {
            // Every space is removed, including spaces inside a scene name, before splitting on
            // commas. "Hall, Old Cellar" gives Hall and OldCellar, consecutive commas give an
            // empty entry, and a null argument throws.
            sceneString = sceneString.Replace(" ", "");
            string[] stringList = sceneString.Split(",".ToCharArray());
            if (stringList == null) return null;

            List<string> sceneList = new List<string>();
            foreach (string scene in stringList)
                sceneList.Add(scene);
            return sceneList;
        }

        /// <summary>
        /// Returns the joined text, so reading a file and passing the result to SplitStringToScenes
        /// gives back the original names, as long as none contains a space or comma.
        /// </summary>
        public static string GetScenesFromFile(string filepath)
        {
            List<string> sceneList = XmlPersistence.ReadXmlFromFile<List<string>>(filepath, false);
            return JoinScenesToString(sceneList);
        }

        public static string JoinScenesToString(List<string> scenes)
        {
            // Appends ", " after every name, then cuts off the final two characters. Hall and
            // Cellar become "Hall, Cellar", and an empty list stays an empty string.
            string scenesAsString = string.Empty;
            foreach (string scene in scenes)
                scenesAsString += scene + ", ";
            if (!scenesAsString.Equals(string.Empty))
                scenesAsString = scenesAsString.Remove(scenesAsString.Length - 2);
            return scenesAsString;
        }
    }
}
