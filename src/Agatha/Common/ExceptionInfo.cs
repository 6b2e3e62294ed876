using System;
using QuaviTix.Diagnostics;

namespace Agatha.Common
{
    /// <summary>
    /// The transportable form of an exception that a response or a login result carries: its
    /// type, message, stack trace and inner exceptions as text.
    /// </summary>
    public class ExceptionInfo : SerializableException
    {
        /// <summary>
        /// Only used for serialization.
        /// </summary>
        public ExceptionInfo()
        {
        }

        public ExceptionInfo(Exception exception)
            : base(exception)
        {
        }
    }
}
