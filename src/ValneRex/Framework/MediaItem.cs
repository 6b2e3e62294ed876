/*
 * Base type holding only a name, which DisplayedMedia inherits.
 */
namespace ValneRex.Framework
{
    public class MediaItem
    {
        public string Name { get; set; }
    }
}
