/*
 * Grammar question player that first runs the base Play and then hands the question audio to
 * AudioManager.PlayInstruction; the base handlers highlight the text and enable input when that
 * audio stops.
 */
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class GrammarAudioPlayer : GrammarQuestionPlayer
    {
        public GrammarAudioPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override void Play()
        {
            base.Play();
            AudioManager.PlayInstruction(QuestionAudio);
        }
    }
}
