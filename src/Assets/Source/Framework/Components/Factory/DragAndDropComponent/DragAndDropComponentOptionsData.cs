/*
 * Settable flags and values that configure drag-and-drop behaviour, covering checking, audio on
 * click, shuffling, layout in rectangles and column limits, option placement on targets, and
 * handling of incorrect answers. Every member is an auto-property with no checks, so any value not
 * set stays at its type's default.
 */
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    public class DragAndDropComponentOptionsData : IDragAndDropComponentOptionsData
    {
        public bool EndAssessmentOnIncorrect { get; set; }
        public bool UseCheckMark { get; set; }
        /// <summary>
        /// Nullable, so an unset location is held as null rather than as a Point value.
        /// </summary>
        public Point? CheckMarkLocation { get; set; }
        public bool PlayTargetAudioOnClick { get; set; }
        public bool PlayOptionAudioOnClick { get; set; }

        public bool ShuffleAnswers { get; set; }
        public bool LayoutInRectangle { get; set; }
        public bool CenterItemsInRectangle { get; set; }
        /// <summary>
        /// An int left unset stays 0, and no lower or upper bound is enforced here.
        /// </summary>
        public int MaxItemColumns { get; set; }
        public bool EachOptionAsQuestion { get; set; }
        public bool SpecifyOptionLocationOnTarget { get; set; }
        public bool StackOptionsOnTarget { get; set; }
        public bool UseDistanceTargetSelection { get; set; }
        public bool ScoreAgainstOptionSkills { get; set; }
        public int MaxTargetColumns { get; set; }
        public bool SnapOptionOnTarget { get; set; }
        public bool MoveOptionToStartOnIncorrect { get; set; }
        public bool GrayAndDisableOptionsOnIncorrect { get; set; }
        public bool ShuffleTargets { get; set; }
        public bool MultipleOptionsPerTarget { get; set; }
        public bool HighlightTargetOnHover { get; set; }
        public bool EnableOptionMovement { get; set; }
        /// <summary>
        /// OptionsRect and TargetsRect are plain Rect values with no link to LayoutInRectangle
        /// enforced in this class.
        /// </summary>
        public Rect OptionsRect { get; set; }
        public Rect TargetsRect { get; set; }
    }
}
