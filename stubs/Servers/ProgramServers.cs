// Stand-in for the program's servers, on loopback: the engine (login by name and password or by single sign-on
// token, single sign-on details, a student's session: the next activity, completions, progress, recordings, its end),
// the cloud's services (site codes, login, student details, heartbeat, logs) and the demo authorizer, which refuses
// every code. It is the program's web proxy too, so the calls the program makes of the addresses its code names come
// here. It accepts the users of its file and prints each call it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public class ProgramServers : IDisposable
    {
        private const string SettingsFileName = "client_settings.json";

        private readonly Roster _roster;
        private readonly Dictionary<string, StudentSession> _sessions = new Dictionary<string, StudentSession>();
        private readonly List<string> _calls = new List<string>();
        private readonly object _lock = new object();
        private WebApplication _app;
        private string _settingsPath;
        private JsonNode _previousEngineAddress;
        private JsonNode _previousWebProxy;

        public ProgramServers(Roster roster)
        {
            _roster = roster;
        }

        /// <summary>
        /// Raised, on the server's thread, with each call as it is taken.
        /// </summary>
        public event Action<string> CallTaken;

        /// <summary>
        /// "127.0.0.1:port", once started.
        /// </summary>
        public string Address { get; private set; }

        public IList<string> Calls
        {
            get
            {
                lock (_lock)
                {
                    return _calls.ToList();
                }
            }
        }

        /// <summary>
        /// Listens on a free port of 127.0.0.1.
        /// </summary>
        public void Start()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            _app.Run(Answer);
            _app.StartAsync().Wait();
            Address = new Uri(_app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
                .Features.Get<IServerAddressesFeature>().Addresses.First()).Authority;
        }

        /// <summary>
        /// Points the program at these servers: its settings file (client_settings.json in its persistent data
        /// folder) names this address as the engine's and as the web proxy, keeping the file's other settings.
        /// Dispose puts the two back (an empty proxy when there was none, which clears the stored one).
        /// </summary>
        public void WriteClientSettings(string persistentDataPath)
        {
            _settingsPath = Path.Combine(persistentDataPath, SettingsFileName);
            var settings = ReadSettings();
            _previousEngineAddress = settings["EngineAddress"]?.DeepClone();
            _previousWebProxy = settings["WebProxy"]?.DeepClone();
            settings["EngineAddress"] = Address;
            settings["WebProxy"] = "http://" + Address;
            File.WriteAllText(_settingsPath, settings.ToJsonString());
        }

        public void Dispose()
        {
            if (_settingsPath != null && File.Exists(_settingsPath))
            {
                var settings = ReadSettings();
                if (_previousEngineAddress == null)
                {
                    settings.Remove("EngineAddress");
                }
                else
                {
                    settings["EngineAddress"] = _previousEngineAddress;
                }
                settings["WebProxy"] = _previousWebProxy ?? string.Empty;
                File.WriteAllText(_settingsPath, settings.ToJsonString());
                _settingsPath = null;
            }

            if (_app != null)
            {
                _app.StopAsync().Wait();
                _app = null;
            }
        }

        private JsonObject ReadSettings()
        {
            return File.Exists(_settingsPath) ? JsonNode.Parse(File.ReadAllText(_settingsPath)).AsObject() : new JsonObject();
        }

        private async Task Answer(HttpContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }

            ServerReply reply;
            lock (_lock)
            {
                reply = Route(context.Request, body);
                _calls.Add(reply.Call);
            }
            CallTaken?.Invoke(reply.Call);

            context.Response.StatusCode = reply.Status;
            if (reply.Content != null)
            {
                context.Response.ContentType = reply.ContentType;
                await context.Response.WriteAsync(reply.Content);
            }
        }

        /// <summary>
        /// The answer to a call, by its path: the engine's are under /engine/, the cloud's and the demo authorizer's
        /// are those of their services.
        /// </summary>
        private ServerReply Route(HttpRequest request, string body)
        {
            var path = request.Path.Value ?? string.Empty;
            var session = SessionOf(request);
            switch (path)
            {
                case "/engine/ping":
                    return ServerReply.Json(200, "{}", "engine: ping");
                case "/engine/login":
                    return EngineLogin(request.Query["type"], HttpUtility.ParseQueryString(body)["username"], HttpUtility.ParseQueryString(body)["password"]);
                case "/engine/login/token":
                    return EngineTokenLogin(HttpUtility.ParseQueryString(body)["token"]);
                case "/engine/requests":
                    return EngineRequests(body);
                case "/engine/session/next":
                    return NextActivity(session, Json(body)["CompletedActivityData"]);
                case "/engine/session/progress":
                    return InSession(session, "saves progress of " + Json(body)["Activity"] + ": " + Json(body)["ActivitySavedDataCollection"]?.ToJsonString());
                case "/engine/session/recordings":
                    return InSession(session, "stores " + (Json(body) as JsonArray)?.Count + " recording(s)");
                case "/engine/session/end":
                    return EndSession(session, Json(body)["Status"]?.ToString());
                case "/token":
                    return CloudLogin(HttpUtility.ParseQueryString(body));
                case "/v0.2/logs":
                    return ServerReply.Json(200, "{}", "cloud: " + ((Json(body) as JsonArray)?.Count ?? 0) + " log entries");
                case "/api/code":
                    return ServerReply.Json(403, "{\"Message\":\"Code not accepted\"}", "demo authorizer: code " + body + " refused");
            }

            if (path.StartsWith("/v0.9/authenticationSiteCodes/", StringComparison.Ordinal))
            {
                var siteCode = path.Substring(path.LastIndexOf('/') + 1);
                var known = _roster.SiteCode != null && string.Equals(siteCode, _roster.SiteCode, StringComparison.OrdinalIgnoreCase);
                return ServerReply.Json(known ? 200 : 404, "{}", "cloud: site code " + siteCode + (known ? "" : " unknown"));
            }

            if (path.StartsWith("/v0.9/students/", StringComparison.Ordinal))
            {
                var student = _roster.Students.FirstOrDefault(x => x.UserName == path.Substring(path.LastIndexOf('/') + 1));
                return student == null
                    ? ServerReply.Json(404, "{}", "cloud: no student " + path)
                    : ServerReply.Json(200, new JsonObject { ["firstLanguage"] = student.FirstLanguage, ["writtenLanguage"] = "English", ["sessionTime"] = student.SessionMinutes }.ToJsonString(),
                        "cloud: details of " + student.UserName);
            }

            if (path.StartsWith("/v0.1/session/", StringComparison.Ordinal))
            {
                return ServerReply.Json(200, "{}", "cloud: heartbeat " + body);
            }

            return ServerReply.Json(404, "{}", "unknown call " + request.Method + " " + request.Host + path);
        }

        private ServerReply EngineLogin(string type, string userName, string password)
        {
            var student = type == "Teacher" ? null : _roster.Students.FirstOrDefault(x => x.UserName == userName && x.Password == password);
            if (student != null)
            {
                return StartSession(student, "engine: login " + userName);
            }

            var teacher = type == "StudentAccountName" ? null : _roster.Teachers.FirstOrDefault(x => x.UserName == userName && x.Password == password);
            if (teacher != null)
            {
                return ServerReply.Json(200, new JsonObject { ["LoginType"] = "Teacher", ["Token"] = NewToken() }.ToJsonString(), "engine: login " + userName + ": teacher");
            }

            return ServerReply.Json(401, "{}", "engine: login " + userName + " refused: wrong name or password");
        }

        private ServerReply EngineTokenLogin(string token)
        {
            var student = _roster.Students.FirstOrDefault(x => x.Token != null && x.Token == token);
            if (student != null)
            {
                return StartSession(student, "engine: single sign-on");
            }

            var teacher = _roster.Teachers.FirstOrDefault(x => x.Token != null && x.Token == token);
            return teacher != null
                ? ServerReply.Json(200, new JsonObject { ["LoginType"] = "Teacher", ["Token"] = NewToken() }.ToJsonString(), "engine: single sign-on: teacher " + teacher.UserName)
                : ServerReply.Json(401, "{}", "engine: single sign-on refused");
        }

        private ServerReply StartSession(RosterStudent student, string call)
        {
            var token = NewToken();
            _sessions[token] = new StudentSession(student);
            var answer = new JsonObject
            {
                ["LoginType"] = "Student",
                ["Token"] = token,
                ["StudentName"] = student.StudentName,
                ["FirstLanguage"] = student.FirstLanguage,
                ["SessionMinutes"] = student.SessionMinutes
            };
            return ServerReply.Json(200, answer.ToJsonString(), call + ": student, session started");
        }

        /// <summary>
        /// The batch of requests of the engine's proxy: single sign-on details are the only ones asked; sign-on is
        /// set up when a user of the file has a token.
        /// </summary>
        private ServerReply EngineRequests(string body)
        {
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            var requests = XElement.Parse(body).Elements().Select(x => (string)x.Attribute(xsi + "type")).ToList();
            var enabled = _roster.Students.Cast<RosterUser>().Concat(_roster.Teachers).Any(x => x.Token != null);
            var responses = new XElement("ArrayOfResponse", new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName),
                requests.Where(x => x == "SingleSignOnDetailsRequest").Select(x => new XElement("Response",
                    new XAttribute(xsi + "type", "SingleSignOnDetailsResponse"),
                    new XElement("ExceptionType", "None"),
                    new XElement("IsCached", false),
                    new XElement("SsoEnabled", enabled),
                    new XElement("DispatcherPageUrl", "http://" + Address + "/sso"),
                    new XElement("Realm", "school"))));
            return new ServerReply(200, "text/xml", responses.ToString(), "engine: " + string.Join(", ", requests));
        }

        /// <summary>
        /// Takes the completed activity, if one came, and hands out the next of the student's sequence, with the step's
        /// activity-specific data; after the last one the session ends with EndOfSession.
        /// </summary>
        private ServerReply NextActivity(StudentSession session, JsonNode completed)
        {
            if (session == null)
            {
                return ServerReply.Json(401, "{}", "engine: next activity refused: no session");
            }

            var call = "engine: " + session.Student.UserName;
            if (completed != null)
            {
                call += " completed " + completed["Activity"] + " (data set " + completed["DataSetNum"] + "),";
            }

            var sequence = session.Student.Sequence;
            var step = session.Next < sequence.Count ? sequence[session.Next] : new SequenceStep { Activity = "EndOfSession" };
            session.Next++;
            var selected = new JsonObject { ["Activity"] = step.Activity, ["DataSetNum"] = step.DataSet, ["TimesPlayed"] = 0 };
            var specific = string.Empty;
            if (step.ActivitySpecific != null && step.ActivitySpecific.Count > 0)
            {
                // As the engine's SelectedContent carries them: a list of name and value pairs.
                selected["ActivitySpecificDatas"] = new JsonArray(step.ActivitySpecific
                    .Select(x => (JsonNode)new JsonObject { ["Name"] = x.Key, ["Value"] = x.Value }).ToArray());
                specific = ", " + string.Join(", ", step.ActivitySpecific.Select(x => x.Key + "=" + x.Value));
            }
            return ServerReply.Json(200, selected.ToJsonString(), call + " next " + step.Activity + " (data set " + step.DataSet + specific + ")");
        }

        private ServerReply InSession(StudentSession session, string what)
        {
            return session == null
                ? ServerReply.Json(401, "{}", "engine: refused, no session: " + what)
                : ServerReply.Json(200, "{}", "engine: " + session.Student.UserName + " " + what);
        }

        private ServerReply EndSession(StudentSession session, string status)
        {
            if (session == null)
            {
                return ServerReply.Json(401, "{}", "engine: end of session refused: no session");
            }

            session.Ended = true;
            foreach (var ended in _sessions.Where(x => x.Value == session).Select(x => x.Key).ToList())
            {
                _sessions.Remove(ended);
            }
            return ServerReply.Json(200, "{}", "engine: " + session.Student.UserName + " session ended (" + status + ")");
        }

        /// <summary>
        /// The cloud's OAuth token: by password (a student's name may carry "@site code") or by single sign-on token.
        /// </summary>
        private ServerReply CloudLogin(System.Collections.Specialized.NameValueCollection form)
        {
            var userName = (form["username"] ?? string.Empty).Split('@')[0];
            var user = form["grant_type"] == "ssotoken"
                ? _roster.Students.Cast<RosterUser>().Concat(_roster.Teachers).FirstOrDefault(x => x.Token != null && x.Token == form["encryptedtoken"])
                : _roster.Students.Cast<RosterUser>().Concat(_roster.Teachers).FirstOrDefault(x => x.UserName == userName && x.Password == form["password"]);
            if (user == null)
            {
                return ServerReply.Json(400, "{\"error\":\"invalid_grant\"}", "cloud: login " + userName + " refused");
            }

            var student = user as RosterStudent;
            var answer = new JsonObject
            {
                ["access_token"] = NewToken(),
                ["refresh_token"] = NewToken(),
                ["username"] = user.UserName,
                ["role"] = student != null ? "Student" : "Teacher",
                ["expires_in"] = 3600,
                ["displayName"] = student != null ? student.StudentName : user.UserName,
                ["id"] = user.UserName
            };
            return ServerReply.Json(200, answer.ToJsonString(), "cloud: login " + user.UserName + ": " + answer["role"]);
        }

        private StudentSession SessionOf(HttpRequest request)
        {
            StudentSession session;
            return _sessions.TryGetValue(request.Headers["X-Session-Token"].ToString(), out session) ? session : null;
        }

        private static JsonNode Json(string body)
        {
            try
            {
                return JsonNode.Parse(body) ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        }
    }
}
