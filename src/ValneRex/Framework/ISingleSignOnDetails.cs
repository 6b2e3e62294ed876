/*
 * Reports whether single sign-on is enabled and what its redirect URL is, and initializes
 * asynchronously to a result.
 */
using QuaviTix.Tasks;

namespace ValneRex.Framework 
{
    public interface ISingleSignOnDetails
    {
        string GetRedirectUrl();

        bool IsSingleSignOnEnabled();

        Task<SingleSignOnDetailsResult> Intialize();
    }
}
