/*
 * Runs a single-state activity that shows one stage animation. On the first interaction it creates
 * the "animation" video and keeps it in _stageToPlay. Interaction1 places that video at the origin
 * and gives its Play() result to StateManager.WaitFor. Interaction2 does nothing, Interaction3
 * calls LetsGo, and any other interaction is repeated. Derived classes can read the video through
 * test_stageToPlay.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel.SetTheStageScenes
{
    [ProductFeature(Product.Bplus)]
    [ActivityVisibility(ReleaseLevel.GoldMaster, ReleaseVisibility.None)]
    public class SetTheStageScenes : Activity
    {
        #region Constructor

        public SetTheStageScenes(ActivityDependencies dependencies)
            : base(dependencies)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only access for derived classes to the video created in the first interaction; it
        /// is null until then.
        /// </summary>
        protected IVideo test_stageToPlay { get { return _stageToPlay; } }

        #endregion

        #region Data

        #endregion

        #region Member Variables

        protected const int OneIsTheLoneliestState = 1;

        private IVideo _stageToPlay;
        #endregion


        #region States
        [State(OneIsTheLoneliestState)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case FirstInteraction:
                    _stageToPlay = InitializeVideo("animation", null, true);
                    break;
                case Interactions.Interaction1:
                    // If InitializeVideo gave null, or this interaction comes before the first
                    // one, nothing is placed or played and the state just breaks.
                    if (_stageToPlay != null)
                    {
                        _stageToPlay.Location = new Point(0, 0);
                        StateManager.WaitFor(
                            _stageToPlay.Play()
                            );
                    }
                    break;
                case Interactions.Interaction2:
                    break;
                case Interactions.Interaction3:
                    LetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion
    }
}
