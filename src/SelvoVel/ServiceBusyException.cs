/*
 * An exception subclass with no added members; each constructor passes its arguments to
 * System.Exception.
 */
namespace SelvoVel
{
    public class ServiceBusyException : System.Exception
    {
        public ServiceBusyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps the original cause as InnerException.
        /// </summary>
        public ServiceBusyException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
