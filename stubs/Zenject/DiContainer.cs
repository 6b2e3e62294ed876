// Stand-in for Zenject's DiContainer: bindings by contract type and id, constructor, field and
// property injection, scopes and a fallback container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>
    /// Holds the bindings of one container. A contract resolves through its own binding, then
    /// through the FallbackProvider; a concrete class without a binding (not a Unity object) is
    /// built on the spot. ToSingle shares one instance per concrete type in this container,
    /// whatever contract it is bound to.
    /// </summary>
    public class DiContainer
    {
        private readonly Dictionary<(Type, string), List<Func<object>>> _bindings = new Dictionary<(Type, string), List<Func<object>>>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        /// <summary>
        /// Asked for any contract that has no binding here.
        /// </summary>
        public DiContainerProvider FallbackProvider { get; set; }

        public Binder<TContract> Bind<TContract>()
        {
            return new Binder<TContract>(this, null, null);
        }

        public Binder<TContract> Bind<TContract>(string identifier)
        {
            return new Binder<TContract>(this, identifier, null);
        }

        /// <summary>
        /// Removes every binding of the contract made so far, then binds it anew.
        /// </summary>
        public Binder<TContract> Rebind<TContract>()
        {
            _bindings.Remove((typeof(TContract), null));
            return Bind<TContract>();
        }

        /// <summary>
        /// Bindings made through the scope live in this container until the scope is disposed.
        /// </summary>
        public BindScope CreateScope()
        {
            return new BindScope(this);
        }

        public void Install<TInstaller>()
            where TInstaller : Installer
        {
            var installer = (TInstaller)Instantiate(typeof(TInstaller));
            installer.Container = this;

            if (installer.IsEnabled)
            {
                installer.InstallBindings();
            }
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contractType)
        {
            return Resolve(contractType, null);
        }

        /// <summary>
        /// Fills the [Inject] fields and properties of an existing object, then calls its
        /// [PostInject] methods.
        /// </summary>
        public void Inject(object injectable)
        {
            var hierarchy = new List<Type>();
            for (var type = injectable.GetType(); type != null; type = type.BaseType)
            {
                hierarchy.Insert(0, type);
            }

            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            foreach (var type in hierarchy)
            {
                foreach (var field in type.GetFields(declared))
                {
                    if (IsInjected(field))
                    {
                        var value = ResolveMember(field.FieldType, field);
                        if (value != null)
                        {
                            field.SetValue(injectable, value);
                        }
                    }
                }

                foreach (var property in type.GetProperties(declared))
                {
                    if (IsInjected(property))
                    {
                        var value = ResolveMember(property.PropertyType, property);
                        if (value != null)
                        {
                            property.SetValue(injectable, value);
                        }
                    }
                }
            }

            foreach (var type in hierarchy)
            {
                foreach (var method in type.GetMethods(declared))
                {
                    if (method.IsDefined(typeof(PostInjectAttribute), false))
                    {
                        method.Invoke(injectable, null);
                    }
                }
            }
        }

        internal void AddBinding(Type contractType, string identifier, Func<object> provider)
        {
            List<Func<object>> providers;
            if (!_bindings.TryGetValue((contractType, identifier), out providers))
            {
                providers = new List<Func<object>>();
                _bindings.Add((contractType, identifier), providers);
            }

            providers.Add(provider);
        }

        internal void RemoveBinding(Type contractType, string identifier, Func<object> provider)
        {
            List<Func<object>> providers;
            if (_bindings.TryGetValue((contractType, identifier), out providers))
            {
                providers.Remove(provider);
            }
        }

        internal object GetSingleton(Type concreteType)
        {
            object instance;
            if (!_singletons.TryGetValue(concreteType, out instance))
            {
                instance = Instantiate(concreteType);
                _singletons[concreteType] = instance;
            }

            return instance;
        }

        /// <summary>
        /// Builds a concrete type through its [Inject] constructor, or else its public constructor
        /// with the most parameters, then injects its members.
        /// </summary>
        internal object Instantiate(Type concreteType)
        {
            var constructors = concreteType.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();

            if (concreteType.IsAbstract || constructor == null)
            {
                throw new InvalidOperationException("Unable to instantiate type '" + concreteType + "': it has no public constructor");
            }

            var parameters = constructor.GetParameters();
            var arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                arguments[i] = ResolveMember(parameters[i].ParameterType, parameters[i]);
            }

            var instance = constructor.Invoke(arguments);
            Inject(instance);
            return instance;
        }

        /// <summary>
        /// Resolves through this container's bindings, List of all bindings, then the fallback;
        /// false when none of them knows the contract.
        /// </summary>
        internal bool TryResolveBound(Type contractType, string identifier, out object instance)
        {
            if (contractType == typeof(DiContainer))
            {
                instance = this;
                return true;
            }

            List<Func<object>> providers;
            if (_bindings.TryGetValue((contractType, identifier), out providers) && providers.Count > 0)
            {
                if (providers.Count > 1)
                {
                    throw new InvalidOperationException("Found " + providers.Count + " bindings for type '" + contractType + "' when only one was expected");
                }

                instance = providers[0]();
                return true;
            }

            if (contractType.IsGenericType && contractType.GetGenericTypeDefinition() == typeof(List<>))
            {
                instance = ResolveList(contractType, identifier, true);
                return true;
            }

            if (FallbackProvider != null)
            {
                return FallbackProvider.TryResolve(contractType, identifier, out instance);
            }

            instance = null;
            return false;
        }

        /// <summary>
        /// All instances bound to the list's element type here, else (when asked) the fallback's
        /// list.
        /// </summary>
        internal IList ResolveList(Type listType, string identifier, bool useFallback)
        {
            List<Func<object>> providers;
            if ((!_bindings.TryGetValue((listType.GetGenericArguments()[0], identifier), out providers) || providers.Count == 0)
                && useFallback && FallbackProvider != null)
            {
                object fallbackList;
                FallbackProvider.TryResolve(listType, identifier, out fallbackList);
                return (IList)fallbackList;
            }

            var list = (IList)Activator.CreateInstance(listType);
            if (providers != null)
            {
                foreach (var provider in providers.ToList())
                {
                    list.Add(provider());
                }
            }

            return list;
        }

        private object Resolve(Type contractType, string identifier)
        {
            object instance;
            if (TryResolveBound(contractType, identifier, out instance))
            {
                return instance;
            }

            // Unity objects (components) are never built here: they live on GameObjects.
            if (identifier == null && contractType.IsClass && !contractType.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(contractType))
            {
                return Instantiate(contractType);
            }

            throw new InvalidOperationException("Unable to resolve type '" + contractType + "'" + (identifier == null ? "" : " with identifier '" + identifier + "'"));
        }

        /// <summary>
        /// Resolves a constructor parameter, field or property; an [InjectOptional] one gets null
        /// when nothing is bound.
        /// </summary>
        private object ResolveMember(Type memberType, ICustomAttributeProvider member)
        {
            var inject = (InjectAttribute)member.GetCustomAttributes(typeof(InjectAttribute), false).FirstOrDefault();
            var identifier = inject == null ? null : inject.Identifier;

            if (member.IsDefined(typeof(InjectOptionalAttribute), false))
            {
                object instance;
                return TryResolveBound(memberType, identifier, out instance) ? instance : null;
            }

            return Resolve(memberType, identifier);
        }

        private static bool IsInjected(MemberInfo member)
        {
            return member.IsDefined(typeof(InjectAttribute), false) || member.IsDefined(typeof(InjectOptionalAttribute), false);
        }
    }
}
