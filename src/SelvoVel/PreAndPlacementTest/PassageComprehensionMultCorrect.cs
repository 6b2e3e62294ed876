/*
 * Makes a passage question pick-all-that-apply when its data marks more than one option as a
 * target. In that case it loads a separate instruction and puts it first in the question audio. It
 * also mirrors each pressed option's highlight onto the radio button at the same index.
 */
using System.Linq;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PassageComprehensionMultCorrect : PassageComprehensionPlayer
    {
        IAudio _clickCorrectAnswers;

        public PassageComprehensionMultCorrect(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies, scrollPaneFactory)
        {
            var targetCount = Data.TestQuestionTestOptions.Count(option =>
            {
                return option.Target;
            });
            // This only ever sets the flag to true; with one target or none, the base value
            // stands.
            if (targetCount > 1)
            {
                AllowsMultipleCorrects = true;
            }
        }

        public override Interface.Event.WaitEvent[] Initialize()
        {
            var waitEvents = Enumerable.ToList(base.Initialize());

            if (AllowsMultipleCorrects)
            {
                _clickCorrectAnswers = Factory.AudioFactory.Create(MediaSet,
                    "PPT_instruction_clickcorrectanswers_audio", GetAudioTypeByAudioName("PPT_instruction_clickcorrectanswers_audio"), Interface.Enum.AudioRequirement.Required);
                waitEvents.Add(_clickCorrectAnswers.Download());
            }

            return waitEvents.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();
            
            if (AllowsMultipleCorrects)
            {
                QuestionAudioSequence.Audios[0] = _clickCorrectAnswers;

                foreach (var option in Options)
                {
                    option.Pressed += OptionPressed;
                }
            }
        }

        void OptionPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            var thisOption = (IHighlightable)sender;
            // The radio button is found by the option's index, so this relies on _radioButtons
            // being in the same order as Options.
            var index = System.Array.IndexOf(Options.ToArray(), (ISprite)sender);
            
            // A highlighted option makes the click-here prompt the last instruction. Once no
            // option is highlighted, the prompt goes back to the click-correct-answers
            // instruction.
            if (thisOption.IsHighlighted)
            {
                AudioManager.SetLastInstruction(ClickHereAudio);
                _radioButtons[index].Highlight();
            }
            else
            {
                _radioButtons[index].Unhighlight();
                if (!Options.Where(opt => opt is IHighlightable && ((IHighlightable)opt).IsHighlighted).ToArray().Any())
                {
                    AudioManager.SetLastInstruction(_clickCorrectAnswers);
                }
            }
        }
        
        public override void Dispose()
        {
            // Uses the same condition as SetUp, so handlers are removed only where they were
            // added.
            if (AllowsMultipleCorrects)
            {
                foreach (var option in Options)
                {
                    option.Pressed -= OptionPressed;
                }
            }

            base.Dispose();
        }
    }
}
