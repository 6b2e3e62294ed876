/*
 * Defines asynchronous login by credentials or by a signed token, server-name validation, and
 * saving a name as the user's server.
 */
using QuaviTix.Tasks;
using ValneRex.Enum;

namespace Lanvania.Framework
{
    public interface IServerLogin
    {
        /// <summary>
        /// The default ORs Student and Teacher, so both flags are passed together unless the caller
        /// narrows them.
        /// </summary>
        Task<LoginResult> Login(string login, string password, LoginType loginType = LoginType.Student | LoginType.Teacher);
        Task<LoginResult> LoginWithToken(string token, string tokenSignature, LoginType loginType);
        Task<LoginResult> ValidateServerName(string serverName);
        void SaveAsUsersServer(string serverName);
    }
}
