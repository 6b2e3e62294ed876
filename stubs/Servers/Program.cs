// Stand-in for the program's servers: starts them on loopback with the users of students.json (or the file that
// --students names), points the player's settings at them and prints each call they take, until Ctrl-C; then it puts
// the player's settings back.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var rosterPath = Path.Combine(AppContext.BaseDirectory, "students.json");
            var playerFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "UnityPlayer", new DirectoryInfo(AppContext.BaseDirectory).Name));
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--students":
                        rosterPath = Path.GetFullPath(args[++i]);
                        break;
                    case "--player":
                        playerFolder = Path.GetDirectoryName(Path.GetFullPath(args[++i]));
                        break;
                    default:
                        Console.Error.WriteLine("usage: Servers [--students students.json] [--player UnityPlayer.dll]");
                        return 2;
                }
            }

            var roster = Roster.Read(rosterPath);
            var stop = new ManualResetEventSlim();
            Action<PosixSignalContext> stopping = context =>
            {
                context.Cancel = true;
                stop.Set();
            };

            using (var servers = new ProgramServers(roster))
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stopping))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stopping))
            {
                servers.CallTaken += Console.WriteLine;
                servers.Start();
                var settingsFolder = Directory.CreateDirectory(Path.Combine(playerFolder, "PersistentData")).FullName;
                servers.WriteClientSettings(settingsFolder);
                Console.WriteLine("Servers on {0}: {1} student(s), {2} teacher(s) from {3}; the player's settings in {4}",
                    servers.Address, roster.Students.Count, roster.Teachers.Count, rosterPath, settingsFolder);
                stop.Wait();
                Console.WriteLine("Servers stopped; the player's settings are put back");
            }
            return 0;
        }
    }
}
