/*
 * Describes a media item by priority, name, MD5 value, file size and optional dimensions, with
 * each subclass stating its media type.
 */
namespace ValneRex.Media
{
  public abstract class MediaRecord
  {
    /// <summary>
    /// Being internal, only subclasses in this assembly can call it; width and height stay null
    /// when omitted.
    /// </summary>
    internal MediaRecord(int priority, string name, string md5, int fileSize, int? width = null, int? height = null)
    {
      Priority = priority;
      Name = name;
      Md5Url = md5;
      FileSize = fileSize;
      Width = width;
      Height = height;
    }

    public abstract MediaType MediaType { get; }

    public int Priority { get; set; }
    public string Name { get; protected set; }
    public string Md5Url { get; protected set; }
    public int? Width { get; protected set; }
    public int? Height { get; protected set; }

    public int FileSize { get; protected set; }

    public bool IsStubbed { get; set; }
  }
}
