/*
 * Gets preview data as a string, through a Task, from a file name that includes its extension.
 */
using QuaviTix.Tasks;

namespace ValneRex.Framework
{
    public interface IDataFileRetriever
	{
		Task<string> RetrievePreviewData(string filenameWithExtension);
	}
}
