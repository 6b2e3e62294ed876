/*
 * Pairs a class name with a sequence name and gives the pair value equality: CompareTo matches
 * both strings, Equals reuses it, and GetHashCode mixes both strings' hashes.
 */
using System;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// A key value pair showing the mapping from class name to sequence name
    /// </summary>
    public class ActivityNamePair : IComparable
    {
        public string ClassName { get; set; }

        public string SequenceName { get; set; }
        
        /// <summary>
        /// Returns only 0 when both names match or 1 otherwise, so it separates matches from
        /// mismatches rather than giving an order.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null) return 1;

            ActivityNamePair activityNamePair = obj as ActivityNamePair;

            if (activityNamePair != null)
                return (ClassName == activityNamePair.ClassName && SequenceName == activityNamePair.SequenceName) ? 0 : 1;
            
            throw new ArgumentException("Object is not ActivityNamePair");
        }

        public override int GetHashCode()
        {
            int hash = 13;
            // Each step computes hash * (7 + stringHash); if both string hashes were 0, the result
            // would be 13 * 7 * 7 = 637.
            hash *= 7 + this.ClassName.GetHashCode();
            hash *= 7 + this.SequenceName.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Rejecting other types here keeps CompareTo from throwing its ArgumentException.
            if (obj as ActivityNamePair == null) return false;
            return this.CompareTo(obj) == 0;
        }
    }
}
