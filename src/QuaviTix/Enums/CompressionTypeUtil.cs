using System;
using System.IO;

namespace QuaviTix.Enums
{
    /// <summary>
    /// Reads and writes the compression type as the extension of a media file's name: the media
    /// cache names a file by its MD5, a dot and the type's name, e.g. "ab12cd.OGG".
    /// </summary>
    public static class CompressionTypeUtil
    {
        /// <summary>
        /// The type named by the path's extension, in any letter case. A path with no extension,
        /// or one that names no type, is BinaryData.
        /// </summary>
        public static CompressionType GetCompressionType(string path)
        {
            var extension = Path.GetExtension(path ?? string.Empty).TrimStart('.');
            CompressionType compressionType;
            if (extension.Length > 0 && Enum.TryParse(extension, true, out compressionType) && Enum.IsDefined(typeof(CompressionType), compressionType))
            {
                return compressionType;
            }

            return CompressionType.BinaryData;
        }

        /// <summary>
        /// The extension, dot included, that a file of this type carries.
        /// </summary>
        public static string FileExtension(this CompressionType compressionType)
        {
            return "." + compressionType;
        }
    }
}
