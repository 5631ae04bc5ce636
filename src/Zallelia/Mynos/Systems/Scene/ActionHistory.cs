using Zallelia.Mynos.Collections;

namespace Zallelia.Mynos.Systems.Scene
{
    /// <summary>
    /// Stores the history of actions that concerns something present in the scene
    /// </summary>
    [System.Serializable]
    public class ActionHistory
    {

        /// <summary>
        /// Collection that maps a scene to a set of event
        /// </summary>
        /// <param name="scene">Scene</param>
        public System.Collections.IEnumerable SceneActions(string scene)
        {
            // Call only for scenes already registered through AddScene or AddAction; HasScene
            // tells which.
            SceneHistory sceneHistory = this.actionHistory.GetValue(scene);
            return sceneHistory.SceneActions();
        }

        /// <summary>
        /// Adds a new Scene
        /// </summary>
        /// <param name="scene">Scene to be added</param>
        public void AddScene(string scene)
        {
            // Adding a scene twice keeps the existing history untouched.
            if(!this.actionHistory.ContainsKey(scene))
            {
                this.actionHistory.Add(scene, new SceneHistory());
            }
        }

        /// <summary>
        /// Gets the count of scenes that are added
        /// </summary>
        /// <value>Count of scenes</value>
        public int SceneCount
        {
            get
            {
                return actionHistory.GetCount();
            }
        }

        /// <summary>
        /// Checks if a scene has been added
        /// </summary>
        /// <returns><c>true</c>, if scene has been added, <c>false</c> otherwise.</returns>
        /// <param name="scene">Scene to check</param>
        public bool HasScene(string scene)
        {
            return this.actionHistory.ContainsKey(scene);
        }

        /// <summary>
        /// Adds a new action to a registered Scene
        /// </summary>
        /// <param name="scene">Scene name</param>
        /// <param name="e">Event of the action</param>
        public void AddAction(string scene, MynosEvent e)
        {
            // Creates the scene on demand, so AddScene is not required first. Events are kept in
            // the order they are added.
            if (!this.actionHistory.ContainsKey(scene))
            {
                this.actionHistory.Add(scene, new SceneHistory());
            }

            this.actionHistory.GetValue(scene).Add(e);
        }

        #region serialization

        /// <summary>
        /// Gets or sets the action history struct used for serialization.
        /// </summary>
        /// <value> action history struct used for serialization.</value>
        public AlcatrazDictionary<string, SceneHistory> SerializedActionHistory
        {
            get
            {
                // Hands out the live collection, so changes made through it alter this history.
                return actionHistory;
            }
            set
            {
                // Replaces the history of all scenes at once.
                actionHistory = value;
            }
        }

        #endregion serialization

        #region protected member

        /// <summary>
        /// Collection that maps a scene to a set of event
        /// </summary>
        /// <value>Collection that maps a scene to a set of event</value>
        private AlcatrazDictionary<string, SceneHistory> actionHistory = new AlcatrazDictionary<string, SceneHistory>();

        #endregion protected member
    }
}
