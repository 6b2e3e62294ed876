/*
 * Exception whose parameterless constructor uses the ErrorMessage text, while the other
 * constructor takes the caller's message instead.
 */
using System;

namespace SelvoVel
{
    public class NoNetworkConnection : Exception
    {
        public const string ErrorMessage = "Network unavailable. Please connect to Wi-Fi or cellular network.";
        
        public NoNetworkConnection() : base(ErrorMessage)
        {
        }

        public NoNetworkConnection(string message)
            : base(message)
        {
        }
    }
}
