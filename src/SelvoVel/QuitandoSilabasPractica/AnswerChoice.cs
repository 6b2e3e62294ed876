/*
 * Plain holder that pairs an answer button with its audio.
 */
namespace SelvoVel.QuitandoSilabasPractica
{
    using ValneRex.Sprites;

    public class AnswerChoice
    {
        public IAudio Audio { get; set; }

        public IButtonSprite Button { get; set; }
    }
}
