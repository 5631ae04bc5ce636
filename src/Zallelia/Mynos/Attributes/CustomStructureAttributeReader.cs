/*
 * Collects the attributes of type TAttributeType declared on TStructureType once, at construction,
 * and then hands them out as a list or by enumeration. The lookup passes false for inherit, so
 * attributes declared only on base types are left out.
 */
using System;
using System.Collections.Generic;

namespace Zallelia.Mynos.Attributes
{
    public class CustomStructureAttributeReader<TAttributeType, TStructureType> : IEnumerable<TAttributeType>
        where TAttributeType : Attribute
    {
        private List<TAttributeType> structureLevelAttributes;

        /**
         * Creates a new CustomStructureAttributeReader.
         * It reads the given attributes in the constructor so GetAttributes isn't an expensive method.
         */
        public CustomStructureAttributeReader()
        {
            structureLevelAttributes = new List<TAttributeType>();
            // Get structurelevel attributes
            TAttributeType[] atts = typeof(TStructureType).GetCustomAttributes(typeof(TAttributeType), false) as TAttributeType[];
            if (atts != null && atts.Length > 0)
                structureLevelAttributes.AddRange(atts);
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes to it show up in later
        /// enumerations.
        /// </summary>
        public List<TAttributeType> GetAttributes()
        {
            return structureLevelAttributes;
        }

        public IEnumerator<TAttributeType> GetEnumerator()
        {
            return structureLevelAttributes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return structureLevelAttributes.GetEnumerator();
        }
    }
}
