namespace Zallelia.Mynos.Systems.LipSync
{
    /// <summary>
    /// One viseme of a speech timeline: the name of the mouth pose (Preston Blair set) and the seconds it spans.
    /// Not the pose itself, which is a Visem.
    /// </summary>
    public class Viseme
    {
        public Viseme(double start, double end, string name)
        {
            Start = start;
            End = end;
            Vis = name;
        }

        public string Vis { get; private set; }

        /// <summary>
        /// Start and End are in seconds and can be changed later; Duration and Peak follow them.
        /// For example, 1.2 to 1.6 gives Duration 0.4 and Peak 1.4.
        /// </summary>
        public double Start { get; set; }

        public double End { get; set; }

        // position in the viseme set, -1 for a name that is not in it
        public int Index
        {
            get { return VisemeXML.VisemeSets.PrestonBlair.PrestonSet.IndexOf(Vis); }
        }

        // the mouth is most open halfway through the viseme
        public double Peak
        {
            get { return Start + Duration / 2; }
        }

        public double Duration
        {
            get { return End - Start; }
        }

        /// <summary>
        /// Out-of-range indices give "ERROR", not an exception.
        /// </summary>
        public static string ConvertIndexToVisemeName(int index)
        {
            return VisemeXML.VisemeSets.PrestonBlair.GetNameOfVisemeByIndex(index);
        }
    }
}
