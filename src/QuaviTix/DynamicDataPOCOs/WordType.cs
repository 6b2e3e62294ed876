/*
 * Classifies words and phrases; explicit numbers 0 to 15 fix each member's value whatever the
 * order.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public enum WordType
    {
        Adjective=0,
        Adverb=1,
        Misc=2,
        Noun=3,
        Verb=4,
        Adverb_Phrase=5,
        Adjective_Phrase=6,
        Verb_Phrase=7,
        Idiom=8,
        Interjection=9,
        /// <summary>
        /// None is 10, not 0, so an unset value reads as Adjective.
        /// </summary>
        None=10,
        Article=11,
        Pronoun=12,
        Preposition=13,
        Conjunction=14,
        Phrase=15
    }
}
