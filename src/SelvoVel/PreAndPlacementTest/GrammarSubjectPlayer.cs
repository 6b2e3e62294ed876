/*
 * Adds a passage to the grammar question, shown as text below the question and read aloud after
 * the question audio. Initialize loads the passage audio and adds its download to the base wait
 * events. SetUp uses that audio, lays out the passage, and moves the answer options and white box
 * down to make room. While the passage audio plays, user input is off and the passage text is
 * highlighted. Dispose detaches those handlers.
 */
namespace SelvoVel.PreAndPlacementTest
{
    using SelvoVel.Framework;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using ValneRex.WireEntities;
    using System.Linq;
    using Point = QuaviTix.Point;

    /// <summary>
    /// This is the class that holds the logic for the GrammarSubject question type
    /// </summary>
    internal class GrammarSubjectPlayer : GrammarQuestionPlayer
    {
        private IText _passageText;
        private IAudio _passageAudio;
        private AudioSequence _questionAudioWithPassage;

        public GrammarSubjectPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies)
        {
        }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            // Single throws unless the passage lists exactly one audio name, and that name also
            // selects the audio type.
            _passageAudio = Factory.AudioFactory.Create(
                                    MediaSet,
                                    Data.TestPassage.MediaItems.GetAudioNames().Single(),
                                    GetAudioTypeByAudioName(Data.TestPassage.MediaItems.GetAudioNames().Single()),
                                    AudioRequirement.None);

            // The passage audio download is appended so it is awaited along with the base events.
            return baseEvents.Concat(new[] { new DownloadWaitEvent(_passageAudio) }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _passageText = Factory.TextFactory.Create(Data.TestPassage.Text);
            _passageText.SetHighlightColor(HighlightColor);
            _passageText.FontSize = QuestionText.FontSize;
            _passageText.ZIndex = 2;

            // Centres the passage under the question text with a 15 gap. For example, with the
            // question at X=100 and width 400 and a passage of width 200, X is 100 + 200 - 100 =
            // 200. A question at Y=50 with height 40 puts the passage at Y=105.
            _passageText.Location = new Point(
                                            QuestionText.Location.X + (QuestionText.Width / 2) - (_passageText.Width / 2),
                                            QuestionText.Location.Y + QuestionText.Height + 15);

            _passageText.Enable();
            QuestionDisposables.Add(_passageText);

            var whiteBackground = Factory.RectangleFactory.Create(new[] { _passageText }.BoundingRect(5));
            whiteBackground.SetColor(new Common.Color(255, 255, 128, 204));

            // Each option moves down by the passage height plus the same 15 gap, so it stays below
            // the inserted passage.
            foreach (ISprite option in Options)
            {
                option.Location += new Point(0, _passageText.Height + 15);
            }

            WhiteBox.Location += new Point(0, _passageText.Height + 15);

            // The question audio plays first and the passage audio follows. The passage audio's
            // start and stop events drive the highlighting and input locking.
            _questionAudioWithPassage = new AudioSequence(QuestionAudio, _passageAudio);
            _passageAudio.Started += PassageAudioStarted;
            _passageAudio.Stopped += PassageAudioStopped;
        }

        private void PassageAudioStopped(object s, AudioEventArgs e)
        {
            this.EnableUserInput();
            _passageText.Unhighlight();
        }

        private void PassageAudioStarted(object s, AudioEventArgs e)
        {
            this.DisableUserInput();
            _passageText.Highlight();
        }

        public override void Play()
        {
            base.Play();

            AudioManager.PlayInstruction(_questionAudioWithPassage);
        }

        public override void Dispose()
        {
            _passageAudio.Started -= PassageAudioStarted;
            _passageAudio.Stopped -= PassageAudioStopped;

            base.Dispose();
        }
    }
}
