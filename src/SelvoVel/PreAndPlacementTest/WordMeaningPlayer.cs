using SelvoVel.Framework;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// A word's meaning asked as a read-aloud text question with text answers; the flow of the
    /// grammar text question.
    /// </summary>
    internal class WordMeaningPlayer : GrammarTextPlayer
    {
        public WordMeaningPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }
    }
}
