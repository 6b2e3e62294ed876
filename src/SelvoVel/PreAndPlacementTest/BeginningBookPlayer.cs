/*
 * Paged passage player that adds a "PT_40" prompt audio to the intro sequence. Initialize creates
 * the prompt and adds its download wait after the base waits. SetUp queues the prompt and adds
 * ClickRightAnswer to the question sequence only when IsNewPassage is true. The prompt's Started
 * and Stopped events drive the base MoveOn handlers, and Dispose removes them before the base
 * class disposes.
 */
using System.Linq;
using SelvoVel.Framework;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class BeginningBookPlayer : PagedPassagePlayer
    {
        private IAudio _clickThisButtonToReadQuestion;

        public BeginningBookPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            WaitEvent[] eventsSoFar = base.Initialize();

            // The prompt is created in Initialize so its download can be waited on before SetUp
            // queues it and attaches handlers.
            _clickThisButtonToReadQuestion = Factory.AudioFactory.Create(MediaSet, "PT_40", GetAudioTypeByAudioName("PT_40"));

            return eventsSoFar.
                Concat(new DownloadWaitEvent[]
                        {
                            new DownloadWaitEvent(_clickThisButtonToReadQuestion),
                        }).
                ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();
            IntroAudioSequence.Audios.Add(_clickThisButtonToReadQuestion);

            if (IsNewPassage) QuestionAudioSequence.Audios.Add(ClickRightAnswer);

            _clickThisButtonToReadQuestion.Started += MoveOnAudioStarted;
            _clickThisButtonToReadQuestion.Stopped += MoveOnAudioStopped;
        }

        public override void Dispose()
        {
            _clickThisButtonToReadQuestion.Started -= MoveOnAudioStarted;
            _clickThisButtonToReadQuestion.Stopped -= MoveOnAudioStopped;

            base.Dispose();
        }
    }
}
