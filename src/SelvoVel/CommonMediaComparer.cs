using System;
using System.Collections;
using System.Collections.Generic;

namespace SelvoVel
{
    /// <summary>
    /// Implements a classic object comparer. This 
    /// comparer takes 2 objects and compares them based 
    /// on the md5 string.
    /// 
    /// We only provide a comparer that works with CommonMedia based 
    /// on the md5 string, this is NOT using the interface IComparable.
    /// 
    /// A sample usage:
    /// 
    ///     // sort using the comparer (by md5)
    ///     list.Sort(new CommonMediaComparer());
    /// 
    /// 
    /// Based on MSDN examples at http://msdn.microsoft.com/en-us/library/system.collections.icomparer.aspx
    /// </summary>
    public class CommonMediaComparer : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            CommonMedia xMedia = x as CommonMedia;
            CommonMedia yMedia = y as CommonMedia;

            // A null item or any non-CommonMedia object fails the cast, so sorting a list holding
            // one throws.
            if (xMedia == null || yMedia == null)
                throw new ArgumentException("This comparer only works for CommonMedia collections.");

            // Lowering both checksums before the ordinal compare makes the order ignore case. A
            // null MD5 throws here.
            return string.CompareOrdinal(xMedia.MD5.ToLower(), yMedia.MD5.ToLower());
        }
    }

}
