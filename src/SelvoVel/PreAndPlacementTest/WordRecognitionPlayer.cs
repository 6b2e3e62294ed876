using SelvoVel.Framework;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Word version of the letter recognition question: the spoken prompt ends in a word, which is
    /// repeated after a gap, and the answers are words.
    /// </summary>
    internal class WordRecognitionPlayer : LetterRecognitionPlayer
    {
        public WordRecognitionPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }
    }
}
