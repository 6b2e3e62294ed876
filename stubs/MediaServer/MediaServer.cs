// Stand-in for a media server: on loopback it serves, under /media/, the folder that MediaListBuilder lays out (the media
// lists and the media files, each under its MD5), answers what it lacks with 404, and tells of each request it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace MediaServer
{
    public class MediaServer : IDisposable
    {
        private readonly string _servedFolder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _requests = new List<string>();

        public MediaServer(string servedFolder)
        {
            _servedFolder = Path.GetFullPath(servedFolder);
        }

        /// <summary>
        /// Raised, on the server's thread, with a line for each request: "GET /media/ab/ab12.PNG 200 (812 bytes)".
        /// </summary>
        public event Action<string> RequestServed;

        /// <summary>
        /// "http://127.0.0.1:port/media/", once started.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The paths asked for, in order.
        /// </summary>
        public IList<string> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToList();
                }
            }
        }

        /// <summary>
        /// Listens on the port, or on a free port of 127.0.0.1.
        /// </summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Url = "http://127.0.0.1:" + port + "/media/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Points the program at this server: its MediaServers setting in the program's settings file
        /// (client_settings.json in its persistent data folder), keeping the file's other settings.
        /// </summary>
        public void WriteClientSettings(string persistentDataPath)
        {
            var settings = ReadSettings(persistentDataPath);
            settings["MediaServers"] = new JsonArray(new JsonObject { ["Priority"] = 1, ["Urls"] = new JsonArray(Url) });
            File.WriteAllText(SettingsPath(persistentDataPath), settings.ToJsonString());
        }

        /// <summary>
        /// Takes the MediaServers setting out of the program's settings file again.
        /// </summary>
        public void RemoveClientSettings(string persistentDataPath)
        {
            var settings = ReadSettings(persistentDataPath);
            if (settings.Remove("MediaServers"))
            {
                File.WriteAllText(SettingsPath(persistentDataPath), settings.ToJsonString());
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private static string SettingsPath(string persistentDataPath)
        {
            return Path.Combine(persistentDataPath, "client_settings.json");
        }

        private static JsonObject ReadSettings(string persistentDataPath)
        {
            var path = SettingsPath(persistentDataPath);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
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
                    var path = context.Request.Url.AbsolutePath;
                    lock (_requests)
                    {
                        _requests.Add(path);
                    }

                    var file = Path.GetFullPath(Path.Combine(_servedFolder, Uri.UnescapeDataString(path.Substring("/media/".Length))));
                    if (!file.StartsWith(_servedFolder + Path.DirectorySeparatorChar) || !File.Exists(file))
                    {
                        response.StatusCode = 404;
                        RequestServed?.Invoke(context.Request.HttpMethod + " " + path + " 404");
                        continue;
                    }

                    var bytes = File.ReadAllBytes(file);
                    response.ContentLength64 = bytes.Length;
                    try
                    {
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception)
                    {
                        // The program gave up the request.
                    }
                    RequestServed?.Invoke(context.Request.HttpMethod + " " + path + " 200 (" + bytes.Length + " bytes)");
                }
            }
        }
    }
}
