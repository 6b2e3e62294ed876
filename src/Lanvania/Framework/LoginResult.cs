/*
 * Carries the outcome of a login attempt: a success flag, the login type used, a message id with
 * optional format arguments, and an optional token byte array.
 */
using ValneRex.Enum;

namespace Lanvania.Framework
{
    public struct LoginResult
    {
        public LoginType LoginType;
        public bool Success;
        public string MessageId;
        public object[] MessageArgs;
        public byte[] Token;

        /// <summary>
        /// MessageArgs and Token stay null when the caller omits them.
        /// </summary>
        public LoginResult(bool success, LoginType loginType, string messageId, object[] messageArgs = null, byte[] token = null)
        {
            this.Success = success;
            this.LoginType = loginType;
            this.MessageId = messageId;
            this.MessageArgs = messageArgs;
            this.Token = token;
        }
    }
}
