/*
 * Holds test media entries typed by a string label and filters their names by media kind. The
 * audio, graphic and video helpers each pass a fixed TestMediaType to one shared filter.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvania.Data.Static;

namespace ValneRex.WireEntities
{
    public class TestMedia
    {
        public string MediaName { get; set; }
        public string MediaType { get; set; }
    }

    public static class TestMediaExtensions
    {
        public static ICollection<string> GetAudioNames(this ICollection<TestMedia> medias)
        {
            return medias.GetNamesByType(TestMediaType.Audio);
        }

        public static ICollection<string> GetGraphicNames(this ICollection<TestMedia> medias)
        {
            return medias.GetNamesByType(TestMediaType.Image);
        }

        public static ICollection<string> GetVideoNames(this ICollection<TestMedia> medias)
        {
            return medias.GetNamesByType(TestMediaType.Clip);
        }

        private static ICollection<string> GetNamesByType(this ICollection<TestMedia> medias, TestMediaType type)
        {
            // Null or empty input yields a new empty list instead of throwing.
            if (medias == null || medias.Count == 0)
                return new List<string>();

            // MediaType must exactly match the enum member's name, case-sensitively; for example,
            // "Image" selects graphics. Entries that don't match are dropped, and the input order
            // is kept.
            return medias
                .Where(x => x.MediaType == type.ToString())
                .Select(y => y.MediaName)
                .ToList();
        }
    }
}
