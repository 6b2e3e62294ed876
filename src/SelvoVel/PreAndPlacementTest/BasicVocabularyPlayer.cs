using SelvoVel.Framework;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Basic vocabulary question: the learner hears a word and picks its picture.
    /// </summary>
    internal class BasicVocabularyPlayer : AudioPictureMatchPlayer
    {
        public BasicVocabularyPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }
    }
}
