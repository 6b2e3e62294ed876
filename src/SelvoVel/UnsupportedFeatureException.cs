/*
 * A distinct exception type whose constructors pass their arguments to System.Exception; the
 * parameterless one supplies a fixed message.
 */
namespace SelvoVel
{
    public class UnsupportedFeatureException : System.Exception
    {
        /// <summary>
        /// Lets callers throw it without writing their own message text.
        /// </summary>
        public UnsupportedFeatureException()
            : base("This feature is not supported.")
        {

        }

        public UnsupportedFeatureException(string message)
            : base(message)
        {
        }

        public UnsupportedFeatureException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
