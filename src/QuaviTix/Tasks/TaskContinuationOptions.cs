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
        ExecuteSynchronously = 0x80000,

        /// <summary>
        /// Same value as the library's OnlyOnRanToCompletion.
        /// </summary>
        OnlyOnRanToCompletion = 0x60000,

        /// <summary>
        /// Same value as the library's AttachedToParent.
        /// </summary>
        AttachedToParent = 0x4,

        /// <summary>
        /// Same value as the library's NotOnFaulted.
        /// </summary>
        NotOnFaulted = 0x20000
    }
}
