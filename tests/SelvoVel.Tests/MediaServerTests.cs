using System;
using System.IO;
using System.Linq;
using QuaviTix;
using SelvoVel.Media;
using UnityEngine;
using ValneRex;
using ValneRex.Manager;
using ValneRex.Media;
using Xunit;
using Zenject;
using Program = UnityPlayer.Program;

namespace SelvoVel.Tests
{
    /// <summary>
    /// Media from the media server stand-in: the lists that the program's build tools make of
    /// stubs/MediaServer/Media (SayWhat's background and DingSfx), served on loopback, the program
    /// pointed at it by its MediaServers setting. Each test takes the setting out again and leaves an
    /// empty scene.
    /// </summary>
    public class MediaServerTests : IDisposable
    {
        private const int MaxFrames = 600;
        private const string BackgroundFile = "911b47b8963b8ed4aac98291832b5947.PNG";

        private readonly string _root;
        private readonly string _servedFolder;
        private readonly MediaServer.MediaServer _server;

        public MediaServerTests()
        {
            _root = new DirectoryInfo(AppContext.BaseDirectory).Parent.Parent.Parent.Parent.FullName;
            _servedFolder = Path.Combine(Path.GetTempPath(), "media-server-" + Guid.NewGuid().ToString("N"));
            MediaServer.MediaListBuilder.Build(MediaFolder, _servedFolder);
            _server = new MediaServer.MediaServer(_servedFolder);
        }

        private string MediaFolder
        {
            get { return Path.Combine(_root, "stubs", "MediaServer", "Media"); }
        }

        private static string CachedBackground
        {
            get { return Path.Combine(Application.persistentDataPath, "Media", "91", BackgroundFile); }
        }

        [Fact]
        public void TheListsTheBuildToolsMakeAreReadBackByTheProgram()
        {
            // The program's IML file list names the list that the build makes.
            var lists = MediaServer.MediaListBuilder.Build(MediaFolder, _servedFolder);
            var imlFileList = File.ReadAllText(Path.Combine(_root, "Resources", "IMLFileList", "IMLFileList.json"));
            Assert.Contains(lists["SayWhat"].Replace("\\", "\\\\"), imlFileList);

            var reader = new IMLFileReader(IMLFile.AudioCompressionType, IMLFile.VideoCompressionType, IMLFile.AssetBundleCompressionType);
            using (var stream = File.OpenRead(Path.Combine(_servedFolder, lists["SayWhat"].Replace("\\", "/"))))
            {
                var entries = reader.ReadIMLFile(stream, new System.Collections.Generic.HashSet<Language> { Language.English }).ToList();

                var background = entries.Single(x => x.MediaName == "background");
                Assert.Equal(CompressionType.PNG, background.CompressionType);
                Assert.Equal(BackgroundFile, background.MD5 + "." + background.CompressionType);
                Assert.Equal((short?)800, background.Width);
                Assert.Equal((short?)600, background.Height);
                var ding = entries.Single(x => x.MediaName == "DingSfx");
                Assert.Equal(CompressionType.OGG, ding.CompressionType);
                Assert.Null(ding.Language);
                Assert.True(File.Exists(Path.Combine(_servedFolder, ding.MD5.Substring(0, 2), ding.MD5 + ".OGG")));
            }
        }

        [Fact]
        public void AnActivitysMediaAreDownloadedVerifiedAndLoadedByName()
        {
            if (File.Exists(CachedBackground))
            {
                File.Delete(CachedBackground);
            }
            var activity = (Activity)StartPlayer("SayWhat", stateManager => stateManager.Activity is Activity && stateManager.State == 2);

            // The served bytes, in the media cache under their MD5, and loaded by name at their size.
            Assert.Equal(File.ReadAllBytes(Path.Combine(MediaFolder, "SayWhat", "background.png")), File.ReadAllBytes(CachedBackground));
            Assert.Contains("/media/91/" + BackgroundFile, _server.Requests);
            var background = activity.InitializeGraphic("background");
            Assert.True(background.IsDownloaded);
            Assert.Equal(800, background.Width);
            Assert.Equal(600, background.Height);

            // A medium the server lacks is still a placeholder.
            Assert.True(activity.MediaSet.LookupGraphic("checkmark").IsStubbed);
            var checkmark = activity.InitializeGraphic("checkmark");
            Assert.True(checkmark.IsDownloaded);
            Assert.Equal(20, checkmark.Width);
        }

        [Fact]
        public void AShortFileInTheMediaCacheFailsVerificationAndIsFetchedAgain()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CachedBackground));
            File.WriteAllBytes(CachedBackground, File.ReadAllBytes(Path.Combine(MediaFolder, "SayWhat", "background.png")).Take(100).ToArray());

            var loader = LoadBackground();

            // The media server chooser's test request, then the download.
            Assert.True(loader.CheckDownloadStatus());
            Assert.Equal(2, _server.Requests.Count(x => x == "/media/91/" + BackgroundFile));
            Assert.Equal(File.ReadAllBytes(Path.Combine(MediaFolder, "SayWhat", "background.png")), File.ReadAllBytes(CachedBackground));
        }

        [Fact]
        public void ACorruptDownloadIsFetchedAgainUntilItsAttemptsRunOutAndIsReported()
        {
            if (File.Exists(CachedBackground))
            {
                File.Delete(CachedBackground);
            }
            var served = Path.Combine(_servedFolder, "91", BackgroundFile);
            File.WriteAllBytes(served, File.ReadAllBytes(served).Take(100).ToArray());

            var loader = LoadBackground();

            // The chooser's test request, then three attempts, none kept, and the load does not
            // complete.
            Assert.Equal(1 + 3, _server.Requests.Count(x => x == "/media/91/" + BackgroundFile));
            Assert.False(File.Exists(CachedBackground));
            Assert.False(loader.CheckDownloadStatus());
        }

        public void Dispose()
        {
            _server.RemoveClientSettings(Application.persistentDataPath);
            _server.Dispose();
            Directory.Delete(_servedFolder, true);
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        /// <summary>
        /// Starts the server and then the player on the activity with the server's setting, and
        /// runs frames until the condition holds; returns the activity.
        /// </summary>
        private IActivity StartPlayer(string activity, Func<IStateManager, bool> condition)
        {
            _server.Start();
            _server.WriteClientSettings(Application.persistentDataPath);
            var container = Program.LoadScene("http://localhost/?activity=" + activity + "&dataset=0").GetComponent<CompositionRoot>().Container;
            var stateManager = container.Resolve<IStateManager>();
            RunUntil(() => condition(stateManager));
            return stateManager.Activity;
        }

        /// <summary>
        /// Loads SayWhat's background by its record through the program's media layer, with the
        /// player started on EndOfProduct; runs frames until the load completes or the server has
        /// had four requests for it.
        /// </summary>
        private IMediaElementLoader LoadBackground()
        {
            StartPlayer("EndOfProduct", stateManager => stateManager.State == 1);
            var factory = UnityEngine.Object.FindObjectOfType<CompositionRoot>().Container.Resolve<MediaElementLoaderFactory>();
            var loader = factory.Create(new GraphicRecord(0, "background", BackgroundFile, 2317, 800, 600));
            var completed = false;
            loader.LoadCompleted += (sender, e) => completed = true;
            loader.Load();
            RunUntil(() => completed || _server.Requests.Count(x => x.EndsWith(BackgroundFile)) == 4);
            // Frames enough for a last verification.
            for (var frame = 0; frame < 30; frame++)
            {
                Program.RunFrame();
            }
            return loader;
        }

        private static void RunUntil(Func<bool> condition)
        {
            for (var frame = 0; !condition(); frame++)
            {
                Assert.True(frame < MaxFrames, "The condition did not hold within " + MaxFrames + " frames");
                Program.RunFrame();
            }
        }
    }
}
