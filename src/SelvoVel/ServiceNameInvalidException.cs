/*
 * Exception whose message is ErrorMessage joined directly to the server name with no separator, so
 * "srv" gives "The server name is incorrect.srv".
 */
using System;

namespace SelvoVel
{
    public class ServiceNameInvalidException : Exception
    {
        public const string ErrorMessage = "The server name is incorrect.";
        
        public ServiceNameInvalidException(string serverName) : base(ErrorMessage + serverName)
        {
        }
        
        public ServiceNameInvalidException(string serverName, Exception inner) : base(ErrorMessage + serverName, inner)
        {
        }
    }
}
