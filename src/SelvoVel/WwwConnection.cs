/*
 * Exception type with a parameterless constructor and one that takes a message.
 */
using System;

namespace SelvoVel
{
    public class WwwConnection : Exception
    {
        public WwwConnection()
        {
        }

        public WwwConnection(string message)
            : base(message)
        {
        }
    }
}
