using System;

namespace Zallelia.Mynos.Attributes
{
    /// <summary>
    ///     The expected type of the Field referenced by the attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ValueTypeAttribute : Attribute
    {
        /// <summary>
        /// The type is stored exactly as passed; null is not rejected.
        /// </summary>
        public ValueTypeAttribute(Type someDataType)
        {
            DataType = someDataType;
        }

        public Type DataType { get; private set; }
    }
}
