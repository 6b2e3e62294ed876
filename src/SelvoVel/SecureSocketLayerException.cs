/*
 * Exception whose message is the error text given to its constructor.
 */
using System;

namespace SelvoVel
{
    public class SecureSocketLayerException : Exception
    {
        public SecureSocketLayerException(string error) : base(error)
        {
        }
    }
}
