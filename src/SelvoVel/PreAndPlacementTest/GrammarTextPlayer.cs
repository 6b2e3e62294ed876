namespace SelvoVel.PreAndPlacementTest
{
    using Common;
    /// <summary>
    /// This is the class representing the GrammarText question type
    /// </summary>
    internal class GrammarTextPlayer : GrammarQuestionPlayer
    {
        public GrammarTextPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies)
        {
        }

        public override void Play()
        {
            base.Play();
            AudioManager.PlayInstruction(QuestionAudio);
        }
    }
}
