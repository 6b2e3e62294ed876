/*
 * Progress is computed on each read by calling GetProgress. That delegate must be assigned before
 * Progress is read.
 */
using System;

namespace ValneRex.Framework
{
    public class RequestInfoAutoProgress : RequestInfo
    {
        public Func<float> GetProgress;

        public override float Progress
        {
            get { return GetProgress(); }
        }
    }
}
