/*
 * Composes the framework fallback wiring and the avatar bindings, then adds the session data and
 * session timing services.
 */
using Zenject;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Framework;
using UnityEngine;
using Lanvania.Framework;

namespace Lanvania.Mercury
{
    public class EndOfSessionModule : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Install<ILFrameworkModule>();
            Container.Install<AvatarModule>();

            // Transient gives every consumer a new StaticSessionData, while ToSingle shares one
            // SessionTimes across the container.
            Container.Bind<ISessionData>().ToTransient<StaticSessionData>();
            Container.Bind<ISessionTimes>().ToSingle<SessionTimes>();
        }
    }
}
