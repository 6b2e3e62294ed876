/*
 * Holds a media server's address and a byte-sized priority.
 */
namespace ValneRex.Framework
{
  public class MediaServer
  {
    public string Url { get; set; }
    public byte Priority { get; set; }
  }
}
