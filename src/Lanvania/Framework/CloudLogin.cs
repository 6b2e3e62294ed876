/*
 * Signs users in against the cloud manager service with an OAuth token request, either by name and
 * password or by a signed single sign-on token, and checks site codes before they are saved. Both
 * sign-in paths post a form-encoded token request. On success they hand the reply to
 * HandleSuccess, which fills the shared token info and session state and, for students only,
 * fetches the student record before completing. Failures go to HandleError, which turns the status
 * code into a LoginResult carrying a message key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.WireEntities;
using WrittenLanguage = Lanvania.Data.Runtime.WrittenLanguage;

namespace Lanvania.Framework
{
    public class CloudLogin : IServerLogin
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly ISessionData _sessionData;
        private readonly IPreferences _preferences;
        private readonly ICloudUrlProvider _cloudUrlProvider;
        private readonly ICloudClientIdProvider _cloudClientIdProvider;
        private readonly IOAuthTokenInfo _oAuthTokenInfo;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ISessionTimes _sessionTimes;
        private readonly ICloudSiteCodeProvider _cloudSiteCodeProvider;

        public CloudLogin(IRestClientFactory restClientFactory,
                          ISessionData sessionData,
                          IPreferences preferences,
                          ICloudUrlProvider cloudUrlProvider,
                          ICloudClientIdProvider cloudClientIdProvider,
                          IOAuthTokenInfo oAuthTokenInfo,
                          IDynamicDataProvider dynamicDataProvider,
                          ISessionTimes sessionTimes,
                          ICloudSiteCodeProvider cloudSiteCodeProvider) {
            _restClientFactory = restClientFactory;
            _sessionData = sessionData;
            _preferences = preferences;
            _cloudUrlProvider = cloudUrlProvider;
            _cloudClientIdProvider = cloudClientIdProvider;
            _oAuthTokenInfo = oAuthTokenInfo;
            _dynamicDataProvider = dynamicDataProvider;
            _sessionTimes = sessionTimes;
            _cloudSiteCodeProvider = cloudSiteCodeProvider;
        }

        public Task<LoginResult> Login(string login, string password, LoginType loginType = LoginType.Both) {
            Uri url = new Uri(_cloudUrlProvider.ManagerApi, "token");
            // Student logins are qualified with the site code when the Student bit is set in
            // loginType and a valid code exists: login "student1" with site code "abc" is sent as
            // "student1@abc". Teacher-only logins are sent unchanged.
            if ( ((int)loginType & (int)LoginType.Student) == (int)LoginType.Student && _cloudSiteCodeProvider.HasValidSiteCode)
                login += "@" + _cloudSiteCodeProvider.SiteCode;

            // User name and password are percent-encoded so characters such as & or = cannot break
            // the form; "a b&c" is sent as "a%20b%26c". The client id is inserted as it stands.
            string dataString = string.Format("grant_type=password&username={0}&password={1}&client_id={2}", FormEncode(login), FormEncode(password), _cloudClientIdProvider.Id);
            // The client secret is sent only when one is configured; a null secret leaves the
            // field out entirely.
            if (_cloudClientIdProvider.Secret != null)
                dataString += string.Format("&client_secret={0}", _cloudClientIdProvider.Secret);

            Dictionary<string, string> headers = new Dictionary<string, string> {{"Content-Type", "application/x-www-form-urlencoded"}};

            IRestClient restClient = _restClientFactory.Create(HttpVerb.POST, url.ToString(), dataString, headers);
            TaskCompletionSource<LoginResult> tcs = new TaskCompletionSource<LoginResult>();
            restClient.Execute(CallFlags.Async | CallFlags.EnableLogging | CallFlags.RemoveSensitiveData).ContinueWith(task => {
                if (task.Result.IsSuccess) {
                    // On success the outer task waits for HandleSuccess, which makes a second
                    // request for students, so a student login is not complete until the student
                    // record has been applied.
                    HandleSuccess(task.Result.Content).ContinueWith(successTask => {
                        tcs.SetResult(successTask.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                } else {
                    tcs.SetResult(HandleError(loginType, task.Result.StatusCode, task.Result.ErrorDetails));
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        public Task<LoginResult> ValidateServerName(string serverName) {
            if (serverName.Contains("://")) {
                TaskCompletionSource<LoginResult> badLoginNameTaskCompletionSource = new TaskCompletionSource<LoginResult>();
                badLoginNameTaskCompletionSource.SetResult(new LoginResult(false, LoginType.Teacher, string.Empty));
                return badLoginNameTaskCompletionSource.Task;
            }
            SiteCodeInfo siteCodeInfo = SiteCodeInfo.Parse(serverName);
            _cloudUrlProvider.EnvironmentPrefix = siteCodeInfo.EnvironmentPrefix;
            Uri url = new Uri(_cloudUrlProvider.ManagerApi, "v0.9/authenticationSiteCodes/" + siteCodeInfo.SiteCode);
            IRestClient restClient = _restClientFactory.Create(HttpVerb.GET, url.ToString());
            return restClient.Execute(CallFlags.Async | CallFlags.EnableLogging | CallFlags.RemoveSensitiveData).ContinueWith(task => {
                if (task.Result.IsSuccess)
                    return new LoginResult(true, LoginType.Teacher, string.Empty);
                // Failures here are classed as Teacher, so a 400 reply gives
                // "TeacherNameIncorrect".
                return HandleError(LoginType.Teacher, task.Result.StatusCode, task.Result.ErrorDetails);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Only status 400 is read as bad credentials. Teacher and Student get their own keys,
        /// while any other login type checks the error text case-insensitively for time_restriction
        /// and otherwise gives "AccountNameIncorrect". Every other status gives "LoginError" with
        /// the raw error text as its argument; for example, 500 with "timeout" gives LoginError
        /// with {"timeout"}.
        /// </summary>
        private LoginResult HandleError(LoginType loginType, int responseCode, string error) {
            if (responseCode == 400) {
                if (loginType == LoginType.Teacher)
                    return new LoginResult(false, LoginType.None, "TeacherNameIncorrect");
                if (loginType == LoginType.Student)
                    return new LoginResult(false, LoginType.None, "StudentNameIncorrect");
                return error.ToLower().Contains("time_restriction") ? new LoginResult(false, LoginType.None, "TimeRestriction") : new LoginResult(false, LoginType.None, "AccountNameIncorrect");
            }
            return new LoginResult(false, LoginType.None, "LoginError", new object[] {error});
        }

        /// <summary>
        /// Parses the token reply into the shared token info, which later steps read through its
        /// indexer, then takes the login type from the role claim. An unknown role still produces a
        /// successful result, with LoginType.None. The result carries the access token as UTF-8
        /// bytes.
        /// </summary>
        private Task<LoginResult> HandleSuccess(string response) {
            _oAuthTokenInfo.ParseJson(response);

            LoginType loginType;

            switch (_oAuthTokenInfo["role"]) {
                case "Student":
                    loginType = LoginType.Student;
                    string studentName = _oAuthTokenInfo["displayName"];
                    _sessionData.StudentName = studentName;
                    global::ValneRex.Static.Student.StudentName = studentName;
                    _sessionData.Product = GetProductFromPrefs();
                    break;

                case "Teacher":
                case "Administrator":
                case "ILAdmin":
                    loginType = LoginType.Teacher;
                    break;

                default:
                    loginType = LoginType.None;
                    break;
            }

            // The result is built before the student lookup so the same successful result can be
            // returned once the record has been applied.
            LoginResult loginResult = new LoginResult(true, loginType, string.Empty, null, Encoding.UTF8.GetBytes(_oAuthTokenInfo.AccessToken));

            if (loginType == LoginType.Student) {
                // Load student details
                TaskCompletionSource<LoginResult> tcs = new TaskCompletionSource<LoginResult>();
                // The student record is fetched by the id claim from the token just parsed. If
                // this request fails, the whole login reports failure through HandleError with
                // Student type, even though a token was issued.
                Uri studentInfoUrl = new Uri(_cloudUrlProvider.ManagerApi, "v0.9/students/" + _oAuthTokenInfo["id"]);
                IRestClient client = _restClientFactory.Create(HttpVerb.GET, studentInfoUrl.ToString());
                client.Execute(CallFlags.Async | CallFlags.EnableLogging | CallFlags.RemoveSensitiveData).ContinueWith(studentInfoResult => {
                    if (studentInfoResult.Result.IsSuccess) {
                        SetStudentDetails(studentInfoResult.Result.Content);
                        tcs.SetResult(loginResult);
                    } else
                        tcs.SetResult(HandleError(loginType, studentInfoResult.Result.StatusCode, studentInfoResult.Result.ErrorDetails));
                }, TaskContinuationOptions.ExecuteSynchronously);
                return tcs.Task;
            }
            return Task.FromResult(loginResult);
        }

        private void SetStudentDetails(string response) {
            Dictionary<string, object> studentData = _dynamicDataProvider.ToDictionary(response);
            // A missing or unknown language leaves the student's current one, as the engine's login does.
            object value;
            Language l1;
            if (studentData.TryGetValue("firstLanguage", out value) && value != null && value.ToString().ToEnum(out l1))
                global::ValneRex.Static.Student.L1 = l1;
            WrittenLanguage writtenLanguage;
            if (studentData.TryGetValue("writtenLanguage", out value) && value != null && value.ToString().ToEnum(out writtenLanguage))
                global::ValneRex.Static.Student.WrittenLanguage = writtenLanguage;
            // Only a value boxed as long is taken as minutes, so 45 becomes 45 minutes; a missing
            // entry or any other type sets TimeSpan.MaxValue.
            if (studentData.ContainsKey("sessionTime") && studentData["sessionTime"] is long)
                _sessionTimes.SessionPrescribedTime = TimeSpan.FromMinutes((long)studentData["sessionTime"]);
            else
                _sessionTimes.SessionPrescribedTime = TimeSpan.MaxValue;

            // The session starts only after the prescribed time has been assigned, with heartbeat
            // sending turned on.
            _sessionTimes.SessionStarted(shouldSendHeartbeat: true);
        }

        /// <summary>
        /// A missing or unrecognized ProductFeature preference falls back to Product.EST.
        /// </summary>
        private Product GetProductFromPrefs() {
            string productString = _preferences.GetString("ProductFeature");
            Product product;
            if (!productString.ToEnum(out product))
                product = Product.EST;
            return product;
        }

        /// <summary>
        /// Exchanges a single sign-on token and its signature for an access token, then follows the
        /// same success and error path as Login. Without a valid site code it sends nothing and
        /// returns a completed failure that sets only Success to false.
        /// </summary>
        public Task<LoginResult> LoginWithToken(string token, string tokenSignature, LoginType loginType) {
            if (!_cloudSiteCodeProvider.HasValidSiteCode) {
                LoginResult failureResult = new LoginResult {Success = false};
                return Task.FromResult(failureResult);
            }

            Uri url = new Uri(_cloudUrlProvider.ManagerApi, "token");

            string dataString = string.Format("grant_type=ssotoken&encryptedtoken={0}&signature={1}&client_id={2}", FormEncode(token), FormEncode(tokenSignature), _cloudClientIdProvider.Id);
            if (_cloudClientIdProvider.Secret != null)
                dataString += string.Format("&client_secret={0}", _cloudClientIdProvider.Secret);

            Dictionary<string, string> headers = new Dictionary<string, string> {{"Content-Type", "application/x-www-form-urlencoded"}};

            IRestClient restClient = _restClientFactory.Create(HttpVerb.POST, url.ToString(), dataString, headers);
            TaskCompletionSource<LoginResult> tcs = new TaskCompletionSource<LoginResult>();
            restClient.Execute(CallFlags.Async | CallFlags.EnableLogging | CallFlags.RemoveSensitiveData).ContinueWith(task => {
                if (task.Result.IsSuccess) {
                    HandleSuccess(task.Result.Content).ContinueWith(successTask => {
                        tcs.SetResult(successTask.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                } else {
                    tcs.SetResult(HandleError(loginType, task.Result.StatusCode, task.Result.ErrorDetails));
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        /// <summary>
        /// Removes the engine address preference as the site code is stored, so the two are not
        /// both kept.
        /// </summary>
        public void SaveAsUsersServer(string serverName) {
            _preferences.SetString("CloudSiteCode_sync", serverName);
            _preferences.DeleteKey("EngineAddress_sync");
        }

        /// <summary>
        /// A null value becomes an empty string, so a missing password is sent as an empty field.
        /// </summary>
        private static string FormEncode(string value) {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }
    }
}
