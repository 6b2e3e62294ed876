using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel
{
    /// <summary>
    /// comparer that compares the md5 of common media objects
    /// 
    /// Based on MSDN example from EqualityComparer<T>: http://msdn.microsoft.com/en-us/library/ms132151.aspx
    /// </summary>
    public class CommonMediaMD5Comparer : IEqualityComparer<CommonMedia>
    {
        #region IEqualityComparer<CommonMedia> Members

        bool IEqualityComparer<CommonMedia>.Equals(CommonMedia x, CommonMedia y)
        {
            // Exact, case-sensitive match: one checksum written in upper and in lower case counts
            // as two items.
            return x.MD5.Equals(y.MD5);
        }

        int IEqualityComparer<CommonMedia>.GetHashCode(CommonMedia obj)
        {
            // Hashes the same text Equals compares, keeping the two consistent.
            return obj.MD5.GetHashCode();
        }

        #endregion
    }
}
