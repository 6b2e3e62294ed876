using System;
using System.Threading.Tasks;

namespace QuaviTix.Tasks
{
    /// <summary>
    /// Within this namespace, this type hides the System.Threading.Tasks enum of the same name.
    /// </summary>
    [Flags]
    public enum TaskContinuationOptions
    {
        /// <summary>
        /// Same value as the library's ExecuteSynchronously, so casts between them agree.
        /// </summary>
        ExecuteSynchronously = 0x80000
    }
}
