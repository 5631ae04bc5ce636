/*
 * Copies a collection's items into a new array in enumeration order, either unchanged or as the
 * strings their ToString returns.
 */
using System.Collections.Generic;

namespace Zallelia.Utilities
{
    public class CollectionUtils
    {
        public static TYPE[] ToArray<TYPE>(ICollection<TYPE> collection)
        {
            // The array is sized from Count before enumerating, so Count must equal the number of
            // items the enumerator yields.
            TYPE[] array = new TYPE[collection.Count];
            int i = 0;
            foreach (TYPE item in collection)
            {
                array[i] = item;
                ++i;
            }
            return array;
        }
        public static string[] ToStringArray<TYPE>(ICollection<TYPE> collection)
        {
            string[] array = new string[collection.Count];
            int i = 0;
            foreach (TYPE item in collection)
            {
                // A null item of a reference type makes this call throw.
                array[i] = item.ToString();
                ++i;
            }
            return array;
        }
    }
}
