using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// The instructions an assessment template gives its assessment component, one class a step;
    /// TargetID names the option or target a step acts on.
    /// </summary>
    public interface IAssessmentInstructionData
    {
        public class AssessmentComponentSetTimeOutAudio : InstructionAction
        {
            /// <summary>
            /// Whether the check mark flashes while the timeout prompt plays.
            /// </summary>
            public bool FlashCheckmark { get; set; }
        }

        public class BeginClickToListenMode : InstructionAction
        {
            /// <summary>
            /// Listen to the targets rather than the options.
            /// </summary>
            public bool UseTargets { get; set; }
        }

        public class BeginForceCorrectMode : InstructionAction
        {
        }

        public class DisableCheckmark : InstructionAction
        {
        }

        public class DisableTarget : InstructionAction
        {
            /// <summary>
            /// Gray the target as well.
            /// </summary>
            public bool Gray { get; set; }
        }

        public class DisposeOption : InstructionAction
        {
            /// <summary>
            /// Index of the option when TargetID is null.
            /// </summary>
            public int IdNum { get; set; }

            /// <summary>
            /// Act on the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }

            /// <summary>
            /// Fade the option out before it goes.
            /// </summary>
            public bool Fade { get; set; }

            /// <summary>
            /// Length of the fade.
            /// </summary>
            public int Milliseconds { get; set; }

            /// <summary>
            /// Opacity the fade ends at.
            /// </summary>
            public float Opacity { get; set; }

            /// <summary>
            /// Hold the instructions until the fade ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class EnableComponent : InstructionAction
        {
        }

        public class EnableTarget : InstructionAction
        {
            /// <summary>
            /// Ungray the target as well.
            /// </summary>
            public bool Ungray { get; set; }
        }

        public class EndBounceOptions : InstructionAction
        {
        }

        public class EndComponent : InstructionAction
        {
        }

        public class HideComponent : InstructionAction
        {
        }

        public class HighlightAllOptions : InstructionAction
        {
        }

        public class HighlightAllTargets : InstructionAction
        {
        }

        public class HighlightCheckmark : InstructionAction
        {
        }

        public class HighlightOption : InstructionAction
        {
            /// <summary>
            /// Index of the option when TargetID is null.
            /// </summary>
            public int IdNum { get; set; }

            /// <summary>
            /// Act on the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }

            /// <summary>
            /// Strength of the highlight.
            /// </summary>
            public float Glow { get; set; }
        }

        public class HighlightTarget : InstructionAction
        {
            /// <summary>
            /// Act on the target of the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }
        }

        public class LayoutOptions : InstructionAction
        {
            /// <summary>
            /// Length of the layout move.
            /// </summary>
            public int Milliseconds { get; set; }

            /// <summary>
            /// Hold the instructions until the options are laid out.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class MoveOption : InstructionAction
        {
            /// <summary>
            /// Index of the option when TargetID is null.
            /// </summary>
            public int IdNum { get; set; }

            /// <summary>
            /// Act on the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }

            /// <summary>
            /// Where the option moves to; it also becomes its start location.
            /// </summary>
            public Point TargetLocation { get; set; }

            /// <summary>
            /// Length of the move.
            /// </summary>
            public int Milliseconds { get; set; }

            /// <summary>
            /// Easing of the move.
            /// </summary>
            public EaseType EaseType { get; set; }

            /// <summary>
            /// Hold the instructions until the move ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class PlayAllAnswerAudio : InstructionAction
        {
            /// <summary>
            /// Highlight each answer while its audio plays.
            /// </summary>
            public bool HighlightAnswers { get; set; }

            /// <summary>
            /// Hold the instructions until the audio ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class PlayOptionAudio : InstructionAction
        {
            /// <summary>
            /// Index of the option when TargetID is null.
            /// </summary>
            public int IdNum { get; set; }

            /// <summary>
            /// Act on the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }

            /// <summary>
            /// Names of the option's additional audio, played after its own.
            /// </summary>
            public List<string> AdditionalAudio { get; set; }

            /// <summary>
            /// Highlight the option while it plays.
            /// </summary>
            public bool Highlight { get; set; }

            /// <summary>
            /// Hold the instructions until the audio ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class PlayQuestionAudio : InstructionAction
        {
            /// <summary>
            /// Highlight the question while it plays.
            /// </summary>
            public bool Highlight { get; set; }

            /// <summary>
            /// Hold the instructions until the audio ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class PlayTargetAudio : InstructionAction
        {
            /// <summary>
            /// Act on the target of the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }

            /// <summary>
            /// Names of the target's additional audio played after its own.
            /// </summary>
            public List<string> AdditionalAudio { get; set; }

            /// <summary>
            /// Highlight the target while it plays.
            /// </summary>
            public bool Highlight { get; set; }

            /// <summary>
            /// Hold the instructions until the audio ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class SelectAnswer : InstructionAction
        {
            /// <summary>
            /// The option placed on the target TargetID.
            /// </summary>
            public string AnswerID { get; set; }

            /// <summary>
            /// Hold the instructions until the selection ends.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class SetAdditionalAudioOnOptionClick : InstructionAction
        {
            /// <summary>
            /// Names of the additional audio played after an option's own on a click.
            /// </summary>
            public List<string> AdditionalAudio { get; set; }
        }

        public class SetAdditionalAudioOnTargetClick : InstructionAction
        {
            /// <summary>
            /// Names of the additional audio played after a target's own on a click.
            /// </summary>
            public List<string> AdditionalAudio { get; set; }
        }

        public class SetComponentLocation : InstructionAction
        {
            /// <summary>
            /// Where the component is placed.
            /// </summary>
            public Point Location { get; set; }
        }

        public class ShowComponent : InstructionAction
        {
        }

        public class StartBounceOptions : InstructionAction
        {
        }

        public class StartFlashingCheckmark : InstructionAction
        {
        }

        public class StopFlashingCheckmark : InstructionAction
        {
        }

        public class UnhighlightAllOptions : InstructionAction
        {
        }

        public class UnhighlightAllTargets : InstructionAction
        {
        }

        public class UnhighlightCheckmark : InstructionAction
        {
        }

        public class UnhighlightOption : InstructionAction
        {
            /// <summary>
            /// Index of the option when TargetID is null.
            /// </summary>
            public int IdNum { get; set; }

            /// <summary>
            /// Act on the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }
        }

        public class UnhighlightTarget : InstructionAction
        {
            /// <summary>
            /// Act on the target of the option picked last.
            /// </summary>
            public bool UseLastSelectedAnswer { get; set; }
        }
    }
}
