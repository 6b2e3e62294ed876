/*
 * Runs a practice question with spoken instructions and feedback, and records no result.
 * Initialize creates three instruction clips, two feedback clips and two marks, and adds download
 * waits for them to the base ones. SetUp hooks the audio Stopped handlers and registers everything
 * in QuestionDisposables. Play starts only the instructions, and the normal question flow starts
 * when they stop. Pressing check shows the marks and plays the feedback, and Answered fires when
 * the feedback ends.
 */
using System;
using System.Linq;
using SelvoVel.PreAndPlacementTest;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    class LexileTestsQuestionWithFeedbackPlayer : LexileTestsQuestionPlayer
    {
        /// <summary>
        /// A digit is appended in Initialize, so the clips are "LT_practiceInstruct1" to
        /// "LT_practiceInstruct3".
        /// </summary>
        private const string INSTRUCTION_AUDIO = "LT_practiceInstruct";
        private const string CORRECT_ANSWER_IS_AUDIO = "LT_practiceFeedback";
        private const string CORRECT_ANSWER_AUDIO = "LT_sampleWord";
        private const string CORRECT_MARK = "LT_correctMark";
        private const string INCORRECT_MARK = "LT_incorrectMark";

        public static readonly string[] SAMPLE_QUESTION = new[]
        {
            "She looked everywhere. She found a broken kite. She found her favorite books. But she still couldn't find her paint brushes.",
            "She thought they must be ________.",
            "lost",
            "flying",
            "pretty",
            "new"
        };

        private IGraphic _correctMark;
        private IGraphic _incorrectMark;

        private AudioSequence _instructionAudios;
        private AudioSequence _feedbackAudios;

        public LexileTestsQuestionWithFeedbackPlayer(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies, scrollPaneFactory)
        {
            // Set in the constructor, so the value is in place before Initialize or SetUp run.
            ShouldRecordResults = false;
        }

        protected override bool IsRealQuestion => false;

        public override WaitEvent[] Initialize()
        {
            var waitEvents = base.Initialize();

            // Appending the int uses string concatenation, so INSTRUCTION_AUDIO + 1 gives
            // "LT_practiceInstruct1".
            var instructionAudioDownload1 = Factory.AudioFactory.Create(MediaSet, INSTRUCTION_AUDIO + 1, AudioType.Dialog, AudioRequirement.Required);
            var instructionAudioDownload2 = Factory.AudioFactory.Create(MediaSet, INSTRUCTION_AUDIO + 2, AudioType.Dialog, AudioRequirement.Required);
            var instructionAudioDownload3 = Factory.AudioFactory.Create(MediaSet, INSTRUCTION_AUDIO + 3, AudioType.Dialog, AudioRequirement.Required);
            var feedbackAudioDownload1 = Factory.AudioFactory.Create(MediaSet, CORRECT_ANSWER_IS_AUDIO, AudioType.Dialog, AudioRequirement.Required);
            var feedbackAudioDownload2 = Factory.AudioFactory.Create(MediaSet, CORRECT_ANSWER_AUDIO, AudioType.Dialog, AudioRequirement.Required);

            // The sequences play their clips in argument order: instructions 1, 2, 3, then
            // feedback CORRECT_ANSWER_IS_AUDIO before CORRECT_ANSWER_AUDIO.
            _instructionAudios = new AudioSequence(instructionAudioDownload1, instructionAudioDownload2, instructionAudioDownload3);
            _feedbackAudios = new AudioSequence(feedbackAudioDownload1, feedbackAudioDownload2);

            _correctMark = Factory.GraphicFactory.Create(MediaSet, CORRECT_MARK, null, false);
            _incorrectMark = Factory.GraphicFactory.Create(MediaSet, INCORRECT_MARK, null, false);

            // The base waits and these four are combined into one array, so the caller waits for
            // this player's media as well as the base media.
            return waitEvents.Concat(new DownloadWaitEvent[]
            {
                new DownloadWaitEvent(_instructionAudios),
                new DownloadWaitEvent(_feedbackAudios),
                new DownloadWaitEvent(_correctMark),
                new DownloadWaitEvent(_incorrectMark)
            }).ToArray();
        }


        public override void SetUp()
        {
            base.SetUp();

            // Attached here and detached in Dispose.
            _instructionAudios.Stopped += OnInstructionStopped;
            QuestionDisposables.AddRange(_instructionAudios.Audios.ToArray());

            _feedbackAudios.Stopped += OnFeedbackStopped;
            QuestionDisposables.AddRange(_feedbackAudios.Audios.ToArray());

            // The correct mark sits on the correct option's radio and stays hidden until check is
            // pressed.
            _correctMark.ChangeParentTo(CorrectOption, false);
            _correctMark.Location = GetRadioFromOption(CorrectOption).Location;
            _correctMark.Visible = false;
            QuestionDisposables.Add(_correctMark);
            // The incorrect mark is only registered here; it is parented and placed in
            // CheckButtonPressed, and only after a wrong answer.
            QuestionDisposables.Add(_incorrectMark);

            EventShield.Visible = false;
        }

        public override void Play()
        {
            // base.Play is not called here; OnInstructionStopped calls it after the last
            // instruction clip stops.
            AudioManager.Play(_instructionAudios, false);
        }

        protected override void CheckButtonPressed(object sender, PressEventArgs args)
        {
            // The question finishes when this sequence stops (OnFeedbackStopped), not when check
            // is pressed.
            AudioManager.Play(_feedbackAudios, false);
            _correctMark.Visible = true;

            // Stops check from being pressed again and replaying the feedback.
            DisableCheckButton();

            // With a wrong choice, the incorrect mark goes onto the chosen radio. With the right
            // choice, only the correct mark shows.
            if (SelectedOption != CorrectOption)
            {
                _incorrectMark.ChangeParentTo(SelectedOption, false);
                _incorrectMark.Location = GetRadioFromOption(SelectedOption).Location;
            }

            // Selects the correct option, whatever the learner picked.
            SimulateOptionPress(CorrectOption);
        }

        public override void Dispose()
        {
            // Detached so the sequences stop calling back into this player once it is disposed.
            _instructionAudios.Stopped -= OnInstructionStopped;
            _feedbackAudios.Stopped -= OnFeedbackStopped;
            base.Dispose();
        }

        private void OnInstructionStopped(object sender, AudioSequenceEventArgs e)
        {
            // Calls base.Play explicitly because this class's own Play would start the
            // instructions again.
            base.Play();
        }

        private void OnFeedbackStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            FireAnswered(this, new EventArgs());
        }
    }
}
