/*
 * A disposable factory that creates a UI controller for a scene manager.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IUIFactory : IDisposable
    {
        IUIController Create(ISceneManager sceneManager);
    }
}
