/*
 * Carries the outcome of a login to event handlers, and is built only through its static factories
 * because the constructor is private. A success holds the login type and the token. A failure
 * holds a message id and, in the format variants, exception details and message arguments, while
 * the success fields stay at their defaults.
 */
using System;
using Agatha.Common;
using ValneRex.Enum;

namespace SelvoVel
{
    public class LoginResultEventArgs : EventArgs
    {
        public bool Success { get; private set; }

        public ExceptionInfo ExInfo { get; private set; }

        public string MessageId { get; private set; }

        public object[] MessageArgs { get; private set; }

        public LoginType LoginType { get; private set; }

        public byte[] Token { get; private set; }
        
        LoginResultEventArgs() { }
        
        public static LoginResultEventArgs CreateSuccess(LoginType loginType, byte[] token)
        {
            return new LoginResultEventArgs
            {
                Success = true,
                LoginType = loginType,
                Token = token
            };
        }

        /// <summary>
        /// ExInfo and MessageArgs stay null in this variant.
        /// </summary>
        public static LoginResultEventArgs CreateFailure(string messageId)
        {
            return new LoginResultEventArgs
            {
                Success = false,
                MessageId = messageId
            };
        }

        /// <summary>
        /// Wraps the raw exception in an ExceptionInfo and passes it to the overload below.
        /// </summary>
        public static LoginResultEventArgs CreateFailureFormat(Exception ex, string messageId, object[] args)
        {
            return CreateFailureFormat(new ExceptionInfo(ex), messageId, args);
        }

        public static LoginResultEventArgs CreateFailureFormat(ExceptionInfo exInfo, string messageId, object[] args)
        {
            return new LoginResultEventArgs
            {
                Success = false,
                ExInfo = exInfo,
                MessageId = messageId,
                MessageArgs = args
            };
        }
    }
}
