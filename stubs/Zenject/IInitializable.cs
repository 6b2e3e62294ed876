// Stand-in for Zenject's IInitializable: bound instances are initialised by the CompositionRoot.
namespace Zenject
{
    /// <summary>
    /// Initialize is called once the composition root has installed its bindings and injected its
    /// scene.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }
}
