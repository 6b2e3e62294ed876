/*
 * Gets the list of IML paths as a QuaviTix task; leaving out the file list name passes null.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;

namespace ValneRex.Media
{
    public interface IImlFileList
    {
        Task<List<IMLPath>> GetIMLFileList(string imlFileListFilename = null);
    }
}
