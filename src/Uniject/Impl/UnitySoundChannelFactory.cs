/*
 * Creates a sound channel for each call, each on a new GameObject from the factory, all sharing
 * the layer mask given at construction.
 */
using ValneRex.Primitives;

namespace Uniject.Impl
{
	public class UnitySoundChannelFactory : ISoundChannelFactory
	{
		private readonly IGameObjectFactory _gameObjectFactory;
		private readonly ILayerMask _layerMask;

		public UnitySoundChannelFactory(IGameObjectFactory gameObjectFactory, ILayerMask layerMask)
		{
			_gameObjectFactory = gameObjectFactory;
			_layerMask = layerMask;
		}
	    
		public ISoundChannel Create(string name)
		{
			return new UnitySoundChannel(_gameObjectFactory.Create(false), _layerMask, name);
		}
	}
}
