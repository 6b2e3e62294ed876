using System;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// A pop-up window drawn by the GUI.
    /// </summary>
    public interface IWindowController : IDisposable
    {
    }
}
