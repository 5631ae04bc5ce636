// Part of a plain stand-in for the Unity engine: a flat nav mesh where everything is walkable; agents walk straight to their destination.
using System;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        /// <summary>
        /// This stub always succeeds and returns the sample point itself, ignoring maxDistance and
        /// allowedMask. Unity returns false when no nav mesh lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 target, simulated;
        bool stopped, moving;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get { return 0.5f; } }
        public float height { get { return 2f; } }
        public float baseOffset { get { return 0f; } }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public Vector3 destination { get { return target; } set { target = value; hasPath = true; stopped = false; } }
        Vector3 position { get { return updatePosition || !moving ? transform.position : simulated; } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(position, target) : 0f; } }
        public Vector3 desiredVelocity { get { return hasPath && !stopped ? (target - position).normalized * speed : Vector3.zero; } }
        public NavMeshPath path { get { return new NavMeshPath { corners = hasPath ? new[] { position, target } : new Vector3[0] }; } }

        /// <summary>
        /// The path is always the straight line from the agent to the target, and the result is
        /// always true. Unity can return a partial path, or false when none is found.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { position, targetPosition };
            return true;
        }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public void Stop() { stopped = true; velocity = Vector3.zero; }
        public void Stop(bool stopUpdates) { Stop(); }
        public void Resume() { stopped = false; }

        // Each frame: straight toward the destination at speed; arrived within stoppingDistance.
        internal override void EngineUpdate(float dt)
        {
            if (!hasPath || stopped) { moving = false; return; }
            if (!moving) { simulated = transform.position; moving = true; }
            var from = updatePosition ? transform.position : simulated;
            var to = target - from;
            float dist = to.magnitude, step = Math.Min(speed * dt, dist);
            var pos = dist > 0 ? from + to / dist * step : from;
            velocity = dt > 0 ? (pos - from) / dt : Vector3.zero;
            simulated = pos;
            if (updatePosition) transform.position = pos;
            var flat = new Vector3(to.x, 0, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), 120f * dt);   // Unity's default angular speed
            if (dist - step <= Math.Max(stoppingDistance, 1e-4f)) { hasPath = false; moving = false; velocity = Vector3.zero; }
        }
    }
}
