/*
 * Extends AlphabetBlackoutData with a string-to-string map named SkillNames, which is null until
 * assigned.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    public class SilabasPracticaData : AlphabetBlackoutData
    {
        public Dictionary<string, string> SkillNames { get; set; } 
    }
}
