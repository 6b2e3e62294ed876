/*
 * Routes login calls to the cloud or the engine login service, and decides which of the two stores
 * a server name once it has been validated. Login routing follows the site code provider, while
 * SaveAsUsersServer follows the useEngine flag set by the last ValidateServerName call.
 */
using System;
using System.Linq;
using QuaviTix.Tasks;
using ValneRex.Enum;
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    public class EngineOrCloudDetector : IServerLogin
    {
        private readonly IServerLogin _engine;
        private readonly IServerLogin _cloud;
        private readonly IPreferences _preferences;
        readonly ICloudSiteCodeProvider _cloudSiteCodeProvider;
        /// <summary>
        /// Stays false until a server name validates against the engine, so SaveAsUsersServer goes
        /// to the cloud if validation never ran.
        /// </summary>
        private bool useEngine;

        public EngineOrCloudDetector(IServerLogin engine, IServerLogin cloud, IPreferences preferences, ICloudSiteCodeProvider cloudSiteCodeProvider)
        {
            _engine = engine;
            _cloud = cloud;
            _preferences = preferences;
            _cloudSiteCodeProvider = cloudSiteCodeProvider;
        }

        public Task<LoginResult> Login(string login, string password, LoginType loginType = LoginType.StudentOrTeacher)
        {
            return UseCloud ? _cloud.Login(login, password, loginType) : _engine.Login(login, password, loginType);
        }

        public Task<LoginResult> LoginWithToken(string token, string tokenSignature, LoginType loginType)
        {
            return UseCloud ? _cloud.LoginWithToken(token, tokenSignature, loginType) : _engine.LoginWithToken(token, tokenSignature, loginType);
        }

        public Task<LoginResult> ValidateServerName(string serverName)
        {
            var result = new TaskCompletionSource<LoginResult>();
            // In this method the cloud is always tried first; the engine is only tried after a
            // cloud failure.
            _cloud.ValidateServerName(serverName).ContinueWith(x =>
            {
                if (x.Result.Success)
                {
                    useEngine = false;
                    result.SetResult(x.Result);
                }
                else
                {
                    // Names that contain @, or that are all digits and longer than 10 characters,
                    // skip the engine. For example "12345678901" returns the cloud's failure,
                    // while "school1" goes to the engine, and so does the empty string: it has no
                    // characters, so All is true, but its length is 0.
                    if (!serverName.Contains("@") && (!serverName.ToCharArray().All(Char.IsDigit) || serverName.Length <= 10))
                    {
                        _engine.ValidateServerName(serverName).ContinueWith(y =>
                        {
                            var engineResult = y.Result;
                            if (y.Result.Success)
                            {
                                useEngine = true;
                            }
                            else if (engineResult.MessageId == null)
                            {
                                // An engine failure without a message id is replaced by a result
                                // whose MessageId is ServerNameInvalidFormat.
                                engineResult = new LoginResult {MessageId = "ServerNameInvalidFormat"};
                            }

                            result.SetResult(engineResult);
                        }, TaskContinuationOptions.ExecuteSynchronously);
                    }
                    else
                    {
                        result.SetResult(x.Result);
                    }
                }
            }, TaskContinuationOptions.ExecuteSynchronously);

            return result.Task;
        }

        private bool UseCloud
        {
            get { return _cloudSiteCodeProvider.HasValidSiteCode; }
        }

        public void SaveAsUsersServer(string serverName)
        {
            if (useEngine)
            {
                _engine.SaveAsUsersServer(serverName);
            }
            else
            {
                _cloud.SaveAsUsersServer(serverName);
            }
        }
    }
}
