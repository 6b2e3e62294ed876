// Stand-in for the automation lab: starts the lab server on loopback with the jobs of its command line, points the
// program's settings at it, starts the Unity player on AutomationClientMenu as the lab's one device, prints one line
// per result and exits when all are in: 0 only if all passed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace LabServer
{
    public static class Program
    {
        private const string ClientMenuUrl = "http://localhost/?activity=AutomationClientMenu&dataset=0";

        public static int Main(string[] args)
        {
            var jobs = new List<LabJob>();
            var timeoutMinutes = 10;
            var verbose = false;
            var player = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "UnityPlayer",
                new DirectoryInfo(AppContext.BaseDirectory).Name, "UnityPlayer.dll"));
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--timeout":
                        timeoutMinutes = int.Parse(args[++i]);
                        break;
                    case "--player":
                        player = Path.GetFullPath(args[++i]);
                        break;
                    case "--verbose":
                        verbose = true;
                        break;
                    default:
                        jobs.Add(LabJob.Parse(args[i]));
                        break;
                }
            }
            if (jobs.Count == 0)
            {
                Console.Error.WriteLine("usage: LabServer [--timeout minutes] [--verbose] [--player UnityPlayer.dll] Test_Name[:dataset[:Mode[:script]]] ...");
                return 2;
            }

            using (var lab = new Lab(jobs, timeoutMinutes))
            {
                lab.ResultPosted += result => Console.WriteLine(result);
                lab.Start();
                var playerFolder = Path.GetDirectoryName(player);
                lab.WriteClientSettings(Directory.CreateDirectory(Path.Combine(playerFolder, "PersistentData")).FullName);

                var logPath = Path.Combine(playerFolder, "lab-player.log");
                Console.WriteLine("Lab on {0}: {1} job(s); the player's log is {2}", lab.Address, jobs.Count, logPath);
                using (var log = new StreamWriter(logPath) { AutoFlush = true })
                using (var process = StartPlayer(player, log, verbose))
                {
                    // A device that sends no result for longer than a run may take has stopped working.
                    var deadline = DateTime.Now.AddMinutes(timeoutMinutes + 2);
                    var resultCount = 0;
                    while (!lab.Done && !process.HasExited && DateTime.Now < deadline)
                    {
                        process.WaitForExit(200);
                        if (lab.Results.Count != resultCount)
                        {
                            resultCount = lab.Results.Count;
                            deadline = DateTime.Now.AddMinutes(timeoutMinutes + 2);
                        }
                    }
                    if (!process.HasExited)
                    {
                        process.Kill(true);
                    }
                    process.WaitForExit();
                }

                var results = lab.Results;
                foreach (var job in jobs.Where(x => results.All(r => r.Job != x)))
                {
                    Console.WriteLine(job + " FAIL (no result: the player stopped or hung)");
                }
                Console.WriteLine("{0} of {1} passed", results.Count(x => x.Passed), jobs.Count);
                return results.Count == jobs.Count && results.All(x => x.Passed) ? 0 : 1;
            }
        }

        /// <summary>
        /// The player, as the lab's device, with its output going to the log (and the console when
        /// verbose). Its standard input stays open: the player ends when it closes.
        /// </summary>
        private static Process StartPlayer(string player, StreamWriter log, bool verbose)
        {
            var startInfo = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            startInfo.ArgumentList.Add(player);
            startInfo.ArgumentList.Add(ClientMenuUrl);
            var process = new Process { StartInfo = startInfo };
            DataReceivedEventHandler write = (sender, e) =>
            {
                if (e.Data == null)
                {
                    return;
                }
                lock (log)
                {
                    log.WriteLine(e.Data);
                }
                if (verbose)
                {
                    Console.WriteLine("  | " + e.Data);
                }
            };
            process.OutputDataReceived += write;
            process.ErrorDataReceived += write;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }
    }
}
