using System.Linq;
using SelvoVel.Framework;
using ValneRex.Event;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Academic vocabulary question with the question's picture in a frame left of the answers.
    /// </summary>
    internal class AcademicVocabularyGraphicPlayer : AcademicVocabularyAudioPlayer
    {
        public AcademicVocabularyGraphicPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            return base.Initialize().Concat(AddFramedPicture(Data.MediaItems.GetGraphicNames().First())).ToArray();
        }
    }
}
