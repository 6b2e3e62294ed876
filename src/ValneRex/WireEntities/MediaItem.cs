/*
 * Wire shape for a named media entry with a type label.
 */
namespace ValneRex.WireEntities
{
    public class MediaItem
    {
        public string mediaName { get; set; }
        public string mediaType { get; set; }
    }
}
