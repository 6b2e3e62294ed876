// Stand-in for Unity 5's UnityEngine.Behaviour: a component that can be enabled; a MonoBehaviour gets OnEnable/OnDisable as it changes.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                var behaviour = this as MonoBehaviour;
                if (behaviour != null && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        behaviour.Activate();
                    }
                    else
                    {
                        behaviour.Disable();
                    }
                }
            }
        }

        /// <summary>
        /// Unity's Behaviour.isActiveAndEnabled is public; here it is internal, so only this
        /// assembly can read it.
        /// </summary>
        internal bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }
}
