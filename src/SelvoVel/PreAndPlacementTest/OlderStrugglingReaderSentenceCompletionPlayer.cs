/*
 * Adds nothing to GrammarAudioPlayer; it only passes the dependencies to the base constructor.
 */
using SelvoVel.Framework;

namespace SelvoVel.PreAndPlacementTest
{
    internal class OlderStrugglingReaderSentenceCompletionPlayer : GrammarAudioPlayer
    {
        public OlderStrugglingReaderSentenceCompletionPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }
    }
}
