using System;

using Zallelia.Mynos.Attributes;

namespace Zallelia.Mynos.EventData
{
    /// <summary>
    /// Action data for setting random integer.
    /// </summary>
    [Serializable]
    [ActionDataType(MynosActionType.SetRandomInt)]
    public class SetRandomIntActionData 
    {
        /// <summary>
        /// Initializes a new instance of the SetRandomIntActionData class.
        /// </summary>
        public SetRandomIntActionData()
        {
            // The defaults give an empty name and the distinct bounds 0 and 1. The bounds are set
            // independently, and nothing here keeps MinimumValue at or below MaximumValue.
            this.VariableName = string.Empty;
            this.MinimumValue = 0;
            this.MaximumValue = 1;
        }

        /// <summary>
        /// Gets or sets variable name.
        /// </summary>
        public string VariableName { get; set; }

        /// <summary>
        /// Gets or sets set random integer minimum value.
        /// </summary>
        public int MinimumValue { get; set; }

        /// <summary>
        /// Gets or sets set random integer maximum value.
        /// </summary>
        public int MaximumValue { get; set; }

        /// <summary>
        /// Get text representation of this event.
        /// </summary>
        /// <returns>Text representation of this event.</returns>
        public override string ToString()
        {
            // A null VariableName is printed as empty text rather than throwing.
            return string.Format("Variable name: {0}, minimal value: {1}, maximal value: {2}", this.VariableName, this.MinimumValue, this.MaximumValue);
        }
    }
}
