// Stand-in for Zenject's CompositionRoot: the scene object that owns a scene's container.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// On Awake: builds the container, runs the enabled MonoInstallers on this GameObject, injects
    /// every active MonoBehaviour of the scene, then initialises the IInitializable bindings.
    /// </summary>
    public class CompositionRoot : MonoBehaviour
    {
        public DiContainer Container { get; private set; }

        public void Awake()
        {
            Container = new DiContainer();

            foreach (var installer in gameObject.GetComponents<MonoInstaller>())
            {
                if (installer.IsEnabled)
                {
                    installer.Container = Container;
                    installer.InstallBindings();
                }
            }

            foreach (var monoBehaviour in FindObjectsOfType<MonoBehaviour>())
            {
                Container.Inject(monoBehaviour);
            }

            // Only this container's own IInitializable bindings, not those of its fallback.
            foreach (IInitializable initializable in Container.ResolveList(typeof(List<IInitializable>), null, false))
            {
                initializable.Initialize();
            }
        }
    }
}
