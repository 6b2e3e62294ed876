using System;
using System.Collections.Generic;
using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using UnityEngine;
using Zenject;

namespace Uniject.Impl
{
    /// <summary>
    /// Builds the components that GameObjectBase.Component adds. A component interface is built as
    /// its Unity implementation; any other type is built as itself. The constructor gets the
    /// owning GameObjectBase and its Unity GameObject, and everything else from the container.
    /// </summary>
    public class UnityComponentProvider
    {
        private static readonly Dictionary<Type, Type> UnityImplementations = new Dictionary<Type, Type>
        {
            { typeof(IMeshFilter), typeof(UnityMeshFilter) },
            { typeof(IAudioSource), typeof(UnityAudioSource) },
            { typeof(ITextMesh), typeof(UnityTextMesh) },
            { typeof(ITrailRenderer), typeof(UnityTrailRenderer) },
            { typeof(IGameKeyboard), typeof(UnityGameKeyboard) },
        };

        private readonly DiContainer _container;

        public UnityComponentProvider(DiContainer container)
        {
            _container = container;
        }

        public T Create<T>(GameObjectBase gameObject)
        {
            Type componentType;
            if (!UnityImplementations.TryGetValue(typeof(T), out componentType))
            {
                componentType = typeof(T);
            }

            // A container of its own holds the owner, so each component gets its own game object
            // while the rest still comes from the main container.
            var componentContainer = new DiContainer { FallbackProvider = new DiContainerProvider(_container) };
            componentContainer.Bind<GameObjectBase>().ToInstance(gameObject);
            componentContainer.Bind<GameObject>().ToInstance((GameObject)gameObject.GameObjectImpl);

            return (T)componentContainer.Resolve(componentType);
        }
    }
}
