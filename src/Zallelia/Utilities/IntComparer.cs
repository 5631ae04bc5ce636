/*
 * An int equality comparer that uses plain value equality and int's own hash code.
 */
using System.Collections.Generic;

namespace Zallelia.Utilities
{
    public class IntComparer : IEqualityComparer<int>
    {
        #region IEqualityComparer<int> Members

        public bool Equals(int v1, int v2) { return v1 == v2; }

        public int GetHashCode(int v) { return v.GetHashCode(); }
        #endregion
    }
}
