using System;

using Zallelia.Mynos.Attributes;

namespace Zallelia.Mynos.EventData
{
    /// <summary>
    /// Data for actions with parameter Int - bool - bool.
    /// </summary>
    [Serializable]
    [ActionDataType(MynosActionType.ShowAnimatedSprite)]
    public class IntBoolBoolData
    {
        /// <summary>
        /// Initializes a new instance of the IntBoolBoolData class.
        /// </summary>
        public IntBoolBoolData()
        {
        }

        /// <summary>
        /// Initializes a new instance of IntBoolBoolData class.
        /// Assign values to properties.
        /// </summary>
        /// <param name="integer">Integer.</param>
        /// <param name="firstBoolean">First boolean.</param>
        /// <param name="secondBoolean">Second boolean.</param>
        public IntBoolBoolData(int integer, bool firstBoolean, bool secondBoolean)
        {
            // What the int and the two bools mean depends on the action this data is used with.
            this.Int = integer;
            this.FirstBool = firstBoolean;
            this.SecondBool = secondBoolean;
        }
        
        /// <summary>
        /// Gets or sets the integer.
        /// </summary>
        public int Int { get; set; }

        /// <summary>
        /// Gets or sets the first boolean.
        /// </summary>
        public bool FirstBool { get; set; }

        /// <summary>
        /// Gets or sets the second boolean.
        /// </summary>
        public bool SecondBool { get; set; }

        /// <summary>
        /// Gets the stirng representation of data.
        /// </summary>
        /// <returns>String representation of data.</returns>
        public override string ToString()
        {
            // Example: (3, true, false) gives "Int: 3, Bool: True, Bool: False".
            return string.Format("Int: {0}, Bool: {1}, Bool: {2}", this.Int, this.FirstBool, this.SecondBool);
        }
    }
}
