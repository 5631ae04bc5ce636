/*
 * Defines the SerializeMethod choices and an attribute that attaches a type, default value,
 * version and method to classes, structs, properties or fields, allowed several times per target
 * and inherited.
 */
using System;

namespace Zallelia.Utilities
{
    public enum SerializeMethod
    {
        Never,
        Assign,
        Content,
        Binary,
        Auto,
    }

    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct|
        AttributeTargets.Property|AttributeTargets.Field, AllowMultiple=true, Inherited=true)]
    public class SerializeAttribute : Attribute
    {
        public Type Type { get; set; }

        private object defaultValue;
        public object Default { get { return defaultValue; } set { defaultValue = value; } }

        public Zallelia.Mynos.VersionInfo Version { get; set; }

        /// <summary>
        /// Starts as Auto, so applying the attribute without naming a method yields Auto.
        /// </summary>
        private SerializeMethod serializeMethod = SerializeMethod.Auto;
        public SerializeMethod SerializeMethod { get { return serializeMethod; } set { serializeMethod = value; } }

        /// <summary>
        /// Builds a bracketed string listing all four property values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[SerializeAttribute: Type={0}, Default={1}, Version={2}, SerializeMethod={3}]",
                this.Type, this.Default, this.Version, this.SerializeMethod);
        }
    }
}
