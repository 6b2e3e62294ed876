/*
 * Chains fallback providers so that lookups this container cannot satisfy are passed on to
 * containers owned by composition roots in the scene. When an automated-test root is present, the
 * chain runs this container, then the automation container, then the scene container; otherwise it
 * runs this container, then the scene container.
 */
using ValneRex.Primitives;
using Lanvania.Services.RequestsAndResponses;
using UnityEngine;
using Uniject;
using Zenject;

namespace Lanvania.Mercury
{
    public class ILFrameworkModule : Installer
    {
        public override void InstallBindings()
        {
            var injectionRoot = GameObject.Find("InjectionRoot");
            var compositionRoot = GameObject.Find("AutomatedTestCompositionRoot");

            // If there is no InjectionRoot, no fallback is set at all, even when an automated-test
            // root exists.
            if(injectionRoot != null)
            {
                var sceneContainer = injectionRoot.GetComponent<CompositionRoot>().Container;
                DiContainer automationContainer = null;

                if(compositionRoot != null)
                {
                    automationContainer = compositionRoot.GetComponent<CompositionRoot>().Container;
                }

                if(automationContainer != null)
                {
                    // The automation container is pointed at the scene container first, so
                    // requests this container forwards can still reach scene bindings.
                    automationContainer.FallbackProvider = new DiContainerProvider(sceneContainer);
                    Container.FallbackProvider = new DiContainerProvider(automationContainer);
                }
                else
                {
                    Container.FallbackProvider = new DiContainerProvider(sceneContainer);
                }
            }
        }
    }
}
