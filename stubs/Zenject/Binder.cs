// Stand-in for Zenject's binder: what Bind<T>() returns, turning a contract into a provider.
using System;

namespace Zenject
{
    /// <summary>
    /// Adds one binding of TContract (with an optional identifier) to its container, and to the
    /// scope it was made through, if any.
    /// </summary>
    public class Binder<TContract>
    {
        private readonly DiContainer _container;
        private readonly string _identifier;
        private readonly BindScope _scope;

        internal Binder(DiContainer container, string identifier, BindScope scope)
        {
            _container = container;
            _identifier = identifier;
            _scope = scope;
        }

        /// <summary>
        /// One instance of TConcrete per container, built on first resolve and shared by every
        /// contract bound to TConcrete.
        /// </summary>
        public void ToSingle<TConcrete>()
            where TConcrete : TContract
        {
            AddProvider(() => _container.GetSingleton(typeof(TConcrete)));
        }

        /// <summary>
        /// A new TConcrete on every resolve.
        /// </summary>
        public void ToTransient<TConcrete>()
            where TConcrete : TContract
        {
            AddProvider(() => _container.Instantiate(typeof(TConcrete)));
        }

        public void ToInstance(TContract instance)
        {
            AddProvider(() => instance);
        }

        /// <summary>
        /// The method runs at every resolve and is given the container.
        /// </summary>
        public void ToMethod(Func<DiContainer, TContract> method)
        {
            AddProvider(() => method(_container));
        }

        private void AddProvider(Func<object> provider)
        {
            _container.AddBinding(typeof(TContract), _identifier, provider);

            if (_scope != null)
            {
                _scope.Added(typeof(TContract), _identifier, provider);
            }
        }
    }
}
