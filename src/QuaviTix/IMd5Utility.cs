using System.IO;

namespace QuaviTix
{
    /// <summary>
    /// MD5 hashes as 32 lowercase hex characters.
    /// </summary>
    public interface IMd5Utility
    {
        string Bytes(byte[] bytes);

        string Stream(Stream stream);

        string File(string path);

        string String(string str);

        string Directory(string path);
    }
}
