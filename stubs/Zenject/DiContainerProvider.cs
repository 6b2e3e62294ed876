// Stand-in for Zenject's DiContainerProvider: lets one container fall back on another.
using System;

namespace Zenject
{
    /// <summary>
    /// Resolves from another container, including that container's own fallback.
    /// </summary>
    public class DiContainerProvider
    {
        private readonly DiContainer _container;

        public DiContainerProvider(DiContainer container)
        {
            _container = container;
        }

        internal bool TryResolve(Type contractType, string identifier, out object instance)
        {
            return _container.TryResolveBound(contractType, identifier, out instance);
        }
    }
}
