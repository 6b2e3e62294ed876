/*
 * Plain settings bag for a multiple-choice component, with no logic of its own.
 * MultipleChoiceComponentDataFactory deserializes the "multipleChoiceComponentOptionsData" JSON
 * object straight into it, which is why it has a public parameterless constructor and settable
 * auto-properties that match the JSON fields.
 */
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Enum;

namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
    public class MultipleChoiceComponentComponentOptionsData : IAssessmentComponentOptionsData, IMultipleChoiceComponentOptionsData
    {
        public MultipleChoiceComponentComponentOptionsData()
        {
        }

        public bool UseCheckMark { get; set; }

        /// <summary>
        /// Nullable, so JSON without a check-mark location leaves this null rather than a zero
        /// point; code reading it has to test HasValue first.
        /// </summary>
        public Point? CheckMarkLocation { get; set; }

        public bool PlayTargetAudioOnClick { get; set; }

        public bool PlayOptionAudioOnClick { get; set; }

        public bool GrayAndDisableOptionsOnIncorrect { get; set; }

        public bool EndAssessmentOnIncorrect { get; set; }

        public bool AllowMultipleCorrect { get; set; }

        public SelectorButtonType SelectorButtonType { get; set; }

        public bool ShuffleAnswers { get; set; }

        public bool SurroundWithBox { get; set; }

        public bool LayoutInRectangle { get; set; }

        public bool CenterItemsInRectangle { get; set; }

        public int MaxItemColumns { get; set; }

        public Rect OptionsRect { get; set; }

        public Rect TargetsRect { get; set; }

        public bool EachOptionAsQuestion { get; set; }

        public bool ScoreAgainstOptionSkills { get; set; }
    }
}
