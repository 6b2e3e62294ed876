/*
 * Maps a Language value to a short language code through a fixed table, falling back to the enum
 * name for any value the table lacks.
 */
using System.Collections.Generic;

namespace QuaviTix.Extensions
{
    public static class LanguageExtensions
    {
        /// <summary>
        /// Several languages share one code: Cantonese, Mandarin and Chinese all map to "zh", so a
        /// code cannot be turned back into a single Language.
        /// </summary>
        private static readonly Dictionary<Language, string> IsoAbbreviations = new Dictionary<Language, string>
        {
            { Language.English, "en" }, { Language.Spanish, "es" }, { Language.Arabic, "ar" },
            { Language.Cantonese, "zh" }, { Language.French, "fr" }, { Language.HaitianCreole, "ht" },
            { Language.Japanese, "ja" }, { Language.Korean, "ko" }, { Language.Mandarin, "zh" },
            { Language.Marshallese, "mh" }, { Language.PortugueseBrazil, "pt" }, { Language.Russian, "ru" },
            { Language.Somali, "so" }, { Language.Tagalog, "tl" }, { Language.Vietnamese, "vi" },
            { Language.Hindi, "hi" }, { Language.Chinese, "zh" }, { Language.Italian, "it" },
            { Language.Hebrew, "he" }, { Language.Zulu, "zu" }
        };

        /// <summary>
        /// The language's two-letter ISO 639-1 code in lower case ("en", "es"); a language
        /// without one gives its name in lower case.
        /// </summary>
        public static string ToIsoAbbreviation(this Language language)
        {
            string abbreviation;
            // A numeric value that is not a defined Language gives its digits as the fallback, and
            // ToLower uses the current culture, so the fallback can differ between cultures.
            return IsoAbbreviations.TryGetValue(language, out abbreviation) ? abbreviation : language.ToString().ToLower();
        }
    }
}
