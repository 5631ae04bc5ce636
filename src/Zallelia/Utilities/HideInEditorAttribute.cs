/*
 * A marker attribute with no data, allowed several times per target and inherited.
 */
using System;

namespace Zallelia.Utilities
{
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct|
        AttributeTargets.Property|AttributeTargets.Field, AllowMultiple=true, Inherited=true)]
    public class HideInEditorAttribute : Attribute
    {
    }
}
