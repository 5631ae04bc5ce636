using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zallelia.Mynos.Util
{
    /// <summary>
    /// Ids of entities and components: the list of the game's entities (id and name) in Entities.xml of the user
    /// settings folder, and new component ids above every id in use.
    /// </summary>
    public static class MynosIdManager
    {
        private static string userSettingsPath;
        // EntitySystem.AddEntity hands out the ids below 10000 at run time
        private static int lastId = 9999;

        public static string UserSettingsPath
        {
            set { userSettingsPath = value; }
        }

        /// <summary>
        /// Each call reads Entities.xml and scans every loaded MynosComponent. The id returned is
        /// above all of them and above every id returned before, and at least 10000.
        /// </summary>
        public static int RetrieveNextComponentId()
        {
            foreach (EntityData entity in new EntityList().Entities)
            {
                lastId = System.Math.Max(lastId, entity.Id);
            }
            foreach (MynosComponent component in Object.FindObjectsOfType(typeof(MynosComponent)))
            {
                lastId = System.Math.Max(lastId, component.Id);
            }
            return ++lastId;
        }

        public class EntityList
        {
            public EntityList()
            {
                // UserSettingsPath is joined to the file name as it is, so it must end with a
                // separator.
                string path = (userSettingsPath ?? Application.dataPath + "/Configs/") + "Entities.xml";
                // A missing file gives an empty list. The file is read as plain XML, not
                // encrypted.
                Entities = File.Exists(path) ? XmlPersistence.ReadXmlFromFile<List<EntityData>>(path, false) : new List<EntityData>();
            }

            public List<EntityData> Entities { get; private set; }
        }

        public class EntityData
        {
            public int Id { get; set; }

            public string Name { get; set; }
        }
    }
}
