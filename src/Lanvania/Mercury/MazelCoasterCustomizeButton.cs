/*
 * Disables the sibling nav menu button while the injected track manager reports a ride in
 * progress, and re-enables it when riding stops. The subscriptions happen in Start, so the manager
 * must already be injected by then.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(uNavMenuButton))]
    public class MazelCoasterCustomizeButton : MonoBehaviour
    {
        [InjectAttribute]
        private ITrackManager _trackManager;

        private uNavMenuButton _button;

        public MazelCoasterCustomizeButton() : base()
        {
        }

        public void Start()
        {
            _button = GetComponent<uNavMenuButton>();

            _trackManager.StartedRiding += () => { _button.DisableControl(false, true); };
            _trackManager.StoppedRiding += () => { _button.EnableControl(); };
        }
    }
}
