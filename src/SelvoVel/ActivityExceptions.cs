/*
 * Declares three exception types, ServerOutOfDate, ClientOutOfDate and InvalidStartToken. Each has
 * only a parameterless constructor and one taking a message, and none adds fields or behaviour.
 */
using System;

namespace SelvoVel
{
    public class ServerOutOfDate : Exception
    {
        public ServerOutOfDate()
        {
        }

        public ServerOutOfDate(string message) : base(message)
        {
        }
    }

    public class ClientOutOfDate : Exception
    {
        public ClientOutOfDate()
        {
        }

        public ClientOutOfDate(string message) : base(message)
        {
        }
    }

    public class InvalidStartToken : Exception
    {
        public InvalidStartToken()
        {
        }

        public InvalidStartToken(string message) : base(message)
        {
        }
    }
}
