/*
 * An exception type of its own, so handlers can catch it apart from other failures.
 */
namespace SelvoVel
{
    public class ConnectToHostException : System.Exception
    {
        public ConnectToHostException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the lower-level cause in InnerException.
        /// </summary>
        public ConnectToHostException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
