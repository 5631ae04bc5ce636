/*
 * Keeps a serializable map from string keys to per-scene lists of music, effect and voice asset
 * scenes. It is stored as two parallel lists because Unity does not serialize Dictionary. Add and
 * Get rely on index i of dependencyKeys pairing with index i of dependencyValues.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AssetOverviewComponent : MonoBehaviour {

    [Serializable]
    public class SceneAssetDependency
    {
        [SerializeField]
        List<string> musicAssetScenes;

        [SerializeField]
        List<string> effectAssetScenes;

        [SerializeField]
        List<string> voiceAssetScenes;

        public SceneAssetDependency()
        {
            musicAssetScenes = new List<string>();
            effectAssetScenes = new List<string>();
            voiceAssetScenes = new List<string>();
        }

        /// <summary>
        /// Builds new lists and copies the strings into them, so later edits to either object's
        /// lists do not reach the other. copyFrom must not be null.
        /// </summary>
        public SceneAssetDependency(SceneAssetDependency copyFrom) : this()
        {
            foreach(string s in copyFrom.MusicAssetScenes)
            {
                this.MusicAssetScenes.Add(s);
            }

            foreach (string s in copyFrom.EffectAssetScenes)
            {
                this.EffectAssetScenes.Add(s);
            }

            foreach (string s in copyFrom.VoiceAssetScenes)
            {
                this.VoiceAssetScenes.Add(s);
            }

        }

        public List<string> MusicAssetScenes
        {
            get { return musicAssetScenes; }
            set { musicAssetScenes = value; }
        }

        public List<string> EffectAssetScenes
        {
            get { return effectAssetScenes; }
            set { effectAssetScenes = value; }
        }

        public List<string> VoiceAssetScenes
        {
            get { return voiceAssetScenes; }
            set { voiceAssetScenes = value; }
        }
    }
    
    [SerializeField]
    List<string> dependencyKeys = new List<string>();

    [SerializeField]
    List<SceneAssetDependency> dependencyValues = new List<SceneAssetDependency>();

    /// <summary>
    /// A duplicate key is ignored and the first value is kept. Both lists grow together, so their
    /// indices stay aligned.
    /// </summary>
    public void Add(string key, SceneAssetDependency value)
    {
        if (!dependencyKeys.Contains(key))
        {
            dependencyKeys.Add(key);
            dependencyValues.Add(value);
        }
    }

    /// <summary>
    /// Uses a linear search and returns null for an unknown key.
    /// </summary>
    public SceneAssetDependency Get(string key)
    {
        if (dependencyKeys.Contains(key))
            return dependencyValues[dependencyKeys.IndexOf(key)];
        return null;
    }

    /// <summary>
    /// Returns the backing list itself, not a copy. Editing it without matching dependencyValues
    /// would throw off Get.
    /// </summary>
    public List<string> Keys 
    { 
        get
        {
            return dependencyKeys;
        }
    }
}
