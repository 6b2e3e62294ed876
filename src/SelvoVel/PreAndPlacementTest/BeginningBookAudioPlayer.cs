/*
 * Extends the paged passage player so the question and each answer option are also read aloud,
 * with the matching text highlighted while it plays. Initialize creates a "PT_32" prompt audio and
 * one audio per test option, then adds their download waits after the base class's waits. SetUp
 * must run after Initialize because it uses those audios: it queues the prompt in the intro
 * sequence, and queues the question audios, option audios and ClickRightAnswer in the question
 * sequence. Each option audio is matched to its answer sprite by list position. Dispose removes
 * the prompt and option handlers before the base class disposes.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class BeginningBookAudioPlayer : PagedPassagePlayer
    {
        private IAudio _clickThisButtonToHearQuestion;
        /// <summary>
        /// Holds one audio per test option, in option order; the option handlers look up Options by
        /// an audio's index here, so this order must match the order of Options.
        /// </summary>
        private List<IAudio> _optionAudios;

        public BeginningBookAudioPlayer(QuestionPlayerDependencies dependencies) : base(dependencies)
        {
        }

        public override WaitEvent[] Initialize()
        {
            // The base waits come first, so the returned array keeps the base downloads ahead of
            // the ones added here.
            WaitEvent[] eventsSoFar = base.Initialize();

            _clickThisButtonToHearQuestion = Factory.AudioFactory.Create(MediaSet, "PT_32", GetAudioTypeByAudioName("PT_32"));

            _optionAudios = new List<IAudio>();
            var optionDownloadWaits = new List<WaitEvent>();

            foreach (TestQuestionTestOption testQuestionTestOption in Data.TestQuestionTestOptions)
            {
                // Single() throws unless the option has exactly one audio name; the same name
                // picks the audio type.
                IAudio option = Factory.AudioFactory.Create(MediaSet, testQuestionTestOption.MediaItems.GetAudioNames().Single(), GetAudioTypeByAudioName(testQuestionTestOption.MediaItems.GetAudioNames().Single()));
                _optionAudios.Add(option);
                optionDownloadWaits.Add(new DownloadWaitEvent(option));
            }

            // The returned order is the base waits, then the prompt, then the options in option
            // order.
            return eventsSoFar.
                Concat(new DownloadWaitEvent[]
                        {
                            new DownloadWaitEvent(_clickThisButtonToHearQuestion),
                        }).
                Concat(optionDownloadWaits).
                ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();
            IntroAudioSequence.Audios.Add(_clickThisButtonToHearQuestion);
            // The question sequence is filled in this order: question audios, every option audio,
            // then the click-right-answer prompt.
            QuestionAudioSequence.Audios.AddRange(QuestionAudios);
            QuestionAudioSequence.Audios.AddRange(_optionAudios);
            QuestionAudioSequence.Audios.Add(ClickRightAnswer);

            _clickThisButtonToHearQuestion.Started += MoveOnAudioStarted;
            _clickThisButtonToHearQuestion.Stopped += MoveOnAudioStopped;

            // The highlight starts when the first question audio starts and ends when the last one
            // stops, so it spans all of them; with a single audio, both handlers are on it.
            // First() throws if there are no question audios.
            QuestionAudios.First().Started += QuestionAudioStarted;
            QuestionAudios.Last().Stopped += QuestionAudioStopped;

            for (var i = 0; i < _optionAudios.Count; i++)
            {
                IAudio option = _optionAudios[i];
                option.Started += OptionAudioStarted;
                option.Stopped += OptionAudioStopped;
            }
        }

        private void QuestionAudioStopped(object s, AudioEventArgs e)
        {
            QuestionText.Unhighlight();
        }

        private void QuestionAudioStarted(object s, AudioEventArgs e)
        {
            QuestionText.Highlight();
        }

        private void OptionAudioStarted(object s, AudioEventArgs e)
        {
            // The audio's index in _optionAudios picks the answer sprite at the same index. For
            // example, the third option audio highlights Options[2].
            ISprite option = Options[_optionAudios.IndexOf(e.Audio)];

            (option as IText).Highlight();
        }

        private void OptionAudioStopped(object s, AudioEventArgs e)
        {
            ISprite option = Options[_optionAudios.IndexOf(e.Audio)];

            (option as IText).Unhighlight();
        }

        public override void Dispose()
        {
            // Detaching here stops the audios from calling into this player after it is disposed;
            // it runs before base.Dispose.
            _clickThisButtonToHearQuestion.Started -= MoveOnAudioStarted;
            _clickThisButtonToHearQuestion.Stopped -= MoveOnAudioStopped;

            for (var i = 0; i < _optionAudios.Count; i++)
            {
                IAudio option = _optionAudios[i];
                option.Started -= OptionAudioStarted;
                option.Stopped -= OptionAudioStopped;
            }
            base.Dispose();
        }
    }
}
