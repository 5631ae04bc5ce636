using System;
using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos.Systems.LipSync;

namespace Zallelia.Mynos.Systems.LipSync
{
    [System.Serializable]
    public class Emotion : Visem
    {
        public Emotion(List<DifferenceTransform> transf, string titel) : base(transf, titel) { }
    }
}
