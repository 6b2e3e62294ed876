// Stand-in for Zenject's Installer: a plain class that adds bindings to a container.
namespace Zenject
{
    /// <summary>
    /// Run by DiContainer.Install. InstallBindings is virtual so an installer without bindings
    /// needs no override.
    /// </summary>
    public abstract class Installer
    {
        public DiContainer Container { get; set; }

        public virtual bool IsEnabled
        {
            get { return true; }
        }

        public virtual void InstallBindings()
        {
        }
    }
}
