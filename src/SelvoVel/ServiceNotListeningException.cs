/*
 * A dedicated exception type with no extra state, so catch blocks can single it out.
 */
namespace SelvoVel
{
    public class ServiceNotListeningException : System.Exception
    {
        public ServiceNotListeningException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception holds the original cause.
        /// </summary>
        public ServiceNotListeningException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
