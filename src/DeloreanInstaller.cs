/*
 * Registers the scene's Zenject bindings: a no-op let's-go button, two modules, and
 * previous-activity data unless a level is still loading.
 */
using UnityEngine;
using Zenject;
using Lanvania.Mercury;
using ValneRex.Framework;

public class DeloreanInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<ILetsGoButton>().ToSingle<NoopLetsGo>();

        Container.Install<AvatarModule>();
        Container.Install<ILFrameworkModule>();

        if (!Application.isLoadingLevel)
        {
            Container.Bind<IPreviousActivityData>().ToTransient<StaticPreviousActivityData>();
        }
    }

    public override bool IsEnabled { get { return true; } }
}
