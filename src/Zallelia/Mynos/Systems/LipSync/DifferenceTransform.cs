/*
 * Records how one Transform differs from a target pose: a position delta, three Euler angle
 * deltas, a rotation delta, and the Transform they belong to. Every value sits in a
 * Unity-serialized private field behind a plain get/set property, so it is stored with the scene
 * or asset. The constructor is the only place a value is derived.
 */
using UnityEngine;

namespace Zallelia.Mynos.Systems.LipSync
{
    [System.Serializable]
    public class DifferenceTransform
    {
        public DifferenceTransform(Transform orig, Vector3 pos, Quaternion targetrota, Vector3 eulerDeltaRotation)
        {
            Origin = orig;
            PositionDelta = pos;
            // The Euler deltas are copied from eulerDeltaRotation as three floats and are not
            // derived from targetrota.
            DeltaAngleX = eulerDeltaRotation.x;
            DeltaAngleY = eulerDeltaRotation.y;
            DeltaAngleZ = eulerDeltaRotation.z;

            // Each of x, y, z and w is subtracted separately from orig's world rotation. This is
            // not a quaternion product, so the result is generally not a unit quaternion. orig
            // must be non-null here.
            RotationDelta = new Quaternion(targetrota.x - orig.rotation.x, targetrota.y - orig.rotation.y, targetrota.z - orig.rotation.z, targetrota.w - orig.rotation.w);
        }

        [SerializeField]
        Vector3 positionDelta;
        public Vector3 PositionDelta
        {
            get { return positionDelta;}
            set { positionDelta = value; }
        }

        [SerializeField]
        Quaternion rotationDelta;
        public Quaternion RotationDelta
        {
            get { return rotationDelta; }
            set { rotationDelta = value; }
        }

        [SerializeField]
        private float deltaAngleX;
        public float DeltaAngleX
        {
            get { return deltaAngleX; }
            set { deltaAngleX = value; }
        }

        [SerializeField]
        private float deltaAngleY;
        public float DeltaAngleY
        {
            get { return deltaAngleY; }
            set { deltaAngleY = value; }
        }

        [SerializeField]
        private float deltaAngleZ;
        public float DeltaAngleZ
        {
            get { return deltaAngleZ; }
            set { deltaAngleZ = value; }
        }

        [SerializeField]
        private Transform origin;
        public Transform Origin
        {
        	get { return origin; }
        	set { origin = value; }
        }

    }
}
