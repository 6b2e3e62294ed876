/*
 * Plain data for one blank: its id, the text before and after the gap, and audio strings for each
 * side.
 */
namespace Assets.Source.Framework.Components.Implementation.SentenceBuilderComponent
{
    public class SentenceBuilderBlankPOCO
    {

        public SentenceBuilderBlankPOCO()
        {
        }

        public string Id { get; set; }

        public string BeforeBlank { get; set; }

        public string AfterBlank { get; set; }

        public string AfterAudio { get; set; }

        public string BeforeAudio { get; set; }

    }

}
