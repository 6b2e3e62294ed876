using System.Linq;
using SelvoVel.Framework;
using ValneRex.Event;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Listening comprehension question with the passage's picture in a frame left of the answers.
    /// </summary>
    internal class ListeningComprehensionGraphicPlayer : ListeningComprehensionAudioPlayer
    {
        public ListeningComprehensionGraphicPlayer(QuestionPlayerDependencies dependencies) : base(dependencies) { }

        public override WaitEvent[] Initialize()
        {
            return base.Initialize().Concat(AddFramedPicture(Data.TestPassage.MediaItems.GetGraphicNames().First())).ToArray();
        }
    }
}
