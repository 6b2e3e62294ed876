/*
 * Finds the processed IML for a named activity by asking MediaPathResolver for its path, then
 * either returns that path or opens it for reading through the IFile abstraction.
 */
using System.IO;
using SelvoVel.Media;
using QuaviTix;

namespace SelvoVel
{
    public class IMLLocator
    {
        private readonly MediaPathResolver _mediaPathResolver;
        private readonly IFile _file;

        public IMLLocator(MediaPathResolver mediaPathResolver, IFile file)
        {
            _mediaPathResolver = mediaPathResolver;
            _file = file;
        }

        /// <summary>
        /// Resolves the path the same way as GetProcessedImlPath and then opens it. The method is
        /// virtual, so a subclass can supply the stream.
        /// </summary>
        public virtual Stream GetProcessedIml(string activityName)
        {
            var processedImlPath = _mediaPathResolver.GetProcessedImlPath(activityName);
            return _file.OpenRead(processedImlPath);
        }

        public string GetProcessedImlPath(string activityName)
        {
            return _mediaPathResolver.GetProcessedImlPath(activityName);
        }
    }
}
