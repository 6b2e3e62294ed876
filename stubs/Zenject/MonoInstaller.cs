// Stand-in for Zenject's MonoInstaller: an installer that sits on a scene object.
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Run by the CompositionRoot on the same GameObject, when enabled.
    /// </summary>
    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }

        public virtual bool IsEnabled
        {
            get { return true; }
        }

        public abstract void InstallBindings();
    }
}
