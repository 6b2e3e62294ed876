/*
 * Delays the base Let's Go action while a track is playing. A press during play only sets a flag,
 * and the next StoppedRiding event clears the flag and runs the action. Repeated presses during
 * play still leave just one pending request.
 */
namespace Lanvania.Mercury
{
    public class MazelCoasterLetsGoButton : uLetsGoButton
    {
        [Zenject.InjectAttribute]
        private ITrackManager _trackManager;

        private bool _waitingToFinish = false;

        public MazelCoasterLetsGoButton() : base()
        {
        }

        public override void Start()
        {
            base.Start();
            _trackManager.StoppedRiding += StoppedRiding;
        }

        private void StoppedRiding()
        {
            if (_waitingToFinish)
            {
                _waitingToFinish = false;
                LetsGo();
            }
        }

        protected override void LetsGo()
        {
            if (_trackManager.IsPlaying)
            {
                _waitingToFinish = true;
            }
            else
            {
                base.LetsGo();
            }
        }
    }
}
