/*
 * Holds a settable token, signature and login type for a single sign-on login.
 */
using ValneRex.Enum;

namespace ValneRex.Framework
{
    public interface ISingleSignOnLoginDetails
    {
        string Token { get; set; }

        string Signature { get; set; }

        LoginType LoginType { get; set; }
    }
}
