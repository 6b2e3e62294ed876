/*
 * Exception type with a parameterless constructor and one that takes a message.
 */
using System;

namespace SelvoVel
{
    public class NetworkTimeout : Exception
    {
        public NetworkTimeout()
        {
        }

        public NetworkTimeout(string message)
            : base(message)
        {
        }
    }
}
