/*
 * Zenject installer for this scene: it sets the ambient light colour, installs two framework
 * modules and binds a Let's Go button that does nothing.
 */
using Lanvania.Mercury;
using UnityEngine;
using Zenject;

public class EoSModule : MonoInstaller
{
  public Color SceneColor;

  public override void InstallBindings()
  {
    RenderSettings.ambientLight = SceneColor;

    Container.Install<ILFrameworkModule>();
    Container.Install<AvatarModule>();

    // Noop Let's Go.
    Container.Bind<ILetsGoButton>().ToSingle<NoopLetsGo>();
  }
}
