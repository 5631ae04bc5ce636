/*
 * Defines the condition tree that trigger statements test: an abstract Condition with eight
 * concrete kinds, each reporting a fixed ConditionType so consumers can switch on Type instead of
 * testing runtime types. And, Or and Not hold child Condition objects, so conditions nest to any
 * depth, while Int, Bool and String compare ConditionValue operands. Nothing here evaluates a
 * condition. These are plain data shaped for XmlSerializer, and each explicit constructor fills
 * children and operands with defaults, so a freshly built node has no null parts.
 */
using System;
using System.Xml.Serialization;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Triggers
{
    public interface ICondition
    {
        ConditionType Type { get;}
    }

    /// <summary>
    /// XmlInclude names every concrete subclass so XmlSerializer can write and read a property
    /// declared as Condition whatever derived object it holds; a new condition kind must be listed
    /// here as well as in ConditionType, or serializing it throws.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ConditionAnd))]
    [XmlInclude(typeof(ConditionTrue))]
    [XmlInclude(typeof(ConditionOr))]
    [XmlInclude(typeof(ConditionNot))]
    [XmlInclude(typeof(ConditionInt))]
    [XmlInclude(typeof(ConditionFalse))]
    [XmlInclude(typeof(ConditionString))]
    [XmlInclude(typeof(ConditionBool))]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public abstract class Condition : ICondition
    {
        /// <summary>
        /// Each subclass computes this from a constant rather than storing it. XmlSerializer skips
        /// get-only properties, so the XML element type alone identifies the kind when reading
        /// back.
        /// </summary>
        public abstract ConditionType Type { get; }
    }

    #region ConditionTrue
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionTrue : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.True;
            }
        }
    }
    #endregion
    #region ConditionNot
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionNot : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.Not;
            }
        }

        /// <summary>
        /// Defaults to negating ConditionTrue so Negated is non-null after construction; the setter
        /// still accepts null.
        /// </summary>
        public ConditionNot()
        {
            this.Negated = new ConditionTrue();
        }

        public Condition Negated { get; set; }
    }
    #endregion
    #region ConditionValue
    /// <summary>
    /// Operand for the comparison conditions. Unlike the Condition types it has no Type of its own,
    /// and it keeps its content as text, so even integer constants are stored as strings such as
    /// "0".
    /// </summary>
    [Serializable]
    public class ConditionValue
    {
        /// <summary>
        /// Holds one ConditionValueType member, which says how Value is to be taken: as a constant,
        /// or as a reserved, user or dialogue variable.
        /// </summary>
        public ConditionValueType ValueType { get; set; }
        public string Value { get; set; }
    }
    #endregion
    #region ConditionOr
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionOr : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.Or;
            }
        }

        /// <summary>
        /// Both branches start as ConditionTrue, so a new Or node has no null branch; And does the
        /// same below.
        /// </summary>
        public ConditionOr()
        {
            this.First = new ConditionTrue();
            this.Second = new ConditionTrue();
        }

        public Condition First { get; set; }
        public Condition Second { get; set; }
    }
    #endregion
    #region ConditionInt
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionInt : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.Int;
            }
        }

        /// <summary>
        /// Defaults to comparing the constant 0 with the constant 0 using Equal; Comparison can be
        /// any of the six ComparisonTypeInt operators.
        /// </summary>
        public ConditionInt()
        {
            this.FirstValue = new ConditionValue { Value = "0", ValueType = ConditionValueType.Constant };
            this.SecondValue = new ConditionValue { Value = "0", ValueType = ConditionValueType.Constant };
            this.Comparison = ComparisonTypeInt.Equal;
        }

        public ConditionValue FirstValue { get; set; }
        public ConditionValue SecondValue { get; set; }
        public ComparisonTypeInt Comparison { get; set; }
    }
    #endregion
    #region ConditionFalse
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionFalse : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.False;
            }
        }
    }
    #endregion
    #region ConditionBool
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionBool : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.Bool;
            }
        }

        public ConditionBool()
        {
            // Starts as the constant text "true", stored as a string like every ConditionValue.
            this.Value = new ConditionValue { Value = "true", ValueType = ConditionValueType.Constant };
        }

        public ConditionValue Value { get; set; }
    }
    #endregion
    #region ConditionAnd
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionAnd : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.And;
            }
        }

        public ConditionAnd()
        {
            this.First = new ConditionTrue();
            this.Second = new ConditionTrue();
        }

        public Condition First { get; set; }
        public Condition Second { get; set; }
    }
    #endregion
    #region ConditionString
    [Serializable]
    [XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    public class ConditionString : Condition
    {
        public override ConditionType Type
        {
            get
            {
                return ConditionType.String;
            }
        }

        /// <summary>
        /// Both operands default to constant empty strings compared with Equal.
        /// ComparisonTypeString offers only Equal and NotEqual, so no ordering comparison can be
        /// expressed.
        /// </summary>
        public ConditionString()
        {
            this.FirstValue = new ConditionValue { Value = string.Empty, ValueType = ConditionValueType.Constant };
            this.SecondValue = new ConditionValue { Value = string.Empty, ValueType = ConditionValueType.Constant };
            this.Comparison = ComparisonTypeString.Equal;
        }

        public ConditionValue FirstValue { get; set; }
        public ConditionValue SecondValue { get; set; }
        public ComparisonTypeString Comparison { get; set; }
    }
    #endregion
}
