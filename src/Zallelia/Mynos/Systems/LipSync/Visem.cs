/*
 * Holds a named facial pose as a list of DifferenceTransforms, the Transforms they were taken
 * from, and a Progress value, all serialized by Unity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zallelia.Mynos.Systems.LipSync
{
    [System.Serializable]
    public class Visem
    {
        [SerializeField]
        List<DifferenceTransform> transforms;

        public List<DifferenceTransform> Transforms
        {
            get { return transforms; }
            set { transforms = value; }
        }

        [SerializeField]
        List<Transform> originalTransforms = new List<Transform>();

        public List<Transform> OriginalTransforms
        {
        	get { return originalTransforms; }
        	set { originalTransforms = value; }
        }

        [SerializeField]
        string name;
        /// <summary>
        /// Transforms is set to the passed list itself, not a copy. Each entry's Origin is appended
        /// to OriginalTransforms in list order, so a null trans throws in the foreach.
        /// </summary>
        public Visem(List<DifferenceTransform> trans,string title)
        {
            Name = title;
            if(Transforms == null)
                Transforms = new List<DifferenceTransform>();
            Transforms = trans;
            foreach(DifferenceTransform t in trans)
            {
                OriginalTransforms.Add(t.Origin);
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [SerializeField]
        public float Progress = 0;
    }
}
