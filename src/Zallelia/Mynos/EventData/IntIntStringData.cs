using System;

namespace Zallelia.Mynos.EventData
{
    /// <summary>
    /// Two Int and string.
    /// </summary>
    [Serializable]
    public class IntIntStringData
    {
        /// <summary>
        /// First Int
        /// </summary>
        public int FirstInt;

        /// <summary>
        /// Second Int.
        /// </summary>
        public int SecondInt;

        /// <summary>
        /// String.
        /// </summary>
        public string String;

        /// <summary>
        /// Initializes a new instance of the IntIntStringData class.
        /// </summary>
        public IntIntStringData()
            : this(0, 0, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IntIntStringData class.
        /// Assing values to public fields.
        /// </summary>
        /// <param name="firstInt">First integer.</param>
        /// <param name="secondInt">Second integer.</param>
        /// <param name="str">String</param>
        public IntIntStringData(int firstInt, int secondInt, string str)
        {
            // Values are stored as given, with no check. A null str stays null, but the
            // parameterless constructor passes string.Empty, so a default instance never holds a
            // null String.
            this.FirstInt = firstInt;
            this.SecondInt = secondInt;
            this.String = str;
        }
    }
}
