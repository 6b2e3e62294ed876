using System;

namespace Agatha.Common.Attributes
{
    /// <summary>
    /// Marks a request, a response or one of their parts as a message type of the services.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
    public sealed class DataContractAttribute : Attribute
    {
        /// <summary>
        /// True when the message type keeps object references, so that an object reached twice is
        /// written once.
        /// </summary>
        public bool IsReference { get; set; }
    }
}
