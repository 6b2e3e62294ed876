using System.Collections.Generic;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines a grouping of commands that are run at a certain time in an activity lifecycle
    /// (such as OnLoad, OnActivitySegmentStarted, etc.)
    /// </summary>
    public class InstructionSet
    {
        /// <summary>
        /// Defaults to the first InstructionType value until assigned.
        /// </summary>
        private CommonTemplateActivityData.InstructionType when;
        /// <summary>
        /// Each media kind has its own dictionary, so one key may appear in several of them without
        /// a clash. Within one dictionary, the indexer overwrites a duplicate key and Add throws on
        /// it.
        /// </summary>
        private Dictionary<string, DisplayedMedia> videos;
        private Dictionary<string, GraphicMedia> graphics;
        private Dictionary<string, DisplayedMedia> animations;
        private Dictionary<string, TextItem> texts;
        private List<InstructionAction> instructionActions;
        /// <summary>
        /// Actions are tracked in a list separate from InstructionActions, so the defined script is
        /// kept apart from the actions now running.
        /// </summary>
        private List<InstructionAction> currentInstructionActions;
        /// <summary>
        /// Kept apart from the main list and used only when a timeout occurs.
        /// </summary>
        private List<InstructionAction> timeoutInstructionActions;

        /// <summary>
        /// A public field rather than a property like the others, so it can be replaced or set to
        /// null without going through a setter.
        /// </summary>
        public Dictionary<string, AudioInstructionBundle> AudioInstructionBundles;

        /// <summary>
        /// Defines when these commands should be executed
        /// </summary>
        public CommonTemplateActivityData.InstructionType When
        {
            get { return this.when; }
            set { this.when = value; }
        }

        /// <summary>
        /// Defines an internal reference to videos by their key. These videos are what is included in the instruction actions.
        /// </summary>
        public Dictionary<string, DisplayedMedia> Videos
        {
            get { return this.videos; }
            set { this.videos = value; }
        }

        /// <summary>
        /// Defines an internal reference to graphics by their key. These graphics are what are included in the instruction actions.
        /// </summary>
        public Dictionary<string, GraphicMedia> Graphics
        {
            get { return this.graphics; }
            set { this.graphics = value; }
        }

        /// <summary>
        /// Defines an internal reference to animations by their key. These animations are what are included in the instruction actions
        /// </summary>
        public Dictionary<string, DisplayedMedia> Animations
        {
            get { return this.animations; }
            set { this.animations = value; }
        }

        /// <summary>
        /// Defines an internal reference to text items by their key. These texts are what are included in the instruction actions.
        /// </summary>
        public Dictionary<string, TextItem> Texts
        {
            get { return this.texts; }
            set { this.texts = value; }
        }

        /// <summary>
        /// Defines the instruction actions to be performed during this instruction set
        /// </summary>
        public List<InstructionAction> InstructionActions
        {
            // The setter swaps the whole list; it does not copy or merge with the current list.
            get { return this.instructionActions; }
            set { this.instructionActions = value; }
        }

        /// <summary>
        /// Defines tracked currently executing instructions from this InstructionSet
        /// </summary>
        public List<InstructionAction> CurrentInstructionActions
        {
            // Holding the same action object in this list and in InstructionActions shares it; it
            // does not copy it.
            get { return this.currentInstructionActions; }
            set { this.currentInstructionActions = value; }
        }

        /// <summary>
        /// Instruction Actions to take if a timeout occurs
        /// </summary>
        public List<InstructionAction> TimeoutInstructionActions
        {
            get { return this.timeoutInstructionActions; }
            set { this.timeoutInstructionActions = value; }
        }

        /// <summary>
        /// Creates an instance of an instruction set
        /// </summary>
        public InstructionSet()
        {
            // Every collection is created empty here, so a new set can be filled without null
            // checks. Any setter can still replace one with null later.
            AudioInstructionBundles = new Dictionary<string, AudioInstructionBundle>();
            Graphics = new Dictionary<string, GraphicMedia>();
            Videos = new Dictionary<string, DisplayedMedia>();
            Animations = new Dictionary<string, DisplayedMedia>();
            Texts = new Dictionary<string, TextItem>();

            // All three action lists start empty, so a set with no actions runs nothing.
            InstructionActions = new List<InstructionAction>();
            CurrentInstructionActions = new List<InstructionAction>();
            TimeoutInstructionActions = new List<InstructionAction>();
        }
    }
}
