/*
 * A module runs, reports Done and exposes its next module and named connections; automation
 * modules add clickable sprites by key and a module ID. Modules are disposable.
 */
using System.Collections.Generic;
using ValneRex.Sprites;

namespace SelvoVel.FluentReader
{
    public interface IActivityModule : System.IDisposable
    {
        void Run();
        bool Done { get; }
        IActivityModule NextModule { get; }
        Dictionary<string, IActivityModule> Connections { get; }
    }

    /// <summary>
    /// All activity modules support token automation
    /// </summary>
    public interface IAutomationActivityModule : IActivityModule
    {
        IDictionary<string, ISprite> Clickables { get; }
        string ModuleID { get; }
    }
}
