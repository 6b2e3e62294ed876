/*
 * Caches bytes under a path and looks up the final file path of a cached entry.
 */
namespace ValneRex.Framework
{
	public interface ICacheContainer
	{
		bool TryGetFilePath(string path, out string finalPath);
		bool Cache(string path, byte[] bytes);
	}
}
