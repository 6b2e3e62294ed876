// Stand-in for the media server: "build" makes the media lists of stubs/MediaServer/Media with the program's own build
// tools into the folder it serves and names them in the program's IML file list; without it, it serves that folder on
// loopback, points the program's settings at itself, prints each request, and at the end of its input (Ctrl-D) or on
// Ctrl-C takes the setting out again.
using System;
using System.IO;
using System.Threading;

namespace MediaServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var root = RepositoryRoot();
            var servedFolder = Path.Combine(root, "artifacts", "media-server");
            if (args.Length > 0 && args[0] == "build")
            {
                var lists = MediaListBuilder.Build(Path.Combine(root, "stubs", "MediaServer", "Media"), servedFolder);
                var imlFileList = Path.Combine(root, "Resources", "IMLFileList", "IMLFileList.json");
                MediaListBuilder.WriteImlFileList(imlFileList, lists);
                foreach (var list in lists)
                {
                    Console.WriteLine("Media list of {0}: {1}", list.Key, list.Value);
                }
                Console.WriteLine("Built {0} media list(s) into {1}; the program's list of them is {2}", lists.Count, servedFolder, imlFileList);
                return 0;
            }

            var port = 0;
            if (args.Length > 1 && args[0] == "--port")
            {
                port = int.Parse(args[1]);
            }
            else if (args.Length > 0)
            {
                Console.Error.WriteLine("usage: MediaServer build | MediaServer [--port N]");
                return 2;
            }
            if (!Directory.Exists(servedFolder))
            {
                Console.Error.WriteLine("Nothing to serve: build the media lists first (MediaServer build)");
                return 1;
            }

            var persistentData = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "..", "..", "UnityPlayer",
                new DirectoryInfo(AppContext.BaseDirectory).Name, "PersistentData")).FullName;
            using (var server = new MediaServer(servedFolder))
            {
                server.RequestServed += line => Console.WriteLine(line);
                server.Start(port);
                server.WriteClientSettings(persistentData);
                Console.WriteLine("Media server on {0}, serving {1}; the program's settings point at it: {2}",
                    server.Url, servedFolder, Path.Combine(persistentData, "client_settings.json"));

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.Wait();

                server.RemoveClientSettings(persistentData);
                Console.WriteLine("Media server stopped; the program's MediaServers setting is taken out");
            }
            return 0;
        }

        /// <summary>
        /// The checkout this program was built in: the folder of SelvoVel.slnx above it.
        /// </summary>
        private static string RepositoryRoot()
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (directory != null && !File.Exists(Path.Combine(directory.FullName, "SelvoVel.slnx")))
            {
                directory = directory.Parent;
            }
            return directory == null ? Directory.GetCurrentDirectory() : directory.FullName;
        }
    }
}
