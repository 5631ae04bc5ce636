/*
 * Spawns temporary colored sphere markers in the scene, all parented under one shared root object
 * that is created on first use. Each sphere gets a MynosDebugObject countdown so it destroys
 * itself after its lifetime. The root also counts down, but each new sphere can only raise its
 * remaining time, so the root outlives its newest child. Sphere names carry a running counter.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace Zallelia.Mynos.Util
{
    /// <summary>
    /// All state is static, so every caller shares the same root and counter.
    /// </summary>
    public static class MynosDebugObjects
    {
        /// <summary>
        /// When the root's countdown ends it is destroyed; Unity's null comparison then reports it
        /// as null, and the next call builds a fresh root.
        /// </summary>
        private static MynosDebugObject debugObjectRoot = null;

        private static int nextDebugObjectId = 1;

        public static void GetDebugSphere(UnityEngine.Vector3 position, UnityEngine.Color color, float radius)
        {
            // Defaults to one second, since the countdown subtracts Time.deltaTime.
            GetDebugSphere(position, color, radius, 1.0f);
        }

        public static void GetDebugSphere(UnityEngine.Vector3 position, UnityEngine.Color color, float radius, float lifetime)
        {
            GetDebugSphere(position, color, radius, lifetime, "DebugSphere");
        }

        public static void GetDebugSphere(UnityEngine.Vector3 position, UnityEngine.Color color, float radius, float lifetime, string name)
        {
            UnityEngine.GameObject gameObject = UnityEngine.GameObject.CreatePrimitive(UnityEngine.PrimitiveType.Sphere);

            // Unity's sphere primitive has diameter 1 at scale 1, so radius 0.5 gives scale 1 and
            // radius 2 gives scale 4.
            float size = radius * 2.0f;

            SetUpDebugObject<SphereCollider>(gameObject, position, color, size, size, size, lifetime, name);
        }

        private static void SetUpDebugObject<T>(UnityEngine.GameObject gameObject, UnityEngine.Vector3 position, UnityEngine.Color color, float x, float y, float z, float lifetime, string name) where T : Collider
        {
            if (debugObjectRoot == null)
            {
                UnityEngine.GameObject temp = new UnityEngine.GameObject("MynosDebugObjects");
                debugObjectRoot = temp.AddComponent<MynosDebugObject>();
                debugObjectRoot.Lifetime = lifetime;
            }
            else
            {
                // Only ever extends the root: with 0.3 s left and a new 2 s sphere the root goes
                // to 2 s, but a 0.1 s sphere leaves it at 0.3 s.
                if (debugObjectRoot.Lifetime < lifetime)
                    debugObjectRoot.Lifetime = lifetime;
            }

            // Removes the primitive's collider of type T right away rather than at frame end.
            UnityEngine.Object.DestroyImmediate(gameObject.GetComponent<T>());
            gameObject.name = name + " " + nextDebugObjectId;
            gameObject.transform.localScale = new UnityEngine.Vector3(x, y, z);
            gameObject.transform.parent = debugObjectRoot.transform;
            gameObject.transform.position = position;

            UnityEngine.Material material = UnityEngine.Resources.Load("DebugMaterial") as UnityEngine.Material;
            gameObject.renderer.material = material;
            // Reading renderer.material gives this renderer its own material instance, so the
            // color is not shared with other spheres.
            gameObject.renderer.material.color = color;

            gameObject.AddComponent<MynosDebugObject>().Lifetime = lifetime;

            // Wraps back to 1 at int.MaxValue so the name suffix never overflows into negatives.
            if (nextDebugObjectId == int.MaxValue)
                nextDebugObjectId = 1;
            else
                nextDebugObjectId++;
        }
    }
}
