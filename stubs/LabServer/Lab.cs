// Stand-in for the automation lab server: on loopback it registers lab devices, hands out its jobs one by one, takes
// the log lines and the screenshots the devices send (an image is compared with the first one saved under its name),
// and collects one result per job. The program's servers (stubs/Servers) run beside it, with the lab's student
// (lab-students.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using Servers;

namespace LabServer
{
    public class Lab : IDisposable
    {
        private readonly List<LabJob> _jobs;
        private readonly int _timeoutMinutes;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _machineNames = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _savedImages = new Dictionary<string, byte[]>();
        private readonly List<LabResult> _results = new List<LabResult>();
        private readonly Roster _roster = Roster.Read(Path.Combine(AppContext.BaseDirectory, "lab-students.json"));
        private readonly ProgramServers _servers;
        private readonly object _lock = new object();
        private int _handedOut;

        /// <summary>
        /// A lab with these jobs; each run may take timeoutMinutes.
        /// </summary>
        public Lab(IEnumerable<LabJob> jobs, int timeoutMinutes = 10)
        {
            _jobs = jobs.ToList();
            _timeoutMinutes = timeoutMinutes;
            _servers = new ProgramServers(_roster);
        }

        /// <summary>
        /// Raised, on the lab's thread, for each result as it comes.
        /// </summary>
        public event Action<LabResult> ResultPosted;

        /// <summary>
        /// "127.0.0.1:port", once started.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// The log lines the devices sent.
        /// </summary>
        public List<string> Log { get; } = new List<string>();

        public IList<LabResult> Results
        {
            get
            {
                lock (_lock)
                {
                    return _results.ToList();
                }
            }
        }

        public bool Done
        {
            get { return Results.Count == _jobs.Count; }
        }

        /// <summary>
        /// Listens on a free port of 127.0.0.1.
        /// </summary>
        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Address = "127.0.0.1:" + port;
            _listener.Prefixes.Add("http://" + Address + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            _servers.Start();
        }

        /// <summary>
        /// Points the program at this lab: the AutomationLab setting in the program's own settings file
        /// (client_settings.json in its persistent data folder), keeping the file's other settings; and at
        /// the servers beside it (its engine address and web proxy).
        /// </summary>
        public void WriteClientSettings(string persistentDataPath)
        {
            var path = Path.Combine(persistentDataPath, "client_settings.json");
            var settings = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
            settings["AutomationLab"] = Address;
            File.WriteAllText(path, settings.ToJsonString());
            _servers.WriteClientSettings(persistentDataPath);
        }

        public void Dispose()
        {
            _servers.Dispose();
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    string answer;
                    lock (_lock)
                    {
                        answer = Answer(context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), body);
                    }

                    if (answer == null)
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    response.ContentType = "application/xml; charset=utf-8";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// The answer to a call under /api/, or null for a call the lab does not know.
        /// </summary>
        private string Answer(string[] path, string body)
        {
            if (path.Length < 2 || path[0] != "api")
            {
                return null;
            }

            switch (path[1])
            {
                case "RegisterDevice":
                    return Registration((string)XElement.Parse(body).Element("DeviceIdentifier"));
                case "MachineName":
                    return path.Length > 2 ? Registration(Uri.UnescapeDataString(path[2])) : null;
                case "Job":
                    return NextJob();
                case "Result":
                    return TakeResult(XElement.Parse(body));
                case "CompareImage":
                    return CompareImage(XElement.Parse(body));
                case "ToLog":
                case "ToClientLog":
                    Log.Add(body);
                    return "<Logged />";
                default:
                    return null;
            }
        }

        private string Registration(string deviceIdentifier)
        {
            string machineName;
            if (!_machineNames.TryGetValue(deviceIdentifier ?? string.Empty, out machineName))
            {
                machineName = "lab-device-" + (_machineNames.Count + 1);
                _machineNames[deviceIdentifier ?? string.Empty] = machineName;
            }
            return new XElement("Registration",
                new XElement("Status", "Success"),
                new XElement("MachineName", machineName),
                new XElement("Lab", "loopback")).ToString();
        }

        /// <summary>
        /// The next job not yet handed out; an empty job when there is none. A job's test case id
        /// is its place in the list, from 1.
        /// </summary>
        private string NextJob()
        {
            if (_handedOut == _jobs.Count)
            {
                return "<Job />";
            }

            var job = _jobs[_handedOut++];
            return new XElement("Job",
                new XElement("TestCaseID", _handedOut),
                new XElement("Activity", job.Test),
                new XElement("Dataset", job.Dataset),
                new XElement("Mode", job.Mode),
                new XElement("Timeout", _timeoutMinutes),
                new XElement("Script", ScriptOf(job))).ToString();
        }

        /// <summary>
        /// A sequence test (TestSequence, TestSequence__Cloud) logs in to the servers beside the lab as the first
        /// student of the lab's file (lab-students.json), and the pairs its job names go after these, so they win
        /// ("password=wrong"); the other tests have the script their job names, if any.
        /// </summary>
        private string ScriptOf(LabJob job)
        {
            var student = _roster.Students.FirstOrDefault();
            if (!job.Test.StartsWith("TestSequence", StringComparison.Ordinal) || student == null)
            {
                return job.Script;
            }
            var script = string.Format("server={0};username={1};password={2}", _servers.Address, student.UserName, student.Password);
            return job.Script.Length > 0 ? script + ";" + job.Script : script;
        }

        private string TakeResult(XElement result)
        {
            var testCase = (int?)result.Element("TestCaseID") ?? 0;
            if (testCase < 1 || testCase > _jobs.Count || _results.Any(x => x.Job == _jobs[testCase - 1]))
            {
                return null;
            }

            var unreached = ((string)result.Element("Unreached") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var labResult = new LabResult(_jobs[testCase - 1], (bool?)result.Element("Passed") ?? false,
                (bool?)result.Element("TimedOut") ?? false, unreached, (string)result.Element("Errors"));
            _results.Add(labResult);
            ResultPosted?.Invoke(labResult);
            return "<Recorded />";
        }

        /// <summary>
        /// The first image sent under a name is saved; later ones pass when they are the same, or
        /// whatever they show when the test lets every pixel differ (PixelTolerance 1).
        /// </summary>
        private string CompareImage(XElement model)
        {
            var key = string.Join("/", (string)model.Element("Activity"), (string)model.Element("Dataset"), (string)model.Element("Expected"));
            var image = Convert.FromBase64String((string)model.Element("ImageBytes") ?? string.Empty);
            byte[] saved;
            if (!_savedImages.TryGetValue(key, out saved))
            {
                _savedImages[key] = image;
                return "Pass - New Image Saved";
            }
            var pixelTolerance = (float?)model.Element("PixelTolerance") ?? 0;
            return saved.SequenceEqual(image) || pixelTolerance >= 1 ? "Pass" : "Fail";
        }
    }
}
