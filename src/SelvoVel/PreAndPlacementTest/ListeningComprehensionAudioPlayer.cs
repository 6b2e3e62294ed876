using System.Linq;
using SelvoVel.Framework;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Listening comprehension question: the passage is heard (never shown), then the question is
    /// read aloud over its text; input opens when the question's reading ends.
    /// </summary>
    internal class ListeningComprehensionAudioPlayer : GrammarQuestionPlayer
    {
        private IAudio _passageAudio;

        public ListeningComprehensionAudioPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            var baseEvents = base.Initialize();

            var passageAudioName = Data.TestPassage.MediaItems.GetAudioNames().Single();
            _passageAudio = Factory.AudioFactory.Create(MediaSet, passageAudioName, GetAudioTypeByAudioName(passageAudioName), AudioRequirement.Low);

            return baseEvents.Concat(new[] { new DownloadWaitEvent(_passageAudio) }).ToArray();
        }

        public override void Play()
        {
            base.Play();
            // A passage heard with its first question is not repeated for the next ones.
            AudioManager.PlayInstruction(IsNewPassage ? new AudioSequence(_passageAudio, QuestionAudio) : new AudioSequence(QuestionAudio));
        }
    }
}
