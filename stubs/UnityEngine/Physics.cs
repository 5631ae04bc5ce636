// Part of a plain stand-in for the Unity engine: colliders, Physics.Raycast against them, trigger enter/exit, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    // No simulation: a Rigidbody only keeps its values (and lets its colliders take part in triggers, as in Unity).
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool useGravity { get; set; } = true;
        public void AddForce(Vector3 force) { }
    }

    public class Collider : Component
    {
        bool enabledValue = true;
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public bool isTrigger { get; set; }

        // The collider's shape as a box in its transform's space; SphereCollider overrides the hit test.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }
        internal Bounds bounds
        {
            get
            {
                var b = LocalBox;
                Vector3 min = Vector3.one * float.MaxValue, max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
        internal bool Live { get { return enabledValue && !destroyed && go.activeInHierarchy && !go.isAsset; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!HitTest(ray, out float t, out Vector3 normal) || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, collider = this };
            return true;
        }
        internal virtual bool HitTest(Ray ray, out float distance, out Vector3 normal)
        {
            // slab test in the collider's own space (the parameter along the ray is the same in both spaces)
            distance = 0; normal = Vector3.zero;
            var b = LocalBox;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tIn) { tIn = t1; axis = i; sign = -Math.Sign(d[i]); }
                tOut = Math.Min(tOut, t2);
            }
            if (axis < 0 || tIn > tOut || tIn < 0) return false;
            var n = Vector3.zero; n[axis] = sign;
            distance = tIn;
            normal = transform.TransformDirection(n);
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        /// <summary>
        /// Unlike Unity's BoxCollider, this stub has no center, and the size cannot be set from
        /// outside the engine assembly.
        /// </summary>
        public Vector3 size { get; internal set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(Vector3.zero, size); } }
    }

    public sealed class SphereCollider : Collider
    {
        /// <summary>
        /// The radius is fixed at 0.5 and the center at the transform's origin, while Unity's
        /// SphereCollider has a settable radius and center.
        /// </summary>
        const float radius = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one * radius * 2f); } }
        internal override bool HitTest(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            var s = transform.lossyScale;
            Vector3 c = transform.position, oc = ray.origin - c;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            float bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r, disc = bq * bq - cq;
            if (cq < 0 || disc < 0) return false;
            distance = -bq - (float)Math.Sqrt(disc);
            if (distance < 0) return false;
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        /// <summary>
        /// Here the capsule is a fixed 1 by 2 by 1 box centred on its transform. Unity's
        /// CapsuleCollider has a settable height, radius, center and direction, and is hit as a
        /// real capsule.
        /// </summary>
        public float height { get { return 2f; } }
        internal override Bounds LocalBox { get { return new Bounds(Vector3.zero, new Vector3(1f, height, 1f)); } }   // radius 0.5
    }

    public sealed class MeshCollider : Collider
    {
        internal Mesh sharedMesh;
        /// <summary>
        /// A mesh collider is hit as the box of its mesh's bounds, not the mesh's triangles as in
        /// Unity. With no mesh it is a zero-size box.
        /// </summary>
        internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBox; } }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);   // all but Ignore Raycast

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            var hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
        // nearest first
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            // Here the hits are sorted by distance, whereas Unity returns RaycastAll results in no
            // guaranteed order.
            var hits = new List<RaycastHit>();
            foreach (var c in AllColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var hit, distance)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static IEnumerable<Collider> AllColliders() { return GameObject.scene.ToArray().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToArray(); }

        // Unity sends OnTriggerEnter/Exit when a trigger collider and another collider start/stop overlapping,
        // if one of the two objects has a Rigidbody.
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        internal static void UpdateTriggers()
        {
            var all = AllColliders().ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            // Overlap is tested between the world-space axis-aligned boxes around the colliders.
            // Spheres, capsules and rotated boxes therefore count as touching sooner than Unity's
            // exact shapes would.
            foreach (var t in all.Where(c => c.isTrigger))
                foreach (var o in all)
                    if (o.gameObject != t.gameObject && (t.GetComponent<Rigidbody>() != null || o.GetComponent<Rigidbody>() != null) && Overlap(t.bounds, o.bounds))
                        now.Add(new KeyValuePair<Collider, Collider>(t, o));
            foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Tell(p, "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) if (p.Key.Live && p.Value.Live) Tell(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }
        static void Tell(KeyValuePair<Collider, Collider> p, string message)
        {
            p.Key.gameObject.Message(message, p.Value);
            p.Value.gameObject.Message(message, p.Key);
        }
        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }
        internal static void Reset() { touching.Clear(); }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        // Unity's built-in layers; any other name gets the next user layer (8 up), as if the project had defined it.
        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }
}
