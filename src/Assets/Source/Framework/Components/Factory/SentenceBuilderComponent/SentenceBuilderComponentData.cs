/*
 * Holds the placement, option settings and text formatting of one sentence builder component.
 * SentenceBuilderComponentDataFactory.Create fills it in.
 */
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderComponentData : IAssessmentComponentData, ISentenceBuilderComponentData
    {
        public SentenceBuilderComponentData()
        {
        }

        public Point Location { get; set; }

        public Point Size { get; set; }

        public IAssessmentComponentOptionsData ComponentOptionsData { get; set; }

        public ITextFormattingData TextFormattingData { get; set; }

        public ITextFormattingData AdditionalTextFormattingData { get; set; }

        /// <summary>
        /// Create sets this from the same two formatting values that it also stores on the
        /// component itself.
        /// </summary>
        public ISentenceBuilderSentenceData SentenceBuilderSentenceData { get; set; }
    }
}
