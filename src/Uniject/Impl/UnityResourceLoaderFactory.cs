/*
 * Creates resource loaders that share the component provider given to this factory's constructor.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityResourceLoaderFactory : IResourceLoaderFactory
	{
		readonly UnityComponentProvider _componentProvider;
		
		public UnityResourceLoaderFactory(UnityComponentProvider componentProvider)
		{
			_componentProvider = componentProvider;
		}

        public IResourceLoader Create()
		{
		    return new UnityResourceLoader(_componentProvider);
		}
	}
}
