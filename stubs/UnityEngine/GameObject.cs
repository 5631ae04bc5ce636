// Part of a plain stand-in for the Unity engine: GameObject and the live registry of scene objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only three of Unity's primitive types exist in this stub. Capsule, Cylinder and Quad are
    /// missing, though the values kept here match Unity's.
    /// </summary>
    public enum PrimitiveType { Sphere = 0, Cube = 3, Plane = 4 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;   // a prefab loaded from Resources: not in the scene, never updated
        bool activeValue = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub stores any int as the layer, while Unity only allows layers 0 to 31 and
        /// reports an error for other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            if (!asset) scene.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf { get { return activeValue; } }
        public bool activeInHierarchy { get { return activeValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (activeValue == value) return;
            bool was = activeInHierarchy;
            activeValue = value;
            if (was != activeInHierarchy) HierarchyActiveChanged(!was);
        }
        internal void HierarchyActiveChanged(bool nowActive)
        {
            if (isAsset) return;
            foreach (var c in components.ToArray()) if (nowActive) EngineHost.Activate(c); else EngineHost.Deactivate(c);
            foreach (var child in transform.children.ToArray()) if (child.gameObject.activeValue) child.gameObject.HierarchyActiveChanged(nowActive);
        }

        // Unity 4's shortcut properties
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public GameObject gameObject { get { return this; } }

        // ---- components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }
        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isAsset && activeInHierarchy) EngineHost.Activate(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        internal T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Tree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component GetComponentInChildren(Type type) { return Tree(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        // a message to every script of the object, by name (as Unity's SendMessage)
        internal void Message(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed) EngineHost.Call(m, methodName, value, value != null);
        }

        // ---- finding
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in scene.ToArray())
                    if (root.name == parts[0] && root.transform.parent == null && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        internal static Object[] FindAll(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (var g in scene.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                else found.AddRange(g.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            }
            var result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            // Unity also gives each primitive a MeshFilter holding the shape's mesh. This stub
            // adds no MeshFilter, only a renderer with a new Material and a collider.
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
            else g.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(10, 0, 10)) };
            return g;
        }

        // ---- life cycle
        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            destroyed = true;
            transform.SetParentRaw(null);
            transform.destroyed = true;
            scene.Remove(this);
        }
        internal override Object Clone() { return Clone(new Dictionary<Object, Object>()); }
        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var copy = CloneTree(null, map);
            foreach (var pair in map) if (pair.Value is Component c) c.Remap(map);
            copy.name = name + "(Clone)";
            if (copy.activeInHierarchy) copy.HierarchyActiveChanged(true);
            return copy;
        }
        GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) { tag = tag, layer = layer, activeValue = false };
            map[this] = g;
            map[transform] = g.transform;
            g.transform.SetParentRaw(parent);
            g.transform.SetLocal(transform.localPosition, transform.localRotation, transform.localScale);
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = c.CloneComponent();
                cc.go = g;
                g.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children) child.gameObject.CloneTree(g.transform, map);
            g.activeValue = activeValue;
            return g;
        }
    }
}
