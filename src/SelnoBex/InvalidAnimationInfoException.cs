/*
 * Exception type with the three usual constructors and a settable InvalidJSON string that no
 * constructor fills in.
 */
using System;

namespace SelnoBex
{
    public class InvalidAnimationInfoException : Exception
    {
        public InvalidAnimationInfoException() { }
        public InvalidAnimationInfoException(string message) : base(message) { }
        public InvalidAnimationInfoException(string message, Exception e) : base(message, e) { }

        public string InvalidJSON { get; set; }
    }
}
