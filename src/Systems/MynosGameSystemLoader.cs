using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zallelia.Mynos.Util;
using System.Xml.Serialization;

/// <summary>
/// Builds the system set of a MynosGame: core systems first, then the types listed in the
/// Systems.myn config, then TriggerSystem.
/// </summary>
public class MynosGameSystemLoader {
    
    #region fields
    private MynosGame game;
    private static List<Type> availableSystems;
    private List<Type> dynamicSystems;
    private static Type[] coreSystems = {
        typeof(EntitySystem),
        typeof(LogSystem),
        typeof(VariableSystem),
        typeof(SceneSystem),
        typeof(TriggerSystem)
    };
    /// <summary>
    /// Application.dataPath is read once, when the static fields are initialized.
    /// </summary>
    private static string SystemLoaderXMLFilePath = Application.dataPath + "/Configs/Systems.myn";
    #endregion
    #region properties
    /// <summary>
    /// Dynamically loads all core and engine systems from the assembly and returns all MynosSystem types that can be found in it as list
    /// </summary>
    public static List<Type> AvailableSystems {
        get {
            if (availableSystems == null) {
                LookupAvailableSystems();
            }
            return availableSystems;
        }
    }
    
    /// <summary>
    /// Returns the core systems
    /// </summary>
    public static Type[] CoreSystems {
        get {
            return coreSystems;
        }
    }
    
    /// <summary>
    /// Returns the list of systems that were loaded from the systems config xml - get lists with InitDynamicSystems
    /// </summary>
    public List<Type> DynamicSystems {
        get {
            return dynamicSystems;
        }
    }
    #endregion
    #region object lifecycle
    /// <summary>
    /// Initializes the MynosGameSystemLoader. Sets the reference to a game instance and looks up available systems and creates an empty list for dynamically loaded systems.
    /// </summary>
    /// <param name="game">A Mynos game instance to assign the loaded systems to.</param>
    /// <returns>True if the initialization was done correctly</returns>
    public bool InitializeLoader(MynosGame game)
    {
        // game and dynamicSystems are set before the null check, so DynamicSystems is an empty
        // list even when this returns false.
        this.game = game;
        dynamicSystems = new List<Type>();
        if(this.game == null)
        {
            Debug.LogError("No usable reference to game given to MynosGameSystemLoader!");
            return false;
        }
        
        // Rescans on every call and replaces the static list that every loader shares.
        LookupAvailableSystems();

        return true;
    }


    private static void LookupAvailableSystems() {
        availableSystems = new List<Type>();
        // Only the assembly that defines MynosSystem is scanned. IsSubclassOf also matches
        // indirect subclasses, and abstract ones are skipped.
        foreach (Type type in Assembly.GetAssembly(typeof(MynosSystem)).GetTypes()) {
            if (type.IsClass && type.IsSubclassOf(typeof(MynosSystem)) && !type.IsAbstract) {
                availableSystems.Add(type);
            }
        }
    }
    #endregion
    #region systems adding
    /// <summary>
    /// Adds all core systems to the game instance
    /// </summary>
    public void InitCoreSystems()
    {
        // TriggerSystem is listed in CoreSystems but is added by InitDynamicSystems instead.
        AddSystemToMynosGame(typeof(EntitySystem));
        AddSystemToMynosGame(typeof(LogSystem));
        AddSystemToMynosGame(typeof(VariableSystem));
        AddSystemToMynosGame(typeof(SceneSystem));
    }
    
    /// <summary>
    /// Adds all dynamically loaded systems to the game instance
    /// </summary>
    public void InitDynamicSystems()
    {
        // A missing or unreadable config gives an empty list, so only TriggerSystem is added.
        dynamicSystems = LoadSystemsFromXML() ?? new List<Type>();
        foreach(Type system in dynamicSystems)
        {
            AddSystemToMynosGame(system);
        }
        // TriggerSystem always comes after every dynamic system.
        AddSystemToMynosGame(typeof(TriggerSystem));
    }
    #endregion
    #region persistance
    /// <summary>
    /// Helper class to create and save a List of Type to Xml for the Mynos game system loader
    /// </summary>
    public class TypeListSaver
    {
        [XmlArray("TypeList"), XmlArrayItem("Type")]
        public List<string> types;
        
        public TypeListSaver()
        {
            
        }
        
        public void SetList(List<Type> list)
        {
            types = new List<string>();
            foreach(Type type in list)
            {
                // ToString writes the full type name without the assembly. Type.GetType resolves
                // such a name only in the calling assembly and mscorlib, and returns null
                // otherwise.
                types.Add(type.ToString());
            }
        }
        
        public List<Type> GetList()
        {
            List<Type> list = new List<Type>();
            foreach(string type in types)
            {
            list.Add(Type.GetType(type));
            }
            return list;
        }
    }
    
    /// <summary>
    /// Takes a list of Types and stores it into the xml config file - if the file already exists it is replaced
    /// </summary>
    /// <param name="systems">The list of Types to be written to the xml config file</param>
    /// <returns>Returns true if the writing process is succesfull</returns>
    public static bool WriteSystemToXML(List<Type> systems)
    {
        // Directory creation happens outside the try, so an IO error there propagates instead of
        // returning false.
        FileInfo info = new FileInfo(SystemLoaderXMLFilePath);
        if(!System.IO.Directory.Exists(info.DirectoryName))
        {
            System.IO.Directory.CreateDirectory(info.DirectoryName);
        }
        try
        {
            TypeListSaver saver = new TypeListSaver();
            saver.SetList(systems);
            XmlPersistence.WriteXmlToFile(SystemLoaderXMLFilePath, saver, true);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the xml system config file and returns its contents as a list of Type
    /// </summary>
    /// <returns>Returns a list of Type read from the xml config file, returns null if an exeption is thrown while processing the file</returns>
    public static List<Type> LoadSystemsFromXML()
    {
        try
        {
            TypeListSaver saver = XmlPersistence.ReadXmlFromFile<TypeListSaver>(SystemLoaderXMLFilePath, true);
            return saver.GetList();
        }
        catch (Exception e)
        {
            // Any exception while reading is logged and turned into a null result.
            Debug.LogException(e);
            return null;
        }
    }
    #endregion
    #region helpers
    /// <summary>
    /// Wrapper around the addSystem function of MynosGame with Type as generic parameter
    /// </summary>
    /// <param name="type">The Type extended from MynosSystem to be added to the game</param>
    private void AddSystemToMynosGame(Type type)
    {
        // Reflection is needed because the type is known only at run time. The method is looked up
        // by name, so renaming or overloading AddMynosSystem breaks this at run time. Exceptions
        // thrown inside it come back wrapped in TargetInvocationException.
        if(type.IsSubclassOf(typeof(MynosSystem))) {
            MethodInfo mi = typeof(MynosGame).GetMethod("AddMynosSystem");
            mi = mi.MakeGenericMethod(new Type[] {type});
            mi.Invoke(game, null);
        }
        else
        {
            UnityEngine.Debug.LogError("Trying to add type as MynosSystem that is no MynosSystem: " + type.ToString());
        }
    }
    #endregion
}
