/*
 * Scene installer that only composes the framework fallback wiring and the avatar bindings and
 * adds none of its own.
 */
using ValneRex.Primitives;
using Lanvania.Services.RequestsAndResponses;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class Sandbox3DModule : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Install<ILFrameworkModule>();
            Container.Install<AvatarModule>();
        }
    }
}
