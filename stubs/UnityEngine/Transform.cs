// Part of a plain stand-in for the Unity engine: Transform (hierarchy, local and world pose with real vector and quaternion maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        Vector3 localPos, scale = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        internal Transform() { }

        internal void SetParentRaw(Transform p)
        {
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
        }
        internal void SetLocal(Vector3 p, Quaternion r, Vector3 s) { localPos = p; localRot = r; scale = s; }

        // Setting the parent keeps the world pose, as in Unity.
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                if (value == parentValue) return;
                Vector3 p = position, s = lossyScale; Quaternion r = rotation;
                bool wasActive = go.activeInHierarchy;
                SetParentRaw(value);
                position = p; rotation = r;
                var ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                if (wasActive != go.activeInHierarchy) go.HierarchyActiveChanged(!wasActive);
            }
        }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (t == null) return null;
                t = t.children.Find(c => c.name == part);
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentValue == null ? scale : Vector3.Scale(parentValue.lossyScale, scale); } }

        public Vector3 position
        {
            get { return parentValue == null ? localPos : parentValue.TransformPoint(localPos); }
            set { localPos = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRot : parentValue.rotation * localRot; }
            set { localRot = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        /// <summary>
        /// Read-only in this stub, whereas Unity's Transform.eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        /// <summary>
        /// Read-only in this stub, whereas Unity's Transform.up also has a setter.
        /// </summary>
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Internal in this stub, whereas Unity exposes TransformPoint publicly; the same holds for
        /// TransformDirection below.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = localPos + localRot * Vector3.Scale(scale, p);
            return parentValue == null ? v : parentValue.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRot) * ((parentValue == null ? p : parentValue.InverseTransformPoint(p)) - localPos);
            return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z));
        }
        internal Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Translate(Vector3 translation) { position += TransformDirection(translation); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo) { Rotate(Quaternion.Euler(eulerAngles), relativeTo); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        // the obsolete Unity 3 calls: angle in radians
        public void RotateAroundLocal(Vector3 axis, float angle) { Rotate(Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis), Space.Self); }
        public void RotateAround(Vector3 axis, float angle) { Rotate(Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis), Space.World); }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
    }
}
