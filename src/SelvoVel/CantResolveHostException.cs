/*
 * A separate exception type that callers can catch on its own; it adds no state to
 * System.Exception.
 */
namespace SelvoVel
{
    public class CantResolveHostException : System.Exception
    {
        public CantResolveHostException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public CantResolveHostException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
