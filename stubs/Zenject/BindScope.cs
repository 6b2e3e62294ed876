// Stand-in for Zenject's BindScope: bindings that are removed again together.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>
    /// Binds into its container; Dispose removes every binding made through the scope.
    /// </summary>
    public class BindScope : IDisposable
    {
        private readonly DiContainer _container;
        private readonly List<Action> _removals = new List<Action>();

        internal BindScope(DiContainer container)
        {
            _container = container;
        }

        public Binder<TContract> Bind<TContract>()
        {
            return new Binder<TContract>(_container, null, this);
        }

        public void Dispose()
        {
            foreach (var removal in _removals)
            {
                removal();
            }

            _removals.Clear();
        }

        internal void Added(Type contractType, string identifier, Func<object> provider)
        {
            _removals.Add(() => _container.RemoveBinding(contractType, identifier, provider));
        }
    }
}
