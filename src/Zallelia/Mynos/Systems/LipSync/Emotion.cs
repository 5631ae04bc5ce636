/*
 * Emotion is a Visem under its own type name, and its constructor passes straight to Visem's.
 */
using System.Collections.Generic;

namespace Zallelia.Mynos.Systems.LipSync
{
    [System.Serializable]
    public class Emotion : Visem
    {
        public Emotion(List<DifferenceTransform> transf, string titel) : base(transf, titel) { }
    }
}
