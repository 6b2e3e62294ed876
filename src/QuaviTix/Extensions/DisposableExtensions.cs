using System;

namespace QuaviTix.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the object when there is one; a null reference is a no-op.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
