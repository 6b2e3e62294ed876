using System;
using System.Collections.Generic;
using Agatha.Common;
using Lanvania.Framework.ServerCommunication;
using Lanvania.Services.RequestsAndResponses;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using SelvoVel;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;

namespace Lanvania.Framework
{
    /// <summary>
    /// The engine's login client, over REST at http://(engine address)/engine/. A login posts the
    /// name and password (or the single sign-on token) as a form and raises LoginComplete or
    /// LoginFailed once. The engine answers a login in JSON with the user's role and session token;
    /// a student's answer also carries the name, first language and session minutes, and starts the
    /// student's session: the token is kept as the session's StartStudentResponse.
    /// </summary>
    public class EngineLogin
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ISessionData _sessionData;
        private readonly ISessionTimes _sessionTimes;
        private readonly IPreferences _preferences;
        private readonly ILogger _logger;

        public EngineLogin(IRestClientFactory restClientFactory, IDynamicDataProvider dynamicDataProvider, ISessionData sessionData,
            ISessionTimes sessionTimes, IPreferences preferences, ILogger logger)
        {
            _restClientFactory = restClientFactory;
            _dynamicDataProvider = dynamicDataProvider;
            _sessionData = sessionData;
            _sessionTimes = sessionTimes;
            _preferences = preferences;
            _logger = logger;
        }

        public event EventHandler<LoginResultEventArgs> LoginComplete;
        public event EventHandler<LoginResultEventArgs> LoginFailed;

        /// <summary>
        /// The engine's address with the path of one of its calls, e.g. "http://school:8080/engine/login".
        /// </summary>
        public static string EngineUrl(string engineAddress, string call)
        {
            var address = (engineAddress ?? string.Empty).Trim().TrimEnd('/');
            return (address.Contains("://") ? address : "http://" + address) + "/engine/" + call;
        }

        /// <summary>
        /// Whether an engine answers at the address: an HTTP error gives UnknownServer, no answer
        /// at all CantConnectToServer.
        /// </summary>
        public Task<LoginResult> Ping(string serverName)
        {
            if (string.IsNullOrEmpty(serverName) || serverName.Contains(" "))
            {
                return Task.FromResult(new LoginResult(false, LoginType.None, "ServerNameInvalidFormat"));
            }

            return _restClientFactory.Create(HttpVerb.Get, EngineUrl(serverName, "ping")).Execute(CallFlags.Async | CallFlags.EnableLogging)
                .ContinueWith(task => task.Result.IsSuccess
                    ? new LoginResult(true, LoginType.None, string.Empty)
                    : new LoginResult(false, LoginType.None, IsHttpError(task.Result) ? "UnknownServer" : "CantConnectToServer"),
                    TaskContinuationOptions.ExecuteSynchronously);
        }

        public void LoginStudentOrTeacher(string login, string password, string engineAddress)
        {
            Login(login, password, LoginType.StudentOrTeacher, engineAddress);
        }

        public void LoginTeacher(string login, string password, string engineAddress)
        {
            Login(login, password, LoginType.Teacher, engineAddress);
        }

        public void LoginStudentAccountName(string login, string password, string engineAddress)
        {
            Login(login, password, LoginType.StudentAccountName, engineAddress);
        }

        /// <summary>
        /// A single sign-on login: the token and its signature that the sign-on page gave.
        /// </summary>
        public void LoginWithToken(string token, string tokenSignature, LoginType loginType, string engineAddress)
        {
            Post(EngineUrl(engineAddress, "login/token?type=" + loginType), "token=" + FormEncode(token) + "&signature=" + FormEncode(tokenSignature), token);
        }

        private void Login(string login, string password, LoginType loginType, string engineAddress)
        {
            Post(EngineUrl(engineAddress, "login?type=" + loginType), "username=" + FormEncode(login) + "&password=" + FormEncode(password), login);
        }

        /// <summary>
        /// Credentials go as a form, whose body the rest client does not log.
        /// </summary>
        private void Post(string url, string body, string user)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
            _restClientFactory.Create(HttpVerb.Post, url, body, headers)
                .Execute(CallFlags.Async | CallFlags.EnableLogging | CallFlags.RemoveSensitiveData)
                .ContinueWith(task => LoginAnswered(task.Result, user), TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// 401 and 403 mean the name or password is wrong, no HTTP answer at all that the engine
        /// can't be reached.
        /// </summary>
        private void LoginAnswered(RestResponse response, string user)
        {
            if (!response.IsSuccess)
            {
                var messageId = response.StatusCode == 401 || response.StatusCode == 403 ? "AccountNameIncorrect"
                    : IsHttpError(response) ? "LoginError" : "CantConnectToServer";
                LoginFailed.RaiseEvent(this, LoginResultEventArgs.CreateFailureFormat((ExceptionInfo)null, messageId, new object[] { response.ErrorDetails }));
                return;
            }

            var answer = _dynamicDataProvider.ToDictionary(response.Content);
            var token = Convert.FromBase64String(answer["Token"].ToString());
            LoginType loginType;
            if (!answer["LoginType"].ToString().ToEnum(out loginType))
            {
                loginType = LoginType.None;
            }

            if (loginType == LoginType.Student)
            {
                StartStudentSession(answer, token, user);
            }

            LoginComplete.RaiseEvent(this, LoginResultEventArgs.CreateSuccess(loginType, token));
        }

        /// <summary>
        /// The server answered with an HTTP error status (the web client's error text starts with
        /// it), rather than not at all.
        /// </summary>
        private static bool IsHttpError(RestResponse response)
        {
            return response.StatusCode >= 400 && response.StatusCode < 600 && response.ErrorDetails != null &&
                   response.ErrorDetails.StartsWith(response.StatusCode.ToString());
        }

        private static string FormEncode(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

        private void StartStudentSession(Dictionary<string, object> answer, byte[] token, string user)
        {
            Persistent.SessionVariables["StartStudentResponse"] = new StartStudentResponse { Token = token };
            _preferences.SetString("StudentNumber", user);

            object value;
            var studentName = answer.TryGetValue("StudentName", out value) ? value.ToString() : user;
            _sessionData.StudentName = studentName;
            Student.StudentName = studentName;

            Language firstLanguage;
            if (answer.TryGetValue("FirstLanguage", out value) && value.ToString().ToEnum(out firstLanguage))
            {
                Student.L1 = firstLanguage;
            }

            _sessionTimes.SessionPrescribedTime = answer.TryGetValue("SessionMinutes", out value) && value is long
                ? TimeSpan.FromMinutes((long)value)
                : TimeSpan.MaxValue;
            // The heartbeat is the cloud's student data service; the engine keeps its own session.
            _sessionTimes.SessionStarted(shouldSendHeartbeat: false);
            _logger.InfoFormat("EngineLogin: student {0} started a session", user);
        }
    }
}
