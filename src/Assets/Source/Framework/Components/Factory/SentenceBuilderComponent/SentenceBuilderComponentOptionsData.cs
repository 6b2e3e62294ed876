/*
 * Holds the behaviour and layout switches of a sentence builder component. They are read from the
 * "sentenceBuilderComponentOptionsData" JSON key by SentenceBuilderComponentDataFactory.Create.
 * Because the class implements both option interfaces, the same object can be stored as general
 * assessment options.
 */
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderComponentOptionsData: IAssessmentComponentOptionsData, ISentenceBuilderComponentOptionsData
    {
        public SentenceBuilderComponentOptionsData()
        {
        }

        public bool EndAssessmentOnIncorrect { get; set; }

        public bool UseCheckMark { get; set; }

        /// <summary>
        /// Nullable, so the component data can leave the check mark position unset. The other
        /// value-typed properties always hold a value.
        /// </summary>
        public Point? CheckMarkLocation { get; set; }

        public bool PlayTargetAudioOnClick { get; set; }

        public bool PlayOptionAudioOnClick { get; set; }

        public bool GrayAndDisableOptionsOnIncorrect { get; set; }

        public bool ShuffleAnswers { get; set; }

        public bool LayoutInRectangle { get; set; }

        public bool CenterItemsInRectangle { get; set; }

        public int MaxItemColumns { get; set; }

        public Rect OptionsRect { get; set; }

        public Rect TargetsRect { get; set; }

        public bool EachOptionAsQuestion { get; set; }

        public bool ScoreAgainstOptionSkills { get; set; }

        public bool ShouldGrade { get; set; }

        public bool AllowDragAndDrop { get; set; }

        public bool MoveOptionToStartOnIncorrect { get; set; }

        public bool ScoreAgainstBlankSkills { get; set; }
    }
}
