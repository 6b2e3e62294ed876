using ValneRex.Enum;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// The single sign-on token and signature that a sign-on URL brought, until the login screen
    /// logs in with them (it clears them after the attempt).
    /// </summary>
    public class SingleSignOnLoginDetails : ISingleSignOnLoginDetails
    {
        public string Token { get; set; }

        public string Signature { get; set; }

        public LoginType LoginType { get; set; }
    }
}
