/*
 * Adapts the event-based EngineLogin into task-returning login calls. Login and LoginWithToken
 * create a TaskCompletionSource, subscribe to the engine's completion and failure events, then
 * start the request. Whichever event fires first removes both handlers and sets the task's result.
 * Every engine call uses the server address stored in the EngineAddress_sync preference, which
 * SaveAsUsersServer writes.
 */
using System;
using SelvoVel;
using QuaviTix.Tasks;
using ValneRex.Enum;
using ValneRex.Primitives;

namespace Lanvania.Framework
{
    public class EngineLoginAdapter : IServerLogin
    {
        private readonly EngineLogin _engineLogin;
        private readonly IPreferences _preferences;
        /// <summary>
        /// Holds the pending login; while its task is incomplete, further Login or LoginWithToken
        /// calls return that same task instead of starting another request.
        /// </summary>
        private TaskCompletionSource<LoginResult> _tcs;

        public EngineLoginAdapter(EngineLogin engineLogin, IPreferences preferences)
        {
            _engineLogin = engineLogin;
            _preferences = preferences;
        }

        public Task<LoginResult> Login(string login, string password, LoginType loginType)
        {
            if (_tcs != null && !_tcs.Task.IsCompleted)
            {
                // Return the same task so that if the user hits the login button twice, we don't have to worry about race conditions
                return _tcs.Task;
            }

            _tcs = new TaskCompletionSource<LoginResult>();
            // Handlers are attached before the engine call so that a completion raised during that
            // call is not missed.
            WireUpLoginComplete();

            if (loginType == LoginType.StudentOrTeacher)
            {
                _engineLogin.LoginStudentOrTeacher(login, password, _preferences.GetString("EngineAddress_sync"));
            }
            else if (loginType == LoginType.Teacher)
            {
                _engineLogin.LoginTeacher(login, password, _preferences.GetString("EngineAddress_sync"));
            }
            else if (loginType == LoginType.StudentAccountName)                                         
            {
                _engineLogin.LoginStudentAccountName(login, password, _preferences.GetString("EngineAddress_sync"));
            }
            else
            {
                throw new ArgumentException("Unknown login type");
            }

            return _tcs.Task;
        }

        private void WireUpLoginComplete()
        {
            _engineLogin.LoginComplete += EngineLoginOnLoginComplete;
            _engineLogin.LoginFailed += EngineLoginOnLoginFailed;
        }

        private void UnwireLoginComplete()
        {
            _engineLogin.LoginComplete -= EngineLoginOnLoginComplete;
            _engineLogin.LoginFailed -= EngineLoginOnLoginFailed;
        }

        public Task<LoginResult> ValidateServerName(string serverName)
        {
            // Server-name checks go straight to the engine's Ping and do not touch the pending
            // login task.
            return _engineLogin.Ping(serverName);
        }

        private void EngineLoginOnLoginComplete(object sender, LoginResultEventArgs loginResultEventArgs)
        {
            // Both handlers are removed so the next login subscribes afresh and this result is set
            // only once.
            UnwireLoginComplete();
            _tcs.SetResult(new LoginResult
                (
                 true,
                 loginResultEventArgs.LoginType,
                 loginResultEventArgs.MessageId,
                 loginResultEventArgs.MessageArgs,
                 loginResultEventArgs.Token
                ));
        }

        private void EngineLoginOnLoginFailed(object sender, LoginResultEventArgs loginResultEventArgs)
        {
            UnwireLoginComplete();
            // A failed login reports success false, the default LoginType and no token, and keeps
            // the engine's message id and arguments.
            _tcs.SetResult(new LoginResult(false, default(LoginType), loginResultEventArgs.MessageId, loginResultEventArgs.MessageArgs, null));
        }

        public Task<LoginResult> LoginWithToken(string token, string tokenSignature, LoginType loginType)
        {
            if (_tcs != null && !_tcs.Task.IsCompleted)
            {
                // Return the same task so that if the user hits the login button twice, we don't have to worry about race conditions
                return _tcs.Task;
            }

            _tcs = new TaskCompletionSource<LoginResult>();
            WireUpLoginComplete();

            if (token != null)
            {
                _engineLogin.LoginWithToken(token, tokenSignature, loginType, _preferences.GetString("EngineAddress_sync"));
            }
            else
            {
                throw new ArgumentException("Invalid token passed in!");
            }

            return _tcs.Task;
        }

        public void SaveAsUsersServer(string serverName)
        {
            _preferences.SetString("EngineAddress_sync", serverName);
            // Clearing the cloud site code makes PreferencesCloudSiteCodeProvider.HasValidSiteCode
            // false, so EngineOrCloudDetector routes later logins to the engine.
            _preferences.DeleteKey("CloudSiteCode_sync");
        }
    }
}
