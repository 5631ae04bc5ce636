// Part of a plain stand-in for the Unity engine: Object (the base of engine objects, with Unity's "destroyed == null"), and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        // Destroy takes effect at the end of the frame; DestroyImmediate at once.
        public static void Destroy(Object o) { if (Alive(o)) EngineHost.QueueDestroy(o); }
        public static void DestroyImmediate(Object o) { if (Alive(o)) o.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }

        // Loading a level destroys nothing in the stand-in (there are no scene files), so every object already survives it.
        public static void DontDestroyOnLoad(Object o) { }

        public static Object Instantiate(Object original) { return original.Clone(); }
        internal virtual Object Clone()
        {
            var copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static Object[] FindObjectsOfType(Type type) { return GameObject.FindAll(type, false); }
        public static Object[] FindSceneObjectsOfType(Type type) { return GameObject.FindAll(type, false); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
