using System.IO;
using Uniject;
using ValneRex.Media;

namespace SelvoVel.Media
{
    /// <summary>
    /// Lays out the media cache under the persistent data folder: media files in
    /// Media/&lt;first two characters&gt;/&lt;file&gt;, the processed media lists in IMLs.
    /// </summary>
    public class MediaPathResolver : IMediaPathResolver
    {
        private readonly IPaths _paths;

        public MediaPathResolver(IPaths paths)
        {
            _paths = paths;
        }

        public string DefaultLocalPath
        {
            get { return _paths.PersistentDataPath; }
        }

        /// <summary>
        /// The program's servers run on this machine.
        /// </summary>
        public string DefaultRemoteMediaPrefix
        {
            get { return "http://127.0.0.1/media/"; }
        }

        public string LocalMediaDirectory
        {
            get { return Path.Combine(DefaultLocalPath, "Media"); }
        }

        public string GetImlsPath()
        {
            return Path.Combine(DefaultLocalPath, "IMLs");
        }

        /// <summary>
        /// Two extensions, which DownloadMediaAction strips to get the media set name back.
        /// </summary>
        public string GetProcessedImlPath(string activityName)
        {
            return Path.Combine(GetImlsPath(), activityName + ".processed.iml");
        }

        /// <summary>
        /// "ab12cd.PNG" is kept as Media/ab/ab12cd.PNG.
        /// </summary>
        public string GetLocalPath(string filename)
        {
            return Path.Combine(Path.Combine(LocalMediaDirectory, filename.Substring(0, 2)), filename);
        }
    }
}
