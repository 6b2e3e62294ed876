using SelvoVel.Framework;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Academic vocabulary question: the question is read aloud over its text and the answers are
    /// words; input opens when the reading ends.
    /// </summary>
    internal class AcademicVocabularyAudioPlayer : GrammarAudioPlayer
    {
        public AcademicVocabularyAudioPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }
    }
}
