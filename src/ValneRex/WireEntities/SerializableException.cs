/*
 * Copies an Exception's type name, message, stack trace and inner-exception chain into plain
 * settable properties so the data can be serialized.
 */
using System;

namespace ValneRex.WireEntities
{
    public class SerializableException
    {
        public string ExceptionType { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public SerializableException InnerException { get; set; }

        public string FullDetails { get; set; }

        public SerializableException()
        {
            //need to have a null ctor for serialization for some reason
        }

        /// <summary>
        /// Inner exceptions are copied recursively with root false, so only the outermost copy
        /// fills FullDetails, whose ToString text already includes the inner exceptions.
        /// </summary>
        public SerializableException(Exception e, bool root = true)
        {
            ExceptionType = e.GetType().ToString();
            Message = e.Message;
            StackTrace = e.StackTrace;
            InnerException = e.InnerException == null ? null : new SerializableException(e.InnerException, false);

            if (!root) return;
            FullDetails = e.ToString();
        }
    }
}
